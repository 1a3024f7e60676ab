/*
 * Builds the SWP expiry report. SWPExpiryMaster is the public entry point; it creates an SWPExpiry
 * for each call and hands it the request. SWPExpiry reads dates, sort order, flags and up to three
 * lookup views from ProcessParameters. On one connection from DataLib it then creates or drops the
 * temp tables TempGroupTable, TempCustomer and TempSwpTable. Only after those steps does it run
 * spRESWPExpiry on that same connection and wrap the single result table in a DataSet named
 * RESWPExpiryDataSet, rethrowing any exception unchanged.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    class SWPExpiry
    {
        #region Private properties

        /// <summary>
        /// Data access helper supplied by the constructor; it provides the connection, the database
        /// name through DBInUse and the query execution used below.
        /// </summary>
        private DataLib dataLibrary = null;

        #endregion

        internal SWPExpiry(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        /// <summary>
        /// Reads every value with Item(name).Value. StartDate, EndDate, TempCustomerTable, OrderBy,
        /// callByMail, executionType, intimationType and TempSwpView must all be present, since
        /// their Value is read without checking the item for null.
        /// </summary>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet = null;
            DataTable table = null;
            DataView dvTemp = null;
            DataView dvGroupTemp = null;
            DataView dvSWPTemp = null;
            IDbConnection conn;
            string strExec = "";
            string strCreateTable;
            int callByMail = 0;
            int executionType = 0;
            int intimationType = 0;
            int isInvestorWise = 0;
            string strStartDate = "";
            string strEndDate = "";
            string strOrdeBy = "";
            string strCreateCustomer = "";
            string strCreateTempSwp = "";

            CommonLib commonLib = null;
            try
            {
                commonLib = new CommonLib(dataLibrary);
                // One connection is taken here and reused for every temp table step and for the
                // final query, so the table setup and the procedure call share it.
                conn = dataLibrary.GetConnection();

                strStartDate = processParameters.Item("StartDate").Value.ToString();
                strEndDate = processParameters.Item("EndDate").Value.ToString();
                dvTemp = (DataView)processParameters.Item("TempCustomerTable").Value;
                strOrdeBy = processParameters.Item("OrderBy").Value.ToString();
                callByMail = Convert.ToInt32(processParameters.Item("callByMail").Value);
                // Convert.ToInt16 and Convert.ToByte throw OverflowException outside -32768..32767
                // and 0..255, even though the results are stored in int.
                executionType = Convert.ToInt16(processParameters.Item("executionType").Value);
                intimationType = Convert.ToInt16(processParameters.Item("intimationType").Value);
                dvSWPTemp = (DataView)processParameters.Item("TempSwpView").Value;
                // isInvestorWise is optional: when the item is absent it stays 0 and is passed to
                // the procedure as 0.
                if (processParameters.Item("isInvestorWise") != null)
                    isInvestorWise = Convert.ToByte(processParameters.Item("isInvestorWise").Value);

                // Only a callByMail of exactly 1 can create TempGroupTable, and only when
                // TempGroupTable holds rows. Any other value, or a null or empty view, drops that
                // name instead.
                if (callByMail == 1)
                {
                    dvGroupTemp = (DataView)processParameters.Item("TempGroupTable").Value;
                    if (dvGroupTemp != null && dvGroupTemp.Count > 0)
                    {
                        strCreateTable = commonLib.CreateTempTable(conn, "TempGroupTable", dvGroupTemp, "LookUpID");
                    }
                    else
                    {
                        commonLib.DropTempTable(conn, "TempGroupTable");
                    }
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempGroupTable");
                }

                // Same create-or-drop rule: a view with at least one row becomes a temp table
                // keyed on LookUpID, while a null or empty view leads to a drop of that name.
                if (dvTemp != null && dvTemp.Count > 0)
                {
                    strCreateCustomer = commonLib.CreateTempTable(conn, "TempCustomer", dvTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempCustomer");
                }
                if (dvSWPTemp != null && dvSWPTemp.Count > 0)
                {
                    strCreateTempSwp = commonLib.CreateTempTable(conn, "TempSwpTable", dvSWPTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempSwpTable");
                }
				
				// Text values are quoted, with each single quote doubled for a T-SQL literal (a'b
				// becomes 'a''b'); the four numbers go in unquoted. For example, start S, end E,
				// order Name, intimation 2, mail 1, execution 0 and investor 0 give
				// ...spRESWPExpiry 'S','E','Name',2,1,0,0.
				strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRESWPExpiry '" + strStartDate.Replace("'", "''") + "','" + strEndDate.Replace("'", "''") + "','" + strOrdeBy.Replace("'", "''") + "'," + intimationType + "," + callByMail + "," + executionType + "," + isInvestorWise;
                table = dataLibrary.GetDataTable(conn, strExec, "RESWPExpiryTable");

                dataSet = new DataSet("RESWPExpiryDataSet");
                dataSet.Tables.Add(table);
            }
            catch (SqlException)
            {
                // Each catch uses a bare throw, so the original exception and its stack trace
                // reach the caller.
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
                commonLib = null;
                strExec = null;
            }

            return dataSet;
        }
    }

    /// <summary>
    /// Public IProcessReportData entry point. Each call builds a fresh SWPExpiry from the stored
    /// DataLib, so no state survives between calls.
    /// </summary>
    public class SWPExpiryMaster : IProcessReportData
    {
        #region commonVariable

        private DataLib dataLibrary = null;

        #endregion

        #region create constructor

        /// <summary>
        /// Initializes a new instance of the SWPExpiryMaster class
        /// </summary>
        public SWPExpiryMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// method to process report data
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            SWPExpiry swpExpiry = null;

            try
            {
                swpExpiry = new SWPExpiry(dataLibrary);
                return swpExpiry.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                swpExpiry = null;
            }
        }

        #endregion
    }
}
