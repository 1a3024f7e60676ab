/*
 * Produces the STP expiry report. STPExpiryMaster, the public IProcessReportData entry, builds a
 * new STPExpiry per call. That worker reads dates, ordering, integer flags and an optional where
 * text from the request. It then prepares temp lookup tables for groups, customers and STPs on one
 * connection from DataLib, creating each from its DataView or dropping it, and finally runs
 * spRESTPExpiry on that same connection.
 */
using System;
using System.Data;

using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    internal class STPExpiry
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal STPExpiry(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            System.Data.DataSet reportDataSet = null;

            System.Data.DataView viewCustomer = null;
            System.Data.DataView viewGroup = null;
            System.Data.DataView viewStp = null;

            int callByMail = 0;
            int executionType = 0;
            int intimationType = 0;
            int isInvestorWise = 0;

            string StartDate = "";
            string EndDate = "";
            string orderBy = "";
            string strTempStpTable = "";
            string strTempCustomerTable = "";
            string strTempGroupTable = "";
            string str_EWhere = "";
            string strSQL = "";

            System.Data.IDbConnection cnTransaction = null;
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib objCommonLib = null;

            try
            {
                objCommonLib = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib(dataLibrary);

                cnTransaction = dataLibrary.GetConnection();

                StartDate = processParameters.Item("StartDate").Value.ToString();
                EndDate = processParameters.Item("EndDate").Value.ToString();
                // The list inputs arrive as DataView objects under the keys TempCustomerTable,
                // TempStpTable and, for mail calls, TempGroupTable. A value of any other type
                // makes the cast throw InvalidCastException.
                viewCustomer = (System.Data.DataView)processParameters.Item("TempCustomerTable").Value;
                orderBy = processParameters.Item("OrderBy").Value.ToString();
                callByMail = Convert.ToInt32(processParameters.Item("callByMail").Value);
                // executionType and intimationType go through Convert.ToInt16 although they are
                // stored as int. A value outside -32768..32767, such as 40000, throws
                // OverflowException.
                executionType = Convert.ToInt16(processParameters.Item("executionType").Value);
                intimationType = Convert.ToInt16(processParameters.Item("intimationType").Value);

                // Where and isInvestorWise are the only keys checked for a null item before .Value
                // is read. When Where is absent it becomes the empty string, and isInvestorWise
                // stays 0. Convert.ToByte limits isInvestorWise to 0..255, so 256 or -1 throws
                // OverflowException.
                if (processParameters.Item("Where") != null)
                {
                    str_EWhere = processParameters.Item("Where").Value.ToString();
                }
                else
                {
                    str_EWhere = "";
                }

                viewStp = (System.Data.DataView)processParameters.Item("TempStpTable").Value;

                if (processParameters.Item("isInvestorWise") != null)
                {
                    isInvestorWise = Convert.ToByte(processParameters.Item("isInvestorWise").Value);
                }

                // TempGroupTable is read only when callByMail is 1. For any other value viewGroup
                // stays null and the group table is dropped below.
                if (callByMail == 1)
                {
                    viewGroup = (System.Data.DataView)processParameters.Item("TempGroupTable").Value;
                }

                // Each list is either created from a non-empty view with LookUpID or passed to
                // DropTempTable, never left as it was. For example, callByMail 0 with 3 customer
                // rows and no STP rows builds only TempCustomer and drops TempGroupTable and
                // TempStpTable.
                if (callByMail == 1)
                {
                    if (viewGroup != null && viewGroup.Count != 0)
                    {
                        strTempGroupTable = objCommonLib.CreateTempTable(cnTransaction, "TempGroupTable", viewGroup, "LookUpID");
                    }
                    else
                    {
                        objCommonLib.DropTempTable(cnTransaction, "TempGroupTable");
                    }
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempGroupTable");
                }

                if (viewCustomer != null && viewCustomer.Count != 0)
                {
                    // The customer view comes from the key TempCustomerTable but is built and
                    // dropped under the name TempCustomer.
                    strTempCustomerTable = objCommonLib.CreateTempTable(cnTransaction, "TempCustomer", viewCustomer, "LookUpID");
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempCustomer");
                }

                if (viewStp != null && viewStp.Count != 0)
                {
                    strTempStpTable = objCommonLib.CreateTempTable(cnTransaction, "TempStpTable", viewStp, "LookUpID");
                }
                else
                {
                    objCommonLib.DropTempTable(cnTransaction, "TempStpTable");
                }

                // Dates, ordering and the where text are bound as VarChar parameters, while the
                // four integer flags are written into the text. With callByMail 1, executionType
                // 2, intimationType 0 and isInvestorWise 1, the argument list reads @StartDate,
                // @EndDate, @OrderBy,1,2,0,1,@Where.
                strSQL = "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spRESTPExpiry @StartDate, @EndDate, @OrderBy,"
                    + callByMail + "," + executionType + "," + intimationType + "," + isInvestorWise + ","
                    + "@Where";

                System.Data.IDbDataParameter[] arrParam = new System.Data.IDbDataParameter[4];
                arrParam[0] = new System.Data.SqlClient.SqlParameter("@StartDate", System.Data.SqlDbType.VarChar);
                arrParam[0].Value = StartDate;
                arrParam[1] = new System.Data.SqlClient.SqlParameter("@EndDate", System.Data.SqlDbType.VarChar);
                arrParam[1].Value = EndDate;
                arrParam[2] = new System.Data.SqlClient.SqlParameter("@OrderBy", System.Data.SqlDbType.VarChar);
                arrParam[2].Value = orderBy;
                arrParam[3] = new System.Data.SqlClient.SqlParameter("@Where", System.Data.SqlDbType.VarChar);
                arrParam[3].Value = str_EWhere;

                // Runs on cnTransaction, the connection the temp tables were created or dropped
                // on; a local temp table is visible only to its own session. The procedure must
                // return at least one result set, or Tables[0] throws.
                reportDataSet = dataLibrary.ExecuteDataset(cnTransaction, System.Data.CommandType.Text, strSQL, arrParam);
                reportDataSet.DataSetName = "RESTPExpiryTable";
                reportDataSet.Tables[0].TableName = "RESTPExpiryTable";
            }
            catch (System.Data.SqlClient.SqlException)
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
            finally
            {
                objCommonLib = null;
            }
            return reportDataSet;
        }

    }


    /// <summary>
    /// Stateless entry; it makes one STPExpiry per call and returns its result unchanged.
    /// </summary>
    public class STPExpiryMaster : Bralerio.Shared.Report.IProcessReportData
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public STPExpiryMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.STPExpiry objSTPExpiry = null;

            try
            {
                objSTPExpiry = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.STPExpiry(dataLibrary);
                return objSTPExpiry.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                objSTPExpiry = null;
            }
        }

    }

}
