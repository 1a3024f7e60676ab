using System;                                                   //NS1.4
using System.Data;                                              //NS1.4
using Bralerio.Shared.DataAccess;                               //NS1.4
using Bralerio.Shared.Report;                                   //NS1.4
using Bralerio.Shared.VMGold.Common;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for SIPExpiryMaster.
	/// </summary>
	public class SIPExpiryMaster : IProcessReportDataEx, IProcessReportData
	{
		/// <summary>
		/// Every SIPExpiry this class creates gets this data library unchanged, and no null check
		/// is made here.
		/// </summary>
		DataLib dataLibrary = null;
		public SIPExpiryMaster(DataLib dataLib)
		{
			dataLibrary=dataLib;
		}

		/// <summary>		
		/// Process the reports 	
		/// </summary>		
		/// <param name="processParameters">contains all parameters</param>		
		/// <returns>DataSet</returns>
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			SIPExpiry _sipexpiry=null;
			try
			{
				// A new SIPExpiry is built on each call, so no report state carries over between
				// calls.
				_sipexpiry=new SIPExpiry(dataLibrary);
				return _sipexpiry.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				_sipexpiry=null;
			}
		}
		
		

		/// <summary>		
		/// Process the reports 	
		/// </summary>		
		/// <param name="processParameters">contains all parameters</param>		
		/// <returns>DataSet</returns>
		public DataSet ProcessReportDataEx(ProcessParameters processParameters,string methodName)
		{
			SIPExpiry _sipexpiry=null;
			try
			{
				_sipexpiry=new SIPExpiry(dataLibrary);
				return _sipexpiry.ProcessReportDataEx(processParameters,methodName);
			}
			catch
			{
				// The bare throw passes the exception on with its original stack trace.
				throw;
			}
			finally
			{
				_sipexpiry=null;
			}
		}
	}
}
