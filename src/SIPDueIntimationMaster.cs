/*
 * Exposes the SIP due intimation report through IProcessReportData. Each ProcessReportData call
 * builds a fresh SIPDueIntimationData over the stored DataLib and returns its DataSet unchanged;
 * exceptions pass through as thrown, and the finally only drops the local reference.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Summary description for SIPDueIntimationMaster.
    /// </summary>
    public class SIPDueIntimationDataMaster : IProcessReportData
    {
        DataLib dataLibrary = null;

        /// <summary>
        /// The DataLib is stored as given and shared by every SIPDueIntimationData this instance
        /// creates.
        /// </summary>
        public SIPDueIntimationDataMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// process the reports
        /// </summary>
        /// <param name="processParameters">contains all parameters</param>
        /// <returns>DataSet</returns>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            SIPDueIntimationData _sipdueintimationData = null;
            
            try
            {
                _sipdueintimationData = new SIPDueIntimationData(dataLibrary);

                return _sipdueintimationData.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                _sipdueintimationData = null;
            }
        }

    }
}
