/*
 * Implements IProcessReportData for the AUM report. Every call creates a new AUM worker over the
 * stored DataLib and returns its DataSet, and exceptions are rethrown unchanged.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Data;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class AumMaster : IProcessReportData
    {
        private DataLib dataLibrary = null;
        public AumMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            AUM aum = null;
            try
            {
                aum = new AUM(dataLibrary);
                return aum.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                aum = null;
            }
        }
    }
}
