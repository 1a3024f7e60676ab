/*
 * Builds the switch register report. SwitchMaster, the public IProcessReportData entry, creates a
 * new Switch per call. The worker takes five DataView filters from the request and, through
 * CommonLib, turns each non-empty one into a temp lookup table on a connection from DataLib,
 * dropping the table for an empty one. It then runs spRESwitchRegister on that connection, passing
 * the five returned strings as quoted literals and the dates and ordering as parameters.
 */
using System;
using System.Data;

using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.Common;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Internal worker, reached through SwitchMaster.
    /// </summary>
    internal class Switch
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal Switch(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            System.Data.DataSet reportDataSet;

            System.Data.DataView viewBranch = null;
            System.Data.DataView viewSalesChannel = null;
            System.Data.DataView viewCustomer = null;
            System.Data.DataView viewAgency = null;
            System.Data.DataView viewFund = null;

            System.String strSQL = null;
            string StartDate = "";
            string EndDate = "";
            string orderBy = "";

            string Branch_ = "";
            string SalesChannel = "";
            string Customer = "";
            string Agency = "";
            string Fund = "";

            System.Data.IDbConnection cnTransaction = null;
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib objCommonLib = null;

            try
            {
                objCommonLib = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib(dataLibrary);

                cnTransaction = dataLibrary.GetConnection();

                // Each filter must be a DataView or null, or the cast throws InvalidCastException.
                // A null view and a view with zero rows are handled the same way below.
                viewBranch = (System.Data.DataView)processParameters.Item("TempBranchTable").Value;
                viewSalesChannel = (System.Data.DataView)processParameters.Item("TempSalesChannelTable").Value;
                viewCustomer = (System.Data.DataView)processParameters.Item("TempCustomerTable").Value;
                viewAgency = (System.Data.DataView)processParameters.Item("TempAgencyTable").Value;
                viewFund = (System.Data.DataView)processParameters.Item("TempFundTable").Value;

                // Dates and ordering are taken as text with ToString(). A null Value throws
                // NullReferenceException, and a DateTime is rendered in the current culture's
                // format.
                StartDate = processParameters.Item("StartDate").Value.ToString();
                EndDate = processParameters.Item("EndDate").Value.ToString();

                orderBy = processParameters.Item("OrderBy").Value.ToString();

                // Each filter string starts empty and takes CreateTempTable's return value only
                // when its view has rows. Otherwise DropTempTable is called for that table name
                // and the string stays empty.
                if (viewBranch != null && viewBranch.Count != 0)
                {
                    Branch_ = objCommonLib.CreateTempTable(cnTransaction, "TempBranchTable", viewBranch, "LookUpID");
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempBranchTable");
                }

                if (viewSalesChannel != null && viewSalesChannel.Count != 0)
                {
                    SalesChannel = objCommonLib.CreateTempTable(cnTransaction, "TempSalesChannelTable", viewSalesChannel, "LookUpID");
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempSalesChannelTable");
                }

                if (viewCustomer != null && viewCustomer.Count != 0)
                {
                    Customer = objCommonLib.CreateTempTable(cnTransaction, "TempCustomerTable", viewCustomer, "LookUpID");
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempCustomerTable");
                }

                if (viewAgency != null && viewAgency.Count != 0)
                {
                    Agency = objCommonLib.CreateTempTable(cnTransaction, "TempAgencyTable", viewAgency, "LookUpID");
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempAgencyTable");
                }

                if (viewFund != null && viewFund.Count != 0)
                {
                    // The fund view arrives under the key TempFundTable but is built and dropped
                    // as TempSchemeTable.
                    Fund = objCommonLib.CreateTempTable(cnTransaction, "TempSchemeTable", viewFund, "LookUpID");
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempSchemeTable");
                }

                // The five strings are placed between single quotes, so an unused filter reaches
                // the procedure as ''. For example, with only branches and funds selected the call
                // reads spRESwitchRegister 'b','','','','f', @StartDate, @EndDate, @OrderBy, where
                // b and f are the strings CreateTempTable returned.
                strSQL = "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+Bralerio.Shared.VMGold.DBSettings.DBObjectOwner+".spRESwitchRegister '" + Branch_ + "','"
                + SalesChannel + "','" + Customer + "','" + Agency + "','" + Fund + "', @StartDate, @EndDate, @OrderBy";

                System.Data.IDbDataParameter[] arrParam = new System.Data.IDbDataParameter[3];
                arrParam[0] = new System.Data.SqlClient.SqlParameter("@StartDate", System.Data.SqlDbType.VarChar);
                arrParam[0].Value = StartDate;
                arrParam[1] = new System.Data.SqlClient.SqlParameter("@EndDate", System.Data.SqlDbType.VarChar);
                arrParam[1].Value = EndDate;
                arrParam[2] = new System.Data.SqlClient.SqlParameter("@OrderBy", System.Data.SqlDbType.VarChar);
                arrParam[2].Value = orderBy;

                // Runs on cnTransaction, the same connection that CreateTempTable and
                // DropTempTable were given.
                reportDataSet = dataLibrary.ExecuteDataset(cnTransaction, System.Data.CommandType.Text, strSQL, arrParam);
                // The procedure must return at least one result set, or Tables[0] throws
                // IndexOutOfRangeException.
                reportDataSet.DataSetName = "RESwitchDataset";
                reportDataSet.Tables[0].TableName = "RESwitchTable";
            }
            catch(System.Data.SqlClient.SqlException)
            {
                throw;
            }
            catch(System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                objCommonLib = null;
                strSQL = null;
            }

            return reportDataSet;
        }

    }


    /// <summary>
    /// Stateless entry. Each request gets its own Switch over the shared DataLib, and exceptions
    /// are rethrown unchanged.
    /// </summary>
    public class SwitchMaster : Bralerio.Shared.Report.IProcessReportData
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public SwitchMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Switch objSwitch = null;

            try
            {
                objSwitch = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Switch(dataLibrary);
                return objSwitch.ProcessReportData(processParameters);
            }
            catch 
            {
                throw;
            }
            finally
            {
                objSwitch = null;
            }
        }

    }

}
