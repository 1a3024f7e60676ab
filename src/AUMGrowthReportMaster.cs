/*
 * Implements IProcessReportData for the AUM growth report. Each call builds a new AUMGrowthReport
 * over the stored DataLib, returns its DataSet, and lets exceptions pass through unchanged.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class AUMGrowthReportMaster : IProcessReportData
    {
        private DataLib dataLibrary = null;
        public AUMGrowthReportMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            AUMGrowthReport AUMGrowthReport = null;
            try
            {
                AUMGrowthReport = new AUMGrowthReport(dataLibrary);
                return AUMGrowthReport.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                AUMGrowthReport = null;
            }
        }
    }
}
