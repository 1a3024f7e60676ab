/*
 * Implements IProcessReportData for the broker change report. Each call creates a new BrokerChange
 * over the stored DataLib, returns its DataSet, and rethrows any exception unchanged.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Data;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class BrokerChangeMaster : IProcessReportData
    {
        private DataLib dataLibrary = null;
        public BrokerChangeMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            BrokerChange BrokerChange = null;
            try
            {
                BrokerChange = new BrokerChange(dataLibrary);
                return BrokerChange.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                BrokerChange = null;
            }
        }
    }
}
