/*
 * Holds standalone query helpers whose only shared state is the DataLib. GetBusinessDone,
 * CheckSalesChannelEligibility, GetRewardDetails and GetTelePhoneNumbers each read IDs from
 * ProcessParameters, build an EXECUTE text for a procedure in the database picked by DBInUse, and
 * return the resulting data set. CreateTempNavUpToTable instead builds a session temp table on a
 * connection the caller supplies, for use by later commands on that same connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// The methods can be called in any order. The one exception is the table made by
    /// CreateTempNavUpToTable, which exists only in the session of the connection passed to it.
    /// </summary>
    internal class SQLDALCommon
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal SQLDALCommon(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }


        internal System.Data.DataSet GetBusinessDone(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            try
            {
                System.Data.DataSet reportDataSet = null;
                int incePayaID, minApplSize, saleChanID;
                string fromDate = "";
                string toDate = "";
                string strSQL = "";

                // IDs are converted to Int32 before they go into the text, so the statement holds
                // an integer's string form. A null value becomes 0 and non-numeric text throws
                // FormatException.
                incePayaID = Convert.ToInt32(processParameters.Item("IncePayaID").Value);
                fromDate = processParameters.Item("FromDate").Value.ToString();
                toDate = processParameters.Item("ToDate").Value.ToString();
                minApplSize = Convert.ToInt32(processParameters.Item("MinApplSize").Value);
                saleChanID = Convert.ToInt32(processParameters.Item("SaleChanID").Value);

                // The integers are written into the text, while the dates stay as the @FromDate
                // and @ToDate parameters. For example, IncePayaID 12, MinApplSize 5000 and
                // SaleChanID 3 make the statement end in spREInceCompPayaBusinessDone 12,
                // @FromDate, @ToDate, 5000, 3.
                strSQL = "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+Bralerio.Shared.VMGold.DBSettings.DBObjectOwner+".spREInceCompPayaBusinessDone " + incePayaID + ", @FromDate, @ToDate, " + minApplSize + ", " + saleChanID;

                System.Data.IDbDataParameter[] arrParam = new System.Data.IDbDataParameter[2];
                arrParam[0] = new SqlParameter("@FromDate", System.Data.SqlDbType.VarChar);
                arrParam[0].Value = fromDate;
                arrParam[1] = new SqlParameter("@ToDate", System.Data.SqlDbType.VarChar);
                arrParam[1].Value = toDate;

                reportDataSet = dataLibrary.ExecuteDataset(System.Data.CommandType.Text, strSQL, arrParam);
                return reportDataSet;

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }


        internal System.Data.DataSet CheckSalesChannelEligibility(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            try
            {
                System.Data.DataSet reportDataSet = null;
                int incePayaID, saleChanID;

                incePayaID = Convert.ToInt32(processParameters.Item("IncePayaID").Value);
                saleChanID = Convert.ToInt32(processParameters.Item("SaleChanID").Value);

                // There is no parameter array; both IDs are written into the text. For example,
                // IncePayaID 4 and SaleChanID 9 end the statement with 4, 9. The data set keeps
                // whatever names ExecuteDataset gave it.
                reportDataSet = dataLibrary.ExecuteDataset(System.Data.CommandType.Text, "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spREInceCompPayaCheckValidSalesChannel " + incePayaID + ", " + saleChanID);
                return reportDataSet;

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }



        internal System.Data.DataSet GetRewardDetails(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            System.Data.DataSet reportDataSet = null;
            int incePayaID = 0;

            try
            {
                incePayaID = Convert.ToInt32(processParameters.Item("IncePayaID").Value);
                reportDataSet = dataLibrary.ExecuteDataset(System.Data.CommandType.Text, "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+Bralerio.Shared.VMGold.DBSettings.DBObjectOwner+".spREInceCompPayaRewardDetails " + incePayaID);


                // This is the only helper here that names its result. It needs at least one result
                // set, or Tables[0] throws IndexOutOfRangeException.
                reportDataSet.DataSetName = "RewardData";
                reportDataSet.Tables[0].TableName = "RewardTable";
                return reportDataSet;

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }


        internal System.Data.DataSet GetTelePhoneNumbers(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            System.Data.DataSet reportDataSet = null;
            int addrid;
            string strSQL = "";

            try
            {
                addrid = Convert.ToInt32(processParameters.Item("AddrID").Value);
                // The second argument is the constant 0, so AddrID 15 makes the text end in
                // spGetTelephoneNos 15, 0.
                strSQL = " Execute " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+Bralerio.Shared.VMGold.DBSettings.DBObjectOwner+".spGetTelephoneNos " + addrid + ", " + 0;
                reportDataSet = dataLibrary.ExecuteDataset(System.Data.CommandType.Text, strSQL);
                return reportDataSet;

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates #tableName (the caller drops an earlier one) holding each fund's latest NAV dated on or before navDate (only fund fundID when it is not 0).
        /// </summary>
        internal void CreateTempNavUpToTable(System.Data.IDbConnection conn, string tableName, int fundID, string navDate, string tranDate, System.Data.DataView customers)
        {
            // This table name is used in both the outer query and the correlated subquery. With
            // fundID 0 the filter reads (0 = 0 OR n.FundID = 0) and keeps every fund; with fundID
            // 7 it reads (7 = 0 OR n.FundID = 7) and keeps one fund. A fund with no NAV on or
            // before navDate has a NULL maximum and so gets no row, and rows sharing the maximum
            // date are all copied.
            string navTable = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".UXNavMast";

            // No parameters: SqlClient would run a parameterised text through sp_executesql, which drops the #table it makes.
            dataLibrary.ExecuteNonQuery(conn, System.Data.CommandType.Text, "SELECT n.FundID, n.NavDate, n.Nav INTO #" + tableName + " FROM " + navTable + " n"
                + " WHERE (" + fundID + " = 0 OR n.FundID = " + fundID + ") AND n.NavDate = (SELECT MAX(m.NavDate) FROM " + navTable + " m WHERE m.FundID = n.FundID AND m.NavDate <= '" + navDate + "')", null);
        }

    }
}
