/*
 * Serves trail commission data in two ways. TrailCommissionMaster implements IProcessReportData
 * and IProcessReportDataEx, and for every call it creates a new TrailCommission and forwards the
 * request. ProcessReportData prepares lookup temp tables on one DataLib connection, then runs
 * spRETrailCommission for a date range on it and returns one named table. ProcessReportDataEx
 * takes a method name and dispatches to one of three lookups: daily NAV for a fund, inward and
 * outward units for a folio, or the trail commission rate for a transaction. Each lookup builds an
 * EXECUTE string from the parameters, doubling single quotes in text values.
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
    class TrailCommission
    {
        #region Private properties

        /// <summary>
        /// Data access helper passed in by TrailCommissionMaster; it supplies connections, the
        /// database name and query execution for every method here.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion

        internal TrailCommission(DataLib dataLib)
        {
            dataLibrary = dataLib;

        }

        /// <summary>
        /// Dispatches on an exact, case-sensitive methodName: GetDailyNAV, GetInwardOutwardData or
        /// GetCommissionRate. Any other name, including null, matches no case and returns the
        /// empty, unnamed DataSet created before the switch.
        /// </summary>
        internal DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName)
        {
            CommonLib commonLib = null;
            try
            {
                commonLib = new CommonLib(dataLibrary);
                IDbConnection conn = null;
                // The connection is fetched before dispatch and handed to whichever lookup is
                // chosen.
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
        }

        /// <summary>
        /// Needs startDate, endDate and fundID (with a capital ID here) in the parameters. All
        /// three are sent as quoted text in the order fund, start, end. For example, fund 12 with
        /// start S and end E gives spGetDailyNAV '12', 'S','E', and the result is returned as
        /// dailyNAV1Table inside a DataSet named dailyNAVData.
        /// </summary>
        private DataSet GetDailyNAV(IDbConnection conn, ProcessParameters processParameters)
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
        /// Reads fundId, foliId and amcId along with the two dates, but sends them in a different
        /// order: folio, AMC, fund, start, end. Each value is quoted with its single quotes
        /// doubled.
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
                strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRETrailInwardOutwardUnits '" + strFolioNo.Replace("'", "''") + "', '" + strAmcID.Replace("'", "''") + "', '" + strFundID.Replace("'", "''") + "', '" + strStartDate.Replace("'", "''") + "', '" + strEndDate.Replace("'", "''") + "'";

                // Each result set of the procedure comes back as a separate table in this DataSet.
                dataSet = dataLibrary.ExecuteDataset(CommandType.Text, strExec);

                // Expects at least two result tables: the first is renamed InwardUnitsTable and
                // the second OutwardUnitsTable. With fewer tables the Tables indexer throws
                // IndexOutOfRangeException, which the catch blocks rethrow.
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
        /// The values of fundId, offerer, offeID, tranTypeID and unitDays go through
        /// Convert.ToInt32. A non-numeric string therefore throws FormatException, and a null Value
        /// becomes 0.
        /// </summary>
        private DataSet GetCommissionRate(IDbConnection conn, ProcessParameters processParameters)
        {
            try
            {
                DataSet dataSet = null;
                int fundID;
                int saleChanID;
                int offerID;
                int tranTypeID, unitDays;

                string strExec = "";
                string strDate = "";

                fundID = Convert.ToInt32(processParameters.Item("fundId").Value);
                saleChanID = Convert.ToInt32(processParameters.Item("offerer").Value);
                offerID = Convert.ToInt32(processParameters.Item("offeID").Value);
                tranTypeID = Convert.ToInt32(processParameters.Item("tranTypeID").Value);
                unitDays = Convert.ToInt32(processParameters.Item("unitDays").Value);
                strDate = processParameters.Item("tranDate").Value.ToString();

                dataSet = new DataSet();
                // The argument order differs from the read order: fund, offer, sales channel,
                // transaction type, unit days, then the quoted date. For example, fund 5, offerer
                // 3, offeID 7, type 1, days 30 and date D give spGetTrailCommissionRate
                // 5,7,3,1,30,'D'.
                strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetTrailCommissionRate " + fundID + "," + offerID + "," + saleChanID + "," + tranTypeID + "," + unitDays + ",'" + strDate.Replace("'", "''") + "'";
                dataSet = dataLibrary.ExecuteDataset(CommandType.Text, strExec);

                return dataSet;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the main trail commission report. Every supplied lookup view with rows becomes a
        /// temp table keyed on LookUpID on the shared connection; otherwise that table name is
        /// dropped. All of this setup must finish before the EXECUTE, because the procedure runs on
        /// the same connection.
        /// </summary>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet;
            DataTable table = null;
            DataView dvSchemeTemp = null;
            DataView dvSalesChannelTemp = null;
            DataView dvBranchesTemp = null;
            DataView dvFundDistributorTemp = null;
            DataView dvPrincipalBrokerTemp = null;
            DataView dvFundClassTemp = null;
            DataView dvCustomerViewTemp = null;
            string strExec = "";
            string strStartDate = "";
            string strEndDate = "";
            string strOrderBy = "";
            CommonLib commonLib = null;
            IDbConnection conn = null;
            try
            {
                commonLib = new CommonLib(dataLibrary);
                conn = dataLibrary.GetConnection();
                IDbDataParameter[] sqlParams = new IDbDataParameter[4];


                strStartDate = processParameters.Item("startDate").Value.ToString();
                strEndDate = processParameters.Item("endDate").Value.ToString();
                strOrderBy = processParameters.Item("orderBy").Value.ToString();
                // The items TempDistributor, TempBranches, TempSalesChannel, TempPrincipalBroker
                // and TempScheme must exist. A Value that is not a DataView makes the cast throw
                // InvalidCastException, while a null Value casts fine and leads to a drop below.
                dvFundDistributorTemp = (DataView)processParameters.Item("TempDistributor").Value;
                dvBranchesTemp = (DataView)processParameters.Item("TempBranches").Value;
                dvSalesChannelTemp = (DataView)processParameters.Item("TempSalesChannel").Value;
                dvPrincipalBrokerTemp = (DataView)processParameters.Item("TempPrincipalBroker").Value;
                dvSchemeTemp = (DataView)processParameters.Item("TempScheme").Value;

                // A view with at least one row is copied into a temp table of the same name; a
                // null or empty view calls DropTempTable for that name instead. Each following
                // block repeats this rule for its own table.
                if (dvFundDistributorTemp != null && dvFundDistributorTemp.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempDistributor", dvFundDistributorTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempDistributor");
                }

                if (dvBranchesTemp != null && dvBranchesTemp.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempBranches", dvBranchesTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempBranches");
                }

                if (dvSalesChannelTemp != null && dvSalesChannelTemp.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempSalesChannel", dvSalesChannelTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempSalesChannel");
                }

                if (dvPrincipalBrokerTemp != null && dvPrincipalBrokerTemp.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempPrincipalBroker", dvPrincipalBrokerTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempPrincipalBroker");
                }

                if (dvFundClassTemp != null && dvFundClassTemp.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempFundClass", dvFundClassTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempFundClass");
                }

                if (dvSchemeTemp != null && dvSchemeTemp.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempScheme", dvSchemeTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempScheme");
                }
                if (dvCustomerViewTemp != null && dvCustomerViewTemp.Count > 0)
                {
                    commonLib.CreateTempTable(conn, "TempCustomer", dvCustomerViewTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempCustomer");
                }
                // Only the start and end dates are sent, each quoted with its single quotes
                // doubled. The single result becomes RETrailCommissionTable inside
                // RETrailCommissionDataset.
                strExec = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRETrailCommission'" + strStartDate.Replace("'", "''") + "','" + strEndDate.Replace("'", "''") + "'";
                table = dataLibrary.GetDataTable(conn, strExec, "RETrailCommissionTable");
                dataSet = new DataSet("RETrailCommissionDataset");
                dataSet.Tables.Add(table);
                return dataSet;

            }
            catch (SqlException)
            {
                // A bare throw rethrows the original exception with its stack trace intact.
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
        }
    }

    /// <summary>
    /// Public entry point for both report interfaces. It keeps only the DataLib and builds a new
    /// TrailCommission for each call, so nothing carries over between requests.
    /// </summary>
    public class TrailCommissionMaster : IProcessReportDataEx, IProcessReportData
    {
        #region commonVariable

        private DataLib dataLibrary = null;


        #endregion

        #region create constructor

        /// <summary>
        /// Initializes a new instance of the TrailCommissionMaster class
        /// </summary>
        public TrailCommissionMaster(DataLib dataLib)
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
            TrailCommission trailCommission = null;
            try
            {

                trailCommission = new TrailCommission(dataLibrary);
                return trailCommission.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {

                trailCommission = null;
            }
        }

        /// <summary>
        /// method to process report data
        /// </summary>
        public DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName)
        {
            TrailCommission trailCommission = null;
            try
            {
                trailCommission = new TrailCommission(dataLibrary);
                // methodName is passed through unchanged; the accepted names are those handled by
                // the switch in TrailCommission.ProcessReportDataEx.
                return trailCommission.ProcessReportDataEx(processParameters, methodName);
            }
            catch
            {
                throw;
            }
            finally
            {
                trailCommission = null;
            }
        }

        #endregion
    }
}
