/*
 * Runs spGetBrokChanReport as a stored procedure with eight typed parameters copied straight from
 * the request. It returns the first result set renamed BrokChanTable, and exceptions are rethrown
 * unchanged.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Public class with an internal constructor; BrokerChangeMaster creates one per call.
    /// </summary>
    public class BrokerChange
    {
        private DataLib dataLibrary = null;

        internal BrokerChange(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet result = null;

            IDbConnection connection = null;
            CommonLib commonLibSQLDAL = null;
            string sqlText = "";

            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);
                IDbDataParameter[] parameters = new IDbDataParameter[8];
                connection = dataLibrary.GetConnection();

                // The declared types decide how values are converted when sent: the page values
                // are Int, ISExcel is Bit, dates are VarChar(50), RegiID is VarChar(150) and ARN
                // is VarChar(2000).
                parameters[0] = new SqlParameter("@currentPage", SqlDbType.Int);
                parameters[1] = new SqlParameter("@pageSize", SqlDbType.Int);
                parameters[2] = new SqlParameter("@OrderBy", SqlDbType.VarChar, 50);
                parameters[3] = new SqlParameter("@ISExcel", SqlDbType.Bit);
                parameters[4] = new SqlParameter("@FromDate", SqlDbType.VarChar, 50);
                parameters[5] = new SqlParameter("@ToDate", SqlDbType.VarChar, 50);
                parameters[6] = new SqlParameter("@RegiID", SqlDbType.VarChar, 150);
                parameters[7] = new SqlParameter("@ARN", SqlDbType.VarChar, 2000);

                // Values are copied without conversion, so every item must exist. Note that the
                // request key SortBy feeds @OrderBy.
                parameters[0].Value = processParameters.Item("currentPage").Value;
                parameters[1].Value = processParameters.Item("pageSize").Value;
                parameters[2].Value = processParameters.Item("SortBy").Value;
                parameters[3].Value = processParameters.Item("ISExcel").Value;
                parameters[4].Value = processParameters.Item("FromDate").Value;
                parameters[5].Value = processParameters.Item("ToDate").Value;
                parameters[6].Value = processParameters.Item("RegiID").Value;
                parameters[7].Value = processParameters.Item("ARN").Value;

                sqlText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetBrokChanReport";
                result = new DataSet("BrokChanDataSet");
                // Replaces the set created on the line above, so the data set name comes from
                // ExecuteDataset; at least one result set is expected.
                result = dataLibrary.ExecuteDataset(connection, CommandType.StoredProcedure, sqlText, parameters);
                result.Tables[0].TableName = "BrokChanTable";
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibSQLDAL = null;
            }

            return result;
        }
    }
}
