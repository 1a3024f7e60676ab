/*
 * Fetches active STP rows by calling spGetActiveSTPData with a report type, an optional date range
 * and a filter string. Before the call it prepares a TempCustomers temp table from the caller's
 * customer list, on the same connection. The first result set comes back as ActiveSTPTable in a
 * data set named ActiveSTPDataSet, and every exception is rethrown unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Exception = Bralerio.AppServices.Exception.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Worker that ActiveSTPDataMaster creates per request with the caller's DataLib.
    /// </summary>
    internal class ActiveSTPData
    {
        private DataLib dataLibrary = null;
        internal ActiveSTPData(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataView tempCusomerDetail = null;
            IDbConnection connection = null;
            IDbTransaction transaction = null;
            string createTempFile = "";
            string sqlText = "";
            DataSet reportDataSet = new DataSet("ActiveSTPDataSet");
            string fromDate = "";
            string toDate = "";
            byte reportType = 0;
            CommonLib commonLibSQLDAL = null;
            string whereClauseFilter = "";

            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);
                connection = dataLibrary.GetConnection();

                // Every input is optional; a missing item leaves the empty string or 0 set above.
                if (processParameters.Item("FromDate") != null)
                    fromDate = Convert.ToString(processParameters.Item("FromDate").Value);
                if (processParameters.Item("ToDate") != null)
                    toDate = Convert.ToString(processParameters.Item("ToDate").Value);
                // Convert.ToByte accepts only 0..255; other numbers throw OverflowException.
                if (processParameters.Item("ReportType") != null)
                    reportType = Convert.ToByte(processParameters.Item("ReportType").Value);

                if (processParameters.Item("TempCustomers") != null)
                    tempCusomerDetail = (DataView)processParameters.Item("TempCustomers").Value;
                if (processParameters.Item("whereClauseFilter") != null)
                {
                    whereClauseFilter = Convert.ToString(processParameters.Item("whereClauseFilter").Value);
                }
                //create temp file to store the Load Condition values, if any, to be used in the Stored Procedure
                if (tempCusomerDetail != null && tempCusomerDetail.Count > 0)
                {
                    createTempFile = commonLibSQLDAL.CreateTempTable(connection, "TempCustomers", tempCusomerDetail,
                                                                     "LookUpID");
                }
                else
                {
                    // With no rows, any TempCustomers table on this connection is dropped instead.
                    commonLibSQLDAL.DropTempTable(connection, "TempCustomers");
                }

                IDbDataParameter[] parameters = new IDbDataParameter[4];
                parameters[0] = new SqlParameter("@type", SqlDbType.Int);
                parameters[0].Value = reportType;
                parameters[1] = new SqlParameter("@fromDate", SqlDbType.DateTime);
                // An empty date is sent as a null Value rather than as an empty string, which
                // could not convert to DateTime.
                parameters[1].Value = (fromDate == "" ? null : fromDate);
                parameters[2] = new SqlParameter("@toDate", SqlDbType.DateTime);
                parameters[2].Value = (toDate == "" ? null : toDate);
                parameters[3] = new SqlParameter("@whereClauseFilter", SqlDbType.VarChar);
                // The filter text is always sent, as an empty string when not supplied.
                parameters[3].Value = whereClauseFilter;

                sqlText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                          ".spGetActiveSTPData ";
                // Uses the same connection as the temp-table step above.
                reportDataSet = dataLibrary.ExecuteDataset(connection, CommandType.StoredProcedure,
                                                           sqlText, parameters);

                // The name is set again because ExecuteDataset returned a new DataSet in place of
                // the one created at declaration; at least one result set is expected.
                reportDataSet.Tables[0].TableName = "ActiveSTPTable";
                reportDataSet.DataSetName = "ActiveSTPDataSet";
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
                sqlText = null;
            }
            return reportDataSet;
        }
    }
}
