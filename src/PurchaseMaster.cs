/*
 * Public purchase register entry point: each call creates a new Purchase with the stored DataLib
 * and returns its DataSet, rethrowing any exception unchanged.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for PurchaseMaster.
	/// </summary>
	public class PurchaseMaster : IProcessReportData
	{
		private DataLib dataLibrary;
		public PurchaseMaster(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			Purchase dalObject	=	null;
			try
			{
				dalObject			=	new Purchase(dataLibrary);

				return dalObject.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				dalObject	=	null;
			}
		}
	}
}
