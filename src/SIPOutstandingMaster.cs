/*
 * Exposes the SIP outstanding report through IProcessReportData by building a new SIPOutstanding
 * over the stored DataLib on every call and returning its DataSet. Because each call gets its own
 * instance, the field values SIPOutstanding sets during a run are not shared between calls.
 */
using System;                                                   //NS1.4
using System.Data;                                              //NS1.4
using Bralerio.Shared.DataAccess;                               //NS1.4
using Bralerio.Shared.Report;                                   //NS1.4
using Bralerio.Shared.VMGold.Common;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for SIPOutstandingMaster.
	/// </summary>
	public class SIPOutstandingMaster: IProcessReportData
	{
		DataLib dataLibrary = null;
		/// <summary>
		/// The DataLib is stored as given and handed to each SIPOutstanding created later.
		/// </summary>
		public SIPOutstandingMaster(DataLib dataLib)
		{
			dataLibrary= dataLib;
		}

		/// <summary>		
		/// Process the reports 	
		/// </summary>		
		/// <param name="processParameters">contains all parameters</param>		
		/// <returns>DataSet</returns>
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			SIPOutstanding _sipoutstanding= null;
			try
			{
				_sipoutstanding= new SIPOutstanding(dataLibrary);
				return _sipoutstanding.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				_sipoutstanding= null;
			}
		}
	}
}
