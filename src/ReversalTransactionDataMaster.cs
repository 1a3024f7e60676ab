/*
 * Public reversal transaction report entry point: each call creates a new ReversalTransactionData
 * with the stored DataLib and returns its paged DataSet, rethrowing exceptions unchanged.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for ReversalTransactionDataMaster.
	/// </summary>
	public class ReversalTransactionDataMaster : IProcessReportData
	{
		private DataLib dataLibrary		=	null;

		public ReversalTransactionDataMaster(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		public	DataSet ProcessReportData(ProcessParameters processParameters)
		{

			ReversalTransactionData dalObject	=	null;
			try
			{
				dalObject			=	new ReversalTransactionData(dataLibrary);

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
