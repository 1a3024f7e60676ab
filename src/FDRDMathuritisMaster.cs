/*
 * Exposes the FDRD report through IProcessReportData. Each call creates an FDRDMathuritis around
 * the same DataLib and returns its data set unchanged, and exceptions pass through as thrown.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for FDRDMathuritisMaster.
	/// </summary>
	public class FDRDMathuritisMaster: IProcessReportData
	{
		#region Private Variable(s)
		DataLib dataLibrary = null;
		#endregion Private Variable(s)

		#region constructor(s)
		public FDRDMathuritisMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}
		#endregion constructor(s)
		/// <summary>
		/// ProcessReportData
		/// </summary>
		/// <param name="processParameters"></param>
		/// <returns>DataSet</returns>
		#region Methods
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			FDRDMathuritis FDRDMathuritis = null;
			try
			{
				// A new worker for every call means no state carries over between report runs.
				FDRDMathuritis = new FDRDMathuritis(dataLibrary);
				return FDRDMathuritis.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				FDRDMathuritis = null;
			}
		}
		#endregion Methods		
	}
}
