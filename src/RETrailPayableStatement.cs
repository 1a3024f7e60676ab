/*
 * Supplies the trail payable statement and its supporting lookups. TrailPayableStatementMaster
 * implements IProcessReportData and IProcessReportDataEx and builds a new TrailPayableStatement
 * for each call. For the statement, ProcessReportData stores the sales channel, AMC and fund views
 * and a connection in instance fields. CreateTempTables then turns those fields into temp tables,
 * after which spRETrailPayableStatement runs on the same connection. ProcessReportDataEx
 * dispatches by name to a daily NAV, inward and outward units or payable rate lookup, each built
 * as an EXECUTE string with single quotes doubled in text values.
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
    class TrailPayableStatement
    {
        #region Private properties

        /// <summary>
        /// Data access helper passed in by TrailPayableStatementMaster; it supplies connections and
        /// query execution.
        /// </summary>
        private DataLib dataLibrary = null;
        /// <summary>
        /// These views and the connection are held as fields because CreateTempTables takes no
        /// arguments. ProcessReportData must assign them before calling it.
        /// </summary>
        private DataView dvSalesChannel = null;
        private DataView dvAMC = null;
        private DataView dvFund = null;
        private IDbConnection conn = null; 
        #endregion

        internal TrailPayableStatement(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Dispatches on the exact names GetDailyNAV, GetInwardOutwardData or GetCommissionRate,
        /// and returns an empty DataSet for any other name. The connection here is a local variable
        /// and leaves the conn field untouched.
        /// </summary>
        internal DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName)
        {
            CommonLib commonLib = null;
            try
            {
                commonLib = new CommonLib(dataLibrary);
                IDbConnection conn = null;
                conn = dataLibrary.GetConnection();
                DataSet dataSet = new DataSet();
                switch (methodName)
                {
                    case "GetDailyNAV":
                        dataSet = GetDailyNAV(conn, processParameters);
                        break;

                    case "GetInwardOutwardData":
                        dataSet = GetInwardOutwardData(conn, processParameters);
                        break;

                    case "GetCommissionRate":
                        dataSet = GetCommissionRate(conn, processParameters);

                        break;
                }
                return dataSet;
            }
            catch
            {
                throw;
            }
            finally
            {
                commonLib = null;
            }
        }


        /// <summary>
        /// Calls spGetDailyNAV with fund, start and end as quoted text. For example, fund 12 with S
        /// and E gives spGetDailyNAV '12', 'S','E', returned as dailyNAV1Table inside dailyNAVData.
        /// </summary>
        internal DataSet GetDailyNAV(IDbConnection conn, ProcessParameters processParameters)
        {
            try
            {
                DataSet dataSet = null;
                DataTable table = null;
                string strStartDate = processParameters.Item("startDate").Value.ToString();
                string strEndDate = processParameters.Item("endDate").Value.ToString();

                string fundID = processParameters.Item("fundID").Value.ToString();
                string strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetDailyNAV '" + fundID.Replace("'", "''") + "', '" + strStartDate.Replace("'", "''") + "','" + strEndDate.Replace("'", "''") + "'";
                table = dataLibrary.GetDataTable(conn, strExec, "dailyNAV1Table");

                dataSet = new DataSet("dailyNAVData");
                dataSet.Tables.Add(table);

                return dataSet;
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
        }

        /// <summary>
        /// Sends folio, AMC, fund, start and end to spRETrailPayableInwardOutwardUnits in that
        /// order, which differs from the order the values are read in.
        /// </summary>
        private DataSet GetInwardOutwardData(IDbConnection conn, ProcessParameters processParameters)
        {
            string strExec = "";
            DataSet dataSet = null;

            try
            {
                string strStartDate = processParameters.Item("startDate").Value.ToString();
                string strEndDate = processParameters.Item("endDate").Value.ToString();
                string strFundID = processParameters.Item("fundId").Value.ToString();
                string strFolioNo = processParameters.Item("foliId").Value.ToString();
                string strAmcID = processParameters.Item("amcId").Value.ToString();

                dataSet = new DataSet("InOutUnitsData");
                strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRETrailPayableInwardOutwardUnits '" + strFolioNo.Replace("'", "''") + "', '" + strAmcID.Replace("'", "''") + "', '" + strFundID.Replace("'", "''") + "', '" + strStartDate.Replace("'", "''") + "', '" + strEndDate.Replace("'", "''") + "'";

                dataSet = dataLibrary.ExecuteDataset(CommandType.Text, strExec);

                // Needs two result sets: the first becomes InwardUnitsTable and the second
                // OutwardUnitsTable. With fewer, the Tables indexer throws and the exception is
                // rethrown.
                dataSet.Tables[0].TableName = "InwardUnitsTable";
                dataSet.Tables[1].TableName = "OutwardUnitsTable";

                return dataSet;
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
        }



        /// <summary>
        /// Reads fundId, saleChanID, tranTypeID and unitDays as Int32 and tranDate as text; unlike
        /// the commission rate lookup, no offer ID is sent. For example, fund 5, channel 3, type 1,
        /// days 30 and date D give spGetTrailPayableRate 5,3,1,30,'D'.
        /// </summary>
        internal DataSet GetCommissionRate(IDbConnection conn, ProcessParameters processParameters)
        {
            try
            {
                DataSet dataSet = null;
                int fundID;
                int saleChanID;
                int tranTypeID, unitDays;

                string strExec = "";
                string strDate = "";

                fundID = Convert.ToInt32(processParameters.Item("fundId").Value);
                saleChanID = Convert.ToInt32(processParameters.Item("saleChanID").Value);
                tranTypeID = Convert.ToInt32(processParameters.Item("tranTypeID").Value);
                unitDays = Convert.ToInt32(processParameters.Item("unitDays").Value);
                strDate = processParameters.Item("tranDate").Value.ToString();

                dataSet = new DataSet();
                // The numbers are inserted unquoted; only the date is quoted, with its single
                // quotes doubled.
                strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetTrailPayableRate " + fundID + "," + saleChanID + "," + tranTypeID + "," + unitDays + ",'" + strDate.Replace("'", "''") + "'";
                dataSet = dataLibrary.ExecuteDataset(CommandType.Text, strExec);

                return dataSet;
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
        }

        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            string strExec = "";
            string strStartDate = "";
            string strEndDate = "";
            string strOrderBy = "";
            DataSet dataSet;
            DataTable table = null;
            // The connection is stored in the field before the try so that CreateTempTables can
            // use it. An exception from GetConnection leaves the method without passing through
            // the catch blocks.
            conn = dataLibrary.GetConnection();
            CommonLib commonLib = null;
            try
            {
                commonLib = new CommonLib(dataLibrary);
                IDbDataParameter[] sqlParams = new IDbDataParameter[4];

                strStartDate = processParameters.Item("startDate").Value.ToString();
                strEndDate = processParameters.Item("endDate").Value.ToString();
                strOrderBy = processParameters.Item("orderBy").Value.ToString();
                // The three views must be set before CreateTempTables runs, because it reads them
                // from the fields. A Value that is not a DataView throws InvalidCastException,
                // while null is accepted and leads to a drop.
                dvSalesChannel = (DataView)processParameters.Item("TempSalesChannel").Value;
                dvAMC = (DataView)processParameters.Item("TempAMC").Value;
                dvFund = (DataView)processParameters.Item("TempFund").Value;
                // The temp tables must exist before the EXECUTE below, which runs on the same conn
                // field.
                CreateTempTables();
                // Only the end date and the sort order are sent, each quoted with its single
                // quotes doubled. For example, end E and order Name give spRETrailPayableStatement
                // 'E', 'Name'.
                strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRETrailPayableStatement '" + strEndDate.Replace("'", "''") + "', '" + strOrderBy.Replace("'", "''") + "'";
                table = dataLibrary.GetDataTable(conn, strExec, "RETrailPayableTable");
                dataSet = new DataSet("RETrailPayableSet");
                dataSet.Tables.Add(table);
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
                strExec = null;
                commonLib = null;
            }

            return dataSet;
        }

        /// <summary>
        /// For each of TempSalesChannel, TempAMC and TempFund, creates a temp table keyed on
        /// LookUpID when that field's view has rows, and otherwise drops the name. It uses the conn
        /// field, so it depends on ProcessReportData having set it first.
        /// </summary>
        private void CreateTempTables()
        {
            CommonLib commonLib = null;

            try
            {
                commonLib = new CommonLib(dataLibrary);

                if (dvSalesChannel != null && dvSalesChannel.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempSalesChannel", dvSalesChannel, "LookUpID");

                }
                else
                {
                    commonLib.DropTempTable(conn, "TempSalesChannel");
                }

                if (dvAMC != null && dvAMC.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempAMC", dvAMC, "LookUpID");

                }
                else
                {
                    commonLib.DropTempTable(conn, "TempAMC");
                }
                if (dvFund != null && dvFund.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempFund", dvFund, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempFund");
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                commonLib = null;
            }
        }
       
    }

    /// <summary>
    /// Public entry point for both interfaces. Each call builds a new TrailPayableStatement, so the
    /// views and connection stored in its fields never carry over to another request.
    /// </summary>
    public class TrailPayableStatementMaster : IProcessReportDataEx, IProcessReportData
    {
        #region commonVariable

        private DataLib dataLibrary = null;

        #endregion

        #region create constructor

        /// <summary>
        /// Initializes a new instance of the TrailPayableStatementMaster class
        /// </summary>
        public TrailPayableStatementMaster(DataLib dataLib)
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
            TrailPayableStatement trailPayableStatement = null;
            try
            {

                trailPayableStatement = new TrailPayableStatement(dataLibrary);
                return trailPayableStatement.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {

                trailPayableStatement = null;
            }
        }

        /// <summary>
        /// method to process report data
        /// </summary>
        public DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName)
        {
            TrailPayableStatement trailPayableStatement = null;
            try
            {
                trailPayableStatement = new TrailPayableStatement(dataLibrary);
                // methodName is forwarded unchanged; only the names handled in
                // TrailPayableStatement.ProcessReportDataEx produce data.
                return trailPayableStatement.ProcessReportDataEx(processParameters, methodName);
            }
            catch
            {
                throw;
            }
            finally
            {
                trailPayableStatement = null;
            }
        }

        #endregion
    }
}
