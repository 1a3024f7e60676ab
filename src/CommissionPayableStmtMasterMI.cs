/*
 * Implements IProcessReportData for the commission payable statement. Each request goes to a newly
 * created CommissionPayableStmtMI built over the same DataLib, and its DataSet is returned
 * unchanged. Exceptions pass through with throw;, and the local reference is cleared in finally.
 */
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class CommissionPayableStmtMasterMI : IProcessReportData
    {
        private CommonLib commonLibSQLDAL;
        private DataLib dataLibrary = null;
        public CommissionPayableStmtMasterMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            CommissionPayableStmtMI commissionPayableStmtMI = null;

            try
            {
                commissionPayableStmtMI = new CommissionPayableStmtMI(dataLibrary);
                return commissionPayableStmtMI.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                commissionPayableStmtMI = null;
            }
        }
    }
}
