/*
 * Builds the upfront brokerage payable statement. Report filters are written to temp tables, and a
 * stored procedure returns the transaction rows. Each row then has its brokerage rate and amount
 * filled in. Rows with a special brokerage percentage, or every row when ShowSpecBrokRecords is
 * set, keep the special rate and amount. The rest get a rate from a second procedure, called once
 * per row. UpfrontPayableStatementMaster is the public entry and makes a new
 * UpfrontPayableStatement for each call, sharing only the DataLib passed in.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;

using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    internal class UpfrontPayableStatement
    {
        private DataLib dataLibrary = null;

        internal UpfrontPayableStatement(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns the procedure's first result set, renamed UBPayableStmt. BrokRate, BrokAmount
        /// and sometimes AmountInvested are overwritten in the same table that is returned.
        /// </summary>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet ds;
            DataView dvTempSalesChannel = null;
            DataView dvTempTable = null;
            DataView dvTempFund = null;
            IDbDataParameter[] param = new IDbDataParameter[4];
            CommonLib objCommonLib = null;
            IDbConnection Conn = null;
            string StartDate = "", EndDate = "", TempSalesChannels = "", TempAMCTableName = "", OrderBy = "";
            // calOn lives outside the row loop and is only set when the rate lookup returns rows.
            // A row whose lookup returns nothing reuses the basis of the previous computed row, or
            // 0 before any.
            int calOn = 0;
            bool showSpecBrokRecords=false;
            decimal brokerageOn= 0;
            try
            {
                objCommonLib = new CommonLib(dataLibrary);
                Conn = dataLibrary.GetConnection();

                showSpecBrokRecords = Convert.ToBoolean(processParameters.Item("ShowSpecBrokRecords").Value);
                StartDate = processParameters.Item("StartDate").Value.ToString();
                EndDate = processParameters.Item("EndDate").Value.ToString();
                dvTempSalesChannel = (DataView)processParameters.Item("TempSalesChannel").Value;
                dvTempTable = (DataView)processParameters.Item("TempAMC").Value;
                dvTempFund = (DataView)processParameters.Item("TempFund").Value;
                OrderBy = processParameters.Item("OrderBy").Value.ToString();

                // Each filter view with rows is written by CommonLib to a temp table on Conn, the
                // same connection the procedure runs on below. A null or empty view calls
                // DropTempTable for that name instead.
                if (dvTempSalesChannel != null && dvTempSalesChannel.Count != 0)
                    TempSalesChannels = objCommonLib.CreateTempTable(Conn, "TempSalesChannel", dvTempSalesChannel, "LookUpID");
                else
                    objCommonLib.DropTempTable(Conn, "TempSalesChannel");

                if (dvTempTable != null && dvTempTable.Count != 0)
                    TempAMCTableName = objCommonLib.CreateTempTable(Conn, "TempAMC", dvTempTable, "LookUpID");
                else
                    objCommonLib.DropTempTable(Conn, "TempAMC");

                if (dvTempFund != null && dvTempFund.Count > 0)
                    objCommonLib.CreateTempTable(Conn, "TempFund", dvTempFund, "LookUpID");
                else
                    objCommonLib.DropTempTable(Conn, "TempFund");

                //Pass parameters
                param[0] = new SqlParameter("@startDate", SqlDbType.VarChar);
                param[1] = new SqlParameter("@endDate", SqlDbType.VarChar);
                param[2] = new SqlParameter("@orderBy", SqlDbType.Char);
                param[3] = new SqlParameter("@sql", SqlDbType.VarChar);
                // @sql is input-output: it starts empty, and whatever the procedure writes back is
                // printed to the console after the call.
                param[3].Direction = ParameterDirection.InputOutput;

                param[0].Value = StartDate;
                param[1].Value = EndDate;
                param[2].Value = OrderBy;
                param[3].Value = "";


                //Create Dataset by calling sp
                string sql = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREUpfrontPayableStatement";
                ds = new DataSet("UBPayableStmtSet");
                ds = dataLibrary.ExecuteDataset(Conn, CommandType.StoredProcedure, sql, param);
                Console.WriteLine(param[3].Value);
                // Tables[0] throws if the procedure returns no result set.
                ds.Tables[0].TableName = "UBPayableStmt";
                DataTable dt = ds.Tables[0];

                decimal BrokerageRate = 0;

                foreach (DataRow dr in dt.Rows)
                    {
                    brokerageOn = 0;
                    // Special brokerage is used when its percentage is above zero or
                    // ShowSpecBrokRecords is set, and then no rate lookup runs for the row.
                    if (showSpecBrokRecords || Convert.ToDouble(dr["SpecBrokPerc"]) > 0)
                    {
                        dr["BrokRate"] = dr["SpecBrokPerc"];
                        dr["BrokAmount"] = dr["SpecBrokAmou"];

                        if (showSpecBrokRecords) continue;
                    }
                    else
                    {
                        //Calculate Brokerage through procedure.

                        BrokerageRate = GetUpfrontBrokerageRate(Convert.ToInt32(dr["FundID"]), Convert.ToInt32(dr["SaleChanID"]), Convert.ToInt32(dr["TranTypeID"]), Convert.ToDateTime(dr["TranDate"]).ToString("dd/MMM/yyyy"), Convert.ToDecimal(dr["AmountInvested"]), Convert.ToDecimal(dr["TranLoadAmou"]), ref calOn);
                        
                        dr["BrokRate"] = BrokerageRate;

                        // When CalcOn is 2, brokerage is on the amount net of load, and
                        // AmountInvested itself is replaced by that net figure. Any other value
                        // uses the gross amount. Example: invested 10000, load 200, rate 1.5 and
                        // CalcOn 2 give AmountInvested 9800 and BrokAmount 147. With CalcOn 1 the
                        // result is 150.
                        brokerageOn = calOn == 2 ? Convert.ToDecimal(dr["AmountInvested"]) - Convert.ToDecimal(dr["TranLoadAmou"]) : Convert.ToDecimal(dr["AmountInvested"]);
                        if (calOn == 2)
                            dr["AmountInvested"] = brokerageOn;

                        dr["BrokAmount"] = brokerageOn * BrokerageRate / 100;
                    }
                }
                
            }

            catch (SqlException Ex)
            {
                // Each handler rethrows with the original stack trace and adds nothing, and the
                // finally block only clears a local reference.
                throw;                
            }
            catch (OleDbException Ex)
            {
                throw;
            }
            catch (System.Exception Ex)
            {
                throw;
            }
            finally
            {
                objCommonLib = null;
            }
            return ds;
        }


        /// <summary>
        /// Runs spGetUpfrontPayableRate as SQL text built from the arguments. It returns the chosen
        /// row's BrokRate and writes its CalcOn to calOnNett. It returns 0 and leaves calOnNett
        /// untouched when no rows come back.
        /// </summary>
        private decimal GetUpfrontBrokerageRate(int fundID, int saleChanID, int tranTypeId, string tranDate, decimal amount,decimal loadAmout, ref int calOnNett)
        {
            DataTable dt = null;
            string sql = "";
            DataRow[] dr = null;
            decimal BrokRate = 0;
            int transactionLevel = 0;
            try
            {
                // Amounts use the invariant culture so the SQL text always has a dot as decimal
                // separator; transactionLevel is always sent as 0.
                sql = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetUpfrontPayableRate " + fundID + "," + saleChanID + "," + tranTypeId + ", '" + tranDate + "'," + amount.ToString(CultureInfo.InvariantCulture) +", "+loadAmout.ToString(CultureInfo.InvariantCulture)+", "+transactionLevel+"";
                dt = dataLibrary.GetDataTable(sql);
                //Find Fund brokerage rule.
                dr = dt.Select("FundID IS NOT NULL AND FundID <> 0");
                // Rows with a non-zero FundID take priority, and rows without a fund are read only
                // when there are none.
                if (dr.Length != 0)
                {
                    // Each row overwrites rate and basis, and the loop stops at the first row
                    // whose TranTypeID matches. Example: rows typed 1, 3, 4 with tranTypeId 3 stop
                    // at the second row. With tranTypeId 5, the last row's values stand.
                    foreach (DataRow drRow in dr)
                    {
                        calOnNett = Convert.ToInt32(drRow["CalcOn"]);
                        BrokRate = Convert.ToDecimal(drRow["BrokRate"]);
                        if (Convert.ToInt32(drRow["TranTypeID"]) == tranTypeId)
                            break;
                    }
                }
                else
                {
                    dr = dt.Select("FundID IS NULL OR FundID = 0");
                    foreach (DataRow drRow in dr)
                    {
                        calOnNett = Convert.ToInt32(drRow["CalcOn"]);
                        BrokRate = Convert.ToDecimal(drRow["BrokRate"]);
                        if (Convert.ToInt32(drRow["TranTypeID"]) == tranTypeId)
                            break;
                    }
                }
                return BrokRate;
            }

            catch (SqlException Ex)
            {
                throw;
            }
            catch (OleDbException Ex)
            {
                throw;
            }
            catch (System.Exception Ex)
            {
                throw;
            }
        }
    }

    public class UpfrontPayableStatementMaster : IProcessReportData
    {
        private DataLib dataLibrary = null;

        public UpfrontPayableStatementMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            UpfrontPayableStatement DAL = null;
            try
            {
                DAL = new UpfrontPayableStatement(dataLibrary);
                return DAL.ProcessReportData(processParameters);
            }
            catch (System.Exception Ex)
            {
                throw;
            }
            finally
            {
                DAL = null;
            }
        }
    }
}
