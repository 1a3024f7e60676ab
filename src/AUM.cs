/*
 * Builds and runs the SQL Server query behind an AUM report and returns its rows as a DataSet.
 * ProcessReportData chooses one of three paths from the request parameters. The comparison path
 * (IsAUMComp) refreshes folio data, then calls a paging procedure with positional arguments. The
 * standard path turns the caller's filter lists into temp tables and then calls spREAUMPaging on
 * the same connection object. The grouped path (a non-null ISDPA value) calls one of four
 * procedures, chosen by GoupBy, with typed parameters.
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
    /// Report worker for AUM data. AumMaster creates one per request and passes in the caller's
    /// DataLib, which supplies the connection, database name and execution helpers.
    /// </summary>
    internal class AUM
    {
        /// <summary>
        /// Data access helper given at construction. Every query in ProcessReportData goes through
        /// it, and nothing here checks it for null.
        /// </summary>
        private DataLib dataLibrary = null;
        internal AUM(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal: it's
        /// becomes it''s. A null input returns null, and concatenating null adds nothing, so a null
        /// value becomes the empty literal ''.
        /// </summary>
        private static string QuoteSafe(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Returns the report rows for the request. Which parameters are read depends on the path
        /// chosen by IsAUMComp and ISDPA, as traced below.
        /// </summary>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet reportDataSet = null;
            DataTable tempDataTable = null;
            DataView tempCusomerTable = null;
            DataView tempFundTable = null;
            DataView tempSalesChannelTable = null;
            DataView tempBranchTable = null;
            DataView tempDistributorTable = null;
            // These receive the strings returned by CommonLib.CreateTempTable when a filter list
            // has rows, and stay empty otherwise.
            string stmtCreateTempCusomerTable = "";
            string stmtCreateTempFundTable = "";
            string stmtCreateTempSalesChannelTable = "";
            string stmtCreateTempBranchTable = "";
            string stmtCreateTempDistributorTable = "";
            string navDate = null;
            string tranDate = "";
            SQLDALCommon dalCommon = null;
            IDbConnection connection = null;
            CommonLib commonLibSQLDAL = null;
            int currentPage = 0;
            int pageSize = 0;
            int pageNo = 0;
            int showWMFolioOnly = 0;
            string orderBy;
            string filtCondition = "";
            string sqlText = null;
            string whereClause = "";
            int FundCateID = 0;

            // Defaults used whenever the matching request item is absent or, for the first two,
            // cannot be converted.
            int IsFoliMisMatch = 0;
            bool IsAUMComp = false;
            int Tolerance = 0;
            int DistID = 0;
            string SortColumn = "";
            string SortOrder = "";

            int ComparisonDateType = 0;
            int ReprocessData = 0;
            int IsExport = 0;

            IDbDataParameter[] parameters = null;

            string OrderBy = "";
            string GoupBy = "";
            string SearchValue = "";

            try
            {
                // IsAUMComp and IsFoliMisMatch are optional. Any failure reading or converting
                // them is swallowed, leaving false and 0, which selects the non-comparison path. A
                // failure on IsAUMComp also skips reading IsFoliMisMatch.
                try
                {
                    IsAUMComp = Convert.ToBoolean(processParameters.Item("IsAUMComp").Value);
                    IsFoliMisMatch = Convert.ToInt32(Convert.ToString(processParameters.Item("IsFoliMisMatch").Value));
                }
                catch { }
                commonLibSQLDAL = new CommonLib(dataLibrary);
                connection = dataLibrary.GetConnection();
                // Comparison path. The argument-free procedure below runs first on every
                // comparison request, before the paging query.
                if (IsAUMComp == true)
                {
                    sqlText = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spImportDataUpdateAUMFundFolio ";
                    dataLibrary.ExecuteNonQuery(CommandType.Text, sqlText);
                    // CurrentPage and PageSize are required here; a missing item or a non-numeric
                    // value throws, and the exception is rethrown below.
                    currentPage = Convert.ToInt32(processParameters.Item("CurrentPage").Value);
                    pageSize = Convert.ToInt32(processParameters.Item("PageSize").Value);
                    // Tolerance is optional and falls back to 0 on any read or conversion failure.
                    try
                    {
                        Tolerance = Convert.ToInt32(processParameters.Item("Tolerance").Value);
                    }
                    catch { }


                    // Each remaining setting is read only when its item exists; otherwise the
                    // default declared above is kept. DistID, showWMFolioOnly, ComparisonDateType,
                    // ReprocessData and IsExport go through Convert.ToInt16, so values outside
                    // -32768..32767 throw OverflowException.
                    if (processParameters.Item("filtCondition") != null)
                        filtCondition = Convert.ToString(processParameters.Item("filtCondition").Value);
                    if (processParameters.Item("DistID") != null)
                        DistID = Convert.ToInt16(processParameters.Item("DistID").Value);
                    if (processParameters.Item("sortColumn") != null)
                        SortColumn = Convert.ToString(processParameters.Item("sortColumn").Value);
                    if (processParameters.Item("SortOrder") != null)
                        SortOrder = Convert.ToString(processParameters.Item("SortOrder").Value);
                    if (processParameters.Item("showWMFolioOnly") != null)
                        showWMFolioOnly = Convert.ToInt16(processParameters.Item("showWMFolioOnly").Value);
                    if (processParameters.Item("ComparisonDateType") != null)
                        ComparisonDateType = Convert.ToInt16(processParameters.Item("ComparisonDateType").Value);
                    if (processParameters.Item("ReprocessData") != null)
                        ReprocessData = Convert.ToInt16(processParameters.Item("ReprocessData").Value);
                    if (processParameters.Item("IsExport") != null)
                        IsExport = Convert.ToInt16(processParameters.Item("IsExport").Value);

                    // Arguments are positional and follow the procedure's order; here pageSize
                    // comes before currentPage, unlike spREAUMPaging. Only the sort strings are
                    // quoted, through QuoteSafe; numbers go in as text, the fifth argument is a
                    // parameter and the ninth is a fixed 0. Example: IsFoliMisMatch 1, pageSize
                    // 50, currentPage 2, Tolerance 5, DistID 7, sort Folio ASC, rest 0 gives
                    // "...spREAUMCompPaging 1,50,2,5,@filtCondition,7,'Folio','ASC',0,0,0,0,0".
                    sqlText = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREAUMCompPaging " +
                               IsFoliMisMatch + "," + pageSize.ToString() + "," + currentPage.ToString() + "," + Tolerance + ",@filtCondition," + DistID +
                               ",'" + QuoteSafe(SortColumn) + "','" + QuoteSafe(SortOrder) + "'," + "0,"+ showWMFolioOnly+ "," + ComparisonDateType + "," + ReprocessData + "," + IsExport + "";

                    // The free-form filter is sent as a SqlParameter rather than spliced into the
                    // text, so its content needs no quoting.
                    parameters = new IDbDataParameter[1];
                    parameters[0] = new SqlParameter("@filtCondition", SqlDbType.VarChar);
                    parameters[0].Value = filtCondition;
                    // The result tables keep the names ExecuteDataset gives them; only the other
                    // two paths rename the first table to REAUMData.
                    reportDataSet = dataLibrary.ExecuteDataset(connection, CommandType.Text, sqlText, parameters);

                }
                else
                {
                    // The ISDPA item must be present. A null value selects the standard temp-table
                    // path, and any other value selects the grouped path further down.
                    if (processParameters.Item("ISDPA").Value == null)
                    {
                        // Each filter item must hold a DataView or null; any other type throws
                        // InvalidCastException.
                        tempCusomerTable = (DataView)processParameters.Item("TempCustomerTable").Value;
                        tempFundTable = (DataView)processParameters.Item("TempFundTable").Value;
                        tempSalesChannelTable = (DataView)processParameters.Item("TempSalesChannelTable").Value;
                        tempBranchTable = (DataView)processParameters.Item("TempBranchTable").Value;
                        tempDistributorTable = (DataView)processParameters.Item("TempDistributorTable").Value;
                        // The text "Null" marks that no transaction date was given, and the fixed
                        // date literal is sent instead, so tranDate is never empty in the EXECUTE
                        // text.
                        if (Convert.ToString(processParameters.Item("TranDateUpTo").Value) != "Null")
                        {
                            tranDate = Convert.ToString(processParameters.Item("TranDateUpTo").Value);
                        }
                        else tranDate = "1/2/1900";

                        /* Drop TempNav file in case it exists in tempdb*/
                        commonLibSQLDAL.DropTempTable(connection, "TempNavUpToData");

                        // navDate stays null unless NavDateUpTo has a value. A null navDate later
                        // means the NAV temp table is dropped and an empty '' literal goes into
                        // the EXECUTE text.
                        if (processParameters.Item("NavDateUpTo").Value != null)
                        {
                            if (processParameters.Item("NavDateUpTo").Value != null)
                            {
                                navDate = processParameters.Item("NavDateUpTo").Value.ToString();
                            }
                            else
                                navDate = null;
                        }
                        else
                            navDate = null;

                        // Each filter list with at least one row becomes a temp table keyed on
                        // LookUpID. A null or empty list drops any table of that name instead, so
                        // none from an earlier call remains on this connection. The same rule
                        // repeats for fund, sales channel, branch and distributor.
                        if (tempCusomerTable != null && tempCusomerTable.Count > 0)
                        {
                            stmtCreateTempCusomerTable = commonLibSQLDAL.CreateTempTable(connection, "TempCustomers", tempCusomerTable, "LookUpID");
                        }
                        else
                        {
                            commonLibSQLDAL.DropTempTable(connection, "TempCustomers");
                        }
                        if (tempFundTable != null && tempFundTable.Count > 0)
                        {
                            stmtCreateTempFundTable = commonLibSQLDAL.CreateTempTable(connection, "TempFund", tempFundTable, "LookUpID");
                        }
                        else
                        {
                            commonLibSQLDAL.DropTempTable(connection, "TempFund");
                        }
                        if (tempSalesChannelTable != null && tempSalesChannelTable.Count > 0)
                        {
                            stmtCreateTempSalesChannelTable = commonLibSQLDAL.CreateTempTable(connection, "TempSalesChannel", tempSalesChannelTable, "LookUpID");
                        }
                        else
                        {
                            commonLibSQLDAL.DropTempTable(connection, "TempSalesChannel");
                        }
                        if (tempBranchTable != null && tempBranchTable.Count > 0)
                        {
                            stmtCreateTempBranchTable = commonLibSQLDAL.CreateTempTable(connection, "TempBranch", tempBranchTable, "LookUpID");
                        }
                        else
                        {
                            commonLibSQLDAL.DropTempTable(connection, "TempBranch");
                        }
                        if (tempDistributorTable != null && tempDistributorTable.Count > 0)
                        {
                            stmtCreateTempDistributorTable = commonLibSQLDAL.CreateTempTable(connection, "TempDistributor", tempDistributorTable, "LookUpID");
                        }
                        else
                        {
                            commonLibSQLDAL.DropTempTable(connection, "TempDistributor");
                        }
                        /* Create New TempNav file containing navs for given date in case it is selected.
						* In case of all operational navs are required, TempNav needs to be dropped.*/
                        if (navDate != null)
                        {
                            dalCommon = new SQLDALCommon(dataLibrary);
                            // Builds the NAV table on the same connection as the later query, from
                            // both dates and the customer view.
                            dalCommon.CreateTempNavUpToTable(connection, "TempNavUpToData", 0, navDate, tranDate, tempCusomerTable);
                        }
                        else
                        {
                            navDate = null;
                            commonLibSQLDAL.DropTempTable(connection, "TempNavUpToData");
                        }

                        reportDataSet = new DataSet("REAUMDataSet");
                        // CurrentPage, PageSize, ISPaging, OrderBy and WhereClause are all
                        // required on this path. Convert.ToString turns a null value into an empty
                        // string for OrderBy and WhereClause.
                        currentPage = Convert.ToInt32(processParameters.Item("CurrentPage").Value);
                        pageSize = Convert.ToInt32(processParameters.Item("PageSize").Value);
                        pageNo = Convert.ToInt32(processParameters.Item("ISPaging").Value);
                        orderBy = Convert.ToString(processParameters.Item("OrderBy").Value);
                        whereClause = Convert.ToString(processParameters.Item("WhereClause").Value);

                        if (processParameters.Item("FundCateID") != null)
                        {
                            FundCateID = Convert.ToInt32(processParameters.Item("FundCateID").Value);
                        }

                        // A non-zero FundCateID takes the seventh argument position, so
                        // WhereClause is ignored whenever a category is given. Example: page 1,
                        // size 20, ISPaging 1, OrderBy Name, TranDateUpTo "Null", no NAV date and
                        // FundCateID 3 give "...spREAUMPaging 1,20,1,'Name','1/2/1900','',3".
                        if (FundCateID != 0)
                        {
                            sqlText = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREAUMPaging " +
                                currentPage.ToString() + "," + pageSize.ToString() + "," + pageNo.ToString() + ",'" + QuoteSafe(orderBy) + "','" + QuoteSafe(tranDate) + "','" + QuoteSafe(navDate) + "'," + FundCateID;
                            reportDataSet = dataLibrary.ExecuteDataset(connection, CommandType.Text, sqlText);
                            // Assumes the procedure returns at least one result set; with none,
                            // Tables[0] throws.
                            reportDataSet.Tables[0].TableName = "REAUMData";
                        }
                        else
                        {
                            // Same call, but the WhereClause text goes in the seventh position as
                            // the @whereClause parameter.
                            sqlText = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREAUMPaging " +
                                currentPage.ToString() + "," + pageSize.ToString() + "," + pageNo.ToString() + ",'" + QuoteSafe(orderBy) + "','" + QuoteSafe(tranDate) + "','" + QuoteSafe(navDate) + "',@whereClause";
                            parameters = new IDbDataParameter[1];
                            parameters[0] = new SqlParameter("@whereClause", SqlDbType.VarChar);
                            parameters[0].Value = whereClause;
                            reportDataSet = dataLibrary.ExecuteDataset(connection, CommandType.Text, sqlText, parameters);
                            reportDataSet.Tables[0].TableName = "REAUMData";
                        }
                    }
                    else
                    {
                        #region
                        // Grouped path. GoupBy selects the procedure by exact, case-sensitive
                        // match on MembID, GrouID, AMCID or fundID; any other value, or "Null",
                        // leaves procName null.
                        string procName = null;
                        // The text "Null" turns OrderBy into null before it reaches
                        // DBLibrary.IsNull below.
                        if (Convert.ToString(processParameters.Item("OrderBy").Value) != "Null")
                        {
                            OrderBy = Convert.ToString(processParameters.Item("OrderBy").Value);
                        }
                        else
                            OrderBy = null;
                        if (Convert.ToString(processParameters.Item("GoupBy").Value) != "Null")
                        {
                            GoupBy = Convert.ToString(processParameters.Item("GoupBy").Value);
                            if (GoupBy == "MembID")
                            {
                                procName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SPREDPAAUMPaging ";
                            }
                            else if (GoupBy == "GrouID")
                            {
                                procName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SPREDPAAUMBYGrouPaging ";
                            }
                            else if (GoupBy == "AMCID")
                            {
                                procName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SPREDPAAUMALLBYAMCPaging ";
                            }
                            else if (GoupBy == "fundID")
                            {
                                procName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SPREDPAAUMBYGrouSchemPaging ";
                            }
                        }
                        else
                            GoupBy = null;
                        // SearchValue is optional and stays empty when its item is missing.
                        if (processParameters.Item("SearchValue") != null)
                        {
                            SearchValue = Convert.ToString(processParameters.Item("SearchValue").Value);
                        }

                        // Returned unchanged, with no tables, when no procedure was selected.
                        reportDataSet = new DataSet("REAUMDataSet");
                        // Paging on this path uses RowFrom and RowTo rather than CurrentPage and
                        // PageSize. Each value passes through DBLibrary.IsNull with a target type
                        // before conversion, and the string parameters are declared with sizes
                        // 100, 100 and 1000.
                        parameters = new IDbDataParameter[5];
                        parameters[0] = new SqlParameter("@RowFrom", SqlDbType.Int);
                        parameters[0].Value = Convert.ToInt32(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("RowFrom").Value, typeof(int), 0));
                        parameters[1] = new SqlParameter("@RowTo", SqlDbType.Int);
                        parameters[1].Value = Convert.ToInt32(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("RowTo").Value, typeof(int), 0));
                        parameters[2] = new SqlParameter("@OrderBy", SqlDbType.VarChar, 100);
                        parameters[2].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(OrderBy, typeof(string), 1000));
                        parameters[3] = new SqlParameter("@GoupBy", SqlDbType.VarChar, 100);
                        parameters[3].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(GoupBy, typeof(string), 1000));
                        parameters[4] = new SqlParameter("@SearchValue", SqlDbType.VarChar, 1000);
                        parameters[4].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(SearchValue, typeof(string), 1000));

                        if (procName != null)
                        {
                            // Runs as a stored procedure through the overload that takes no
                            // connection argument; this path builds no temp tables.
                            reportDataSet = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procName, parameters);
                            reportDataSet.Tables[0].TableName = "REAUMData";
                        }
                        #endregion
                    }
                }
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
