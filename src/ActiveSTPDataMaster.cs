/*
 * Implements IProcessReportData for the active STP report. Each call creates a new ActiveSTPData
 * over the stored DataLib and returns its DataSet; exceptions propagate unchanged through throw;.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Data;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
   public class ActiveSTPDataMaster : IProcessReportData
    {
        private DataLib dataLibrary = null;
        public ActiveSTPDataMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            ActiveSTPData activeSTPData = null;
            try
            {

                activeSTPData = new ActiveSTPData(dataLibrary);
                return activeSTPData.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                activeSTPData = null;
            }
        }

    }
}
