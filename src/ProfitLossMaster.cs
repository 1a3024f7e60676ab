/*
 * Public profit and loss report entry point: each call creates a new ProfitLoss with the stored
 * DataLib and returns its DataSet, rethrowing exceptions unchanged.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for ProfitLossMaster.
	/// </summary>
	public class ProfitLossMaster : IProcessReportData
	{
		private DataLib dataLibrary;

		public ProfitLossMaster(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			ProfitLoss dalObject	=	null;

			try
			{
				dalObject			=	new ProfitLoss(dataLibrary);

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
