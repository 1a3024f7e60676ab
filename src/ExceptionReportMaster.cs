/*
 * Exposes the exception report through IProcessReportData. Each call creates an ExceptionReport
 * around the same DataLib and returns its data set unchanged, and exceptions pass through as
 * thrown.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for ExceptionReportMaster.
	/// </summary>
	public class ExceptionReportMaster: IProcessReportData
	{
		#region Private Variable(s)
		DataLib dataLibrary = null;
		#endregion Private Variable(s)

		#region constructor(s)
		public ExceptionReportMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}
		#endregion
		/// <summary>
		/// ExceptionReportMaster
		/// </summary>
		/// <param name="processParameters"></param>
		/// <returns>DataSet</returns>
		#region Methods
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			ExceptionReport ExceptionReport = null;
			try
			{
				// A new worker for every call means no state carries over between report runs.
				ExceptionReport = new ExceptionReport(dataLibrary);
				return ExceptionReport.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				ExceptionReport = null;
			}
		}
		#endregion Methods		
	}
}
