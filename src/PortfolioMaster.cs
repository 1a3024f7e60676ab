/*
 * Public portfolio report entry point: each call creates a new Portfolio with the stored DataLib
 * and returns its DataSet, rethrowing any exception unchanged.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for PortfolioMaster.
	/// </summary>
	public class PortfolioMaster : IProcessReportData
	{
		private DataLib dataLibrary = null;
		public PortfolioMaster(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			Portfolio dalObject	=	null;
			try
			{
				dalObject			=	new Portfolio(dataLibrary);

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
