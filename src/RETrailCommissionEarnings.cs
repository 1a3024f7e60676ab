/*
 * Produces the trail commission earnings report. TrailCommissionEarningsMaster creates a
 * TrailCommissionEarnings per call and returns its result. The worker reads lookup views and
 * options from ProcessParameters and creates or drops five temp tables on one DataLib connection.
 * It then calls spRETrailCommissonEarnings as a stored procedure on that same connection with
 * thirteen typed SqlParameter values. Depending on how many result sets come back, it names either
 * a single detail table or a detail table plus a summary table.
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
    class TrailCommissionEarnings
    {
        #region Private properties
        /// <summary>
        /// Data access helper passed in by TrailCommissionEarningsMaster; it supplies the
        /// connection and the stored procedure execution.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion

        internal TrailCommissionEarnings(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }



        /// <summary>
        /// Requires the items orderBy, TempDistributor, TempSalesChannel, TempFundClass,
        /// TempScheme, TempCustomer, getSummary, OnBasis, feePaidFromDate, feePaidToDate,
        /// fromMonth, fromYear, toMonth, toYear, pageSize, currentPage and IsExcle. A missing item
        /// makes its Value access throw.
        /// </summary>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet = null;


            DataView dvSchemeTemp = null;
            DataView dvSalesChannelTemp = null;
            DataView dvDistributorTemp = null;
            DataView dvCategoryTemp = null;
            DataView dvCustomerViewTemp = null;
            string strExec = "";
            string strStartDate = "";
            string strEndDate = "";
            string strOrderBy = "";
            string strCreateTable;
            int getSummary = 0;
            int offBasis = 0;
            int onBasis = 0;
            IDbConnection conn = null;
            CommonLib commonLib = null;
           string strFilterCondition = "";


            try
            {
                commonLib = new CommonLib(dataLibrary);
                conn = dataLibrary.GetConnection();

                IDbDataParameter[] sqlParams = new IDbDataParameter[13];

                strOrderBy = processParameters.Item("orderBy").Value.ToString();
                dvDistributorTemp = (DataView)processParameters.Item("TempDistributor").Value;
                dvSalesChannelTemp = (DataView)processParameters.Item("TempSalesChannel").Value;
                dvCategoryTemp = (DataView)processParameters.Item("TempFundClass").Value;
                dvSchemeTemp = (DataView)processParameters.Item("TempScheme").Value;
                dvCustomerViewTemp = (DataView)processParameters.Item("TempCustomer").Value;

                getSummary = Convert.ToInt32(processParameters.Item("getSummary").Value);
                onBasis = Convert.ToInt32(processParameters.Item("OnBasis").Value);

                // filtCondition is optional. Without that item the filter stays an empty string,
                // and @filtCondition receives that empty string rather than DBNull.
                if (processParameters.Item("filtCondition") != null)
                    strFilterCondition = Convert.ToString(processParameters.Item("filtCondition").Value);
                // Create-or-drop rule for each of the five lookups: a view with rows becomes a
                // temp table keyed on LookUpID, while a null or empty view drops that name. This
                // must happen before the procedure runs on the same connection.
                if (dvDistributorTemp != null && dvDistributorTemp.Count > 0)
                {
                    strCreateTable = commonLib.CreateTempTable(conn, "TempDistributor", dvDistributorTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempDistributor");
                }

                if (dvSalesChannelTemp != null && dvSalesChannelTemp.Count > 0)
                {
                    strCreateTable = commonLib.CreateTempTable(conn, "TempSalesChannel", dvSalesChannelTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempSalesChannel");
                }

                if (dvCategoryTemp != null && dvCategoryTemp.Count > 0)
                {
                    strCreateTable = commonLib.CreateTempTable(conn, "TempFundClass", dvCategoryTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempFundClass");
                }

                if (dvSchemeTemp != null && dvSchemeTemp.Count > 0)
                {
                    strCreateTable = commonLib.CreateTempTable(conn, "TempScheme", dvSchemeTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempScheme");
                }
                if (dvCustomerViewTemp != null && dvCustomerViewTemp.Count > 0)
                {

                    strCreateTable = commonLib.CreateTempTable(conn, "TempCustomer", dvCustomerViewTemp, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conn, "TempCustomer");
                }

                // Parameter names and SQL types must match the procedure's declaration; the array
                // slots fix which value goes to which parameter.
                sqlParams[0] = new SqlParameter("@getSummaryAlso", SqlDbType.Bit);
                sqlParams[1] = new SqlParameter("@feePaidFromDate", SqlDbType.VarChar);
                sqlParams[2] = new SqlParameter("@feePaidToDate", SqlDbType.VarChar);
                sqlParams[3] = new SqlParameter("@fromMonth", SqlDbType.VarChar);
                sqlParams[4] = new SqlParameter("@fromYear", SqlDbType.VarChar);
                sqlParams[5] = new SqlParameter("@toMonth", SqlDbType.VarChar);
                sqlParams[6] = new SqlParameter("@toYear", SqlDbType.VarChar);
                sqlParams[7] = new SqlParameter("@orderBy", SqlDbType.Char);
                sqlParams[8] = new SqlParameter("@pageSize", SqlDbType.Int);
                sqlParams[9] = new SqlParameter("@currentPage", SqlDbType.Int);
                sqlParams[10] = new SqlParameter("@IsExcle", SqlDbType.Int);
                sqlParams[11] = new SqlParameter("@filtCondition", SqlDbType.VarChar);
                sqlParams[12] = new SqlParameter("@OnBasis", SqlDbType.Bit);



                // Convert.ToBoolean on an int gives true for any non-zero value, so a getSummary
                // of 2 sends @getSummaryAlso as 1 and 0 sends 0. Slots 1 to 6 and 8 to 11 start as
                // DBNull, while slot 7 has no default and is filled with strOrderBy below.
                sqlParams[0].Value = Convert.ToBoolean(getSummary);
                sqlParams[1].Value = DBNull.Value;
                sqlParams[2].Value = DBNull.Value;
                sqlParams[3].Value = DBNull.Value;
                sqlParams[4].Value = DBNull.Value;
                sqlParams[5].Value = DBNull.Value;
                sqlParams[6].Value = DBNull.Value;
                sqlParams[8].Value = DBNull.Value;
                sqlParams[9].Value = DBNull.Value;
                sqlParams[10].Value = DBNull.Value;
                sqlParams[11].Value = DBNull.Value;
                sqlParams[12].Value = Convert.ToBoolean(onBasis);

                // Each fee-paid date stays DBNull when its Value converts to an empty string; any
                // other text is sent as is. Both items must exist with a non-null Value, since
                // ToString is called on it.
                if (processParameters.Item("feePaidFromDate").Value.ToString() != "")
                {
                    sqlParams[1].Value = processParameters.Item("feePaidFromDate").Value.ToString();
                }
                if (processParameters.Item("feePaidToDate").Value.ToString() != "")
                {
                    sqlParams[2].Value = processParameters.Item("feePaidToDate").Value.ToString();
                }
                // The month, year, paging and IsExcle values are copied as the raw objects from
                // the parameters, replacing the DBNull defaults set above. Their conversion to the
                // declared SQL types happens only when the command runs.
                sqlParams[3].Value = processParameters.Item("fromMonth").Value;
                sqlParams[4].Value = processParameters.Item("fromYear").Value;
                sqlParams[5].Value = processParameters.Item("toMonth").Value;
                sqlParams[6].Value = processParameters.Item("toYear").Value;
                sqlParams[7].Value = strOrderBy;
                sqlParams[8].Value = processParameters.Item("pageSize").Value;
                sqlParams[9].Value = processParameters.Item("currentPage").Value;
                sqlParams[10].Value = processParameters.Item("IsExcle").Value;
                sqlParams[11].Value = strFilterCondition;

                strExec = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRETrailCommissonEarnings";
                dataSet = new DataSet("REEarningsDataSet");

                // Runs as CommandType.StoredProcedure on the connection used for the temp tables,
                // so it must follow the setup. The DataSet returned here replaces the one created
                // above.
                dataSet = dataLibrary.ExecuteDataset(conn, System.Data.CommandType.StoredProcedure, strExec, sqlParams);
                // With two or more result sets, the first is named as the detail table and the
                // second as the summary table. With exactly one, only the detail name is set, and
                // with none, Tables[0] throws.
                if (dataSet.Tables.Count > 1)
                {
                    dataSet.Tables[0].TableName = "RETrailCommissionEarningsTable";
                    dataSet.Tables[1].TableName = "RETrailCommissionEarningsSummaryTable";
                }
                else
                    dataSet.Tables[0].TableName = "RETrailCommissionEarningsTable";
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

                commonLib = null;
            }
            return dataSet;
        }
    }



    /// <summary>
    /// Public IProcessReportData entry point. It creates a fresh TrailCommissionEarnings for every
    /// request, so no worker state is shared between calls.
    /// </summary>
    public class TrailCommissionEarningsMaster : IProcessReportData
    {
        #region commonVariable

        private DataLib dataLibrary = null;

        #endregion

        #region create constructor

        /// <summary>
        /// Initializes a new instance of the TrailCommissionEarningsMaster class
        /// </summary>
        public TrailCommissionEarningsMaster(DataLib dataLib)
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
            TrailCommissionEarnings trailCommissionEarn = null;
            try
            {

                trailCommissionEarn = new TrailCommissionEarnings(dataLibrary);
                return trailCommissionEarn.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {

                trailCommissionEarn = null;
            }
        }


        #endregion

    }
}
