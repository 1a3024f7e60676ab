/*
 * Produces a paged annuity statement. ProcessReportData reads paging values, a date range and a
 * dashboard flag from the request. For intimation output it also loads introduction and conclusion
 * paragraphs back into the request. It turns each of seven filter lists into a temp table, or
 * drops it when empty, then runs spREAnnuityStatement on that connection. The temp-table strings
 * and paging values go inline; the dates and extra WHERE text go as parameters. SQL and system
 * exceptions are wrapped in the application Exception type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Implements IProcessReportData directly, with no separate master class.
    /// </summary>
    public class AnnuityStatementMI : IProcessReportData
    {
        /// <summary>
        /// Created anew at the start of each ProcessReportData call and cleared in finally, so the
        /// instance holds no CommonLib between calls.
        /// </summary>
        private CommonLib commonLibSQLDAL;
        private DataLib dataLibrary = null;
        /// <summary>
        /// Leaves dataLibrary null; ProcessReportData relies on the DataLib constructor.
        /// </summary>
        public AnnuityStatementMI()
        {

        }
        public AnnuityStatementMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet reportDataSet;
            DataTable dtParaValues = null;
            DataView tmpCustGroup = null;
            DataView tmpPolHolder = null;
            DataView tmpBranch = null;
            DataView tmpSaleChnl = null;
            DataView tmpAgency = null;
            DataView tmpInsurer = null;
            DataView tmpPolicyNumber = null;
            string strTranStartDate = "";
            string strTranEndDate = "";
            string strCreatedTempCustGroup = "";
            string strCreatedTempPolHolder = "";
            string strBranchTemp = "";
            string strSaleTemp = "";
            string strInsurerTemp = "";
            string strTempAgency = "";
            string strTempAnnuityNumber = string.Empty;
            string strSqlCommand = "";
            string strWHereCondition = "";
            bool computationDateChanges = false;
            // These defaults are always overwritten, because PageNumber and PageSize are read
            // unconditionally below.
            int currentPage = 1;
            int pageSize = 20;
            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);

                IDbConnection connection = dataLibrary.GetConnection();
                // Convert.ToInt16 limits both values to -32768..32767.
                currentPage = Convert.ToInt16(processParameters.Item("PageNumber").Value);
                pageSize = Convert.ToInt16(processParameters.Item("PageSize").Value);
                // StartDate and EndDate must have non-null values; an empty string skips the date
                // reformatting below.
                strTranStartDate = processParameters.Item("StartDate").Value.ToString();
                strTranEndDate = processParameters.Item("EndDate").Value.ToString();
                // CallFromDashBoard must be the text True or False, in any case; other text throws
                // FormatException, which is wrapped below.
                computationDateChanges = Convert.ToBoolean(processParameters.Item("CallFromDashBoard").Value.ToString());

                // All seven filter items must exist and hold a DataView or null.
                tmpCustGroup = (DataView)processParameters.Item("TempCustomerGroupTable").Value;
                tmpPolHolder = (DataView)processParameters.Item("TempPolicyHolderTable").Value;
                tmpBranch = (DataView)processParameters.Item("TempBranchTable").Value;
                tmpSaleChnl = (DataView)processParameters.Item("TempSaleChnlTable").Value;
                tmpInsurer = (DataView)processParameters.Item("TempInsurerTable").Value;
                tmpAgency = (DataView)processParameters.Item("TempAgencyTable").Value;
                tmpPolicyNumber = (DataView)processParameters.Item("TempPolicyNumber").Value;
                // WhereClauseCF is optional and is sent as an empty string when missing.
                if(processParameters.Item("WhereClauseCF") != null)
                    strWHereCondition = Convert.ToString(processParameters.Item("WhereClauseCF").Value);
                // For intimation output, the first matching UXIntiMast row supplies the text
                // around the statement. It is written back into the caller's ParagraphBefore and
                // ParagraphAfter items, which must exist; with no row, they keep their earlier
                // values.
                if (Convert.ToBoolean(processParameters.Item("IsIntimation").Value))
                {

                    dtParaValues = dataLibrary.GetDataTable(
      "Select Introduction,Conclusion From " +
      DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXIntiMast Where IntiID = 16 and Type = 'F'",
      CommandType.Text);
                    if (dtParaValues.Rows.Count > 0)
                    {
                        processParameters.Item("ParagraphBefore").Value = dtParaValues.Rows[0]["Introduction"].ToString();
                        processParameters.Item("ParagraphAfter").Value = dtParaValues.Rows[0]["Conclusion"].ToString();
                    }
                }
                //-----Agency Section
                if (tmpAgency != null && tmpAgency.Count > 0)
                {
                    strTempAgency = commonLibSQLDAL.CreateTempTable(connection, "TempAgencyTable", tmpAgency, "LookUpID");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(connection, "TempAgencyTable");
                }
                if (tmpBranch != null && tmpBranch.Count > 0)
                {
                    strBranchTemp = commonLibSQLDAL.CreateTempTable(connection, "TempSaleChnlBranchTable", tmpBranch, "LookUpID");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(connection, "TempSaleChnlBranchTable");
                }
                if (tmpSaleChnl != null && tmpSaleChnl.Count > 0)
                {
                    strSaleTemp = commonLibSQLDAL.CreateTempTable(connection, "TempSalesChannelTable", tmpSaleChnl, "LookUpID");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(connection, "TempSalesChannelTable");
                }
                if (tmpInsurer != null && tmpInsurer.Count > 0)
                {
                    strInsurerTemp = commonLibSQLDAL.CreateTempTable(connection, "TempInsurerTable", tmpInsurer, "LookUpID");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(connection, "TempInsurerTable");
                }
                if (tmpCustGroup != null && tmpCustGroup.Count > 0)
                {
                    strCreatedTempCustGroup = commonLibSQLDAL.CreateTempTable(connection, "TempGrouTable", tmpCustGroup, "GrouID");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(connection, "TempGrouTable");
                }
                if (tmpPolHolder != null && tmpPolHolder.Count > 0)
                {
                    strCreatedTempPolHolder = commonLibSQLDAL.CreateTempTable(connection, "TempCustomerTable", tmpPolHolder, "LookUpId");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(connection, "TempCustomerTable");
                }
                if (tmpPolicyNumber != null && tmpPolicyNumber.Count > 0)
                {
                    strTempAnnuityNumber = commonLibSQLDAL.CreateTempTable(connection, "TempPolicyNumber", tmpPolicyNumber, "LookUpID");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(connection, "TempPolicyNumber");
                }

                // Reformats the dates, only when both are given, to two-digit day, abbreviated
                // month name and four-digit year in the current culture. Otherwise both are sent
                // as received.
                if (strTranStartDate != "" && strTranEndDate != "")
                {
                    strTranStartDate = Convert.ToDateTime(strTranStartDate).ToString("dd/MMM/yyyy");
                    strTranEndDate = Convert.ToDateTime(strTranEndDate).ToString("dd/MMM/yyyy");
                }

                // Positional arguments: the agency, branch, sales channel, customer group, policy
                // holder, insurer and annuity-number strings, then the dates, the flag as the word
                // True or False, page, size and the WHERE text. Example: no filters, page 2, size
                // 20, flag false gives "...spREAnnuityStatement
                // '','','','','','','',@StartDate,@EndDate,False,2,20,@WhereClauseCF".
                strSqlCommand = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREAnnuityStatement " +
                    "'" + strTempAgency + "','" + strBranchTemp + "','" + strSaleTemp + "','" + strCreatedTempCustGroup + "','" + strCreatedTempPolHolder + "'" +
                    ",'" + strInsurerTemp + "','" + strTempAnnuityNumber + "',@StartDate" +
                    ",@EndDate," + computationDateChanges.ToString() + "," + currentPage + "," + pageSize + ",@WhereClauseCF";
                // Dates are sent as VarChar text in the formatted form, not as DateTime.
                IDbDataParameter[] parameters = new IDbDataParameter[3];
                parameters[0] = new SqlParameter("@StartDate", SqlDbType.VarChar);
                parameters[0].Value = strTranStartDate;
                parameters[1] = new SqlParameter("@EndDate", SqlDbType.VarChar);
                parameters[1].Value = strTranEndDate;
                parameters[2] = new SqlParameter("@WhereClauseCF", SqlDbType.VarChar);
                parameters[2].Value = strWHereCondition;

                reportDataSet = dataLibrary.ExecuteDataset(
                    connection, CommandType.Text, strSqlCommand, parameters);

                reportDataSet.DataSetName = "REAnnuityStatementDataSet";
                // Expects the row data first and the total row count second.
                if (reportDataSet.Tables.Count > 0)
                {
                    reportDataSet.Tables[0].TableName = "REAnnuityStatementData";
                    reportDataSet.Tables[1].TableName = "TotalRowCount";
                }
            }
            catch (SqlException exception)
            {
                throw new
 Exception.Exception("SQL EXCEPTION occured in " +
 "Bralerio.AppServices.DataAccess.SQLDAL.VMGold.MI.AnnuityStatement.ProcessReportData() " + exception.Message, exception);
            }
            catch (SystemException exception)
            {
                throw new
 Exception.Exception("SYSTEM EXCEPTION occured in " +
 "Bralerio.AppServices.DataAccess.SQLDAL.VMGold.MI.AnnuityStatement.ProcessReportData() " + exception.Message, exception);
            }
            finally
            {
                commonLibSQLDAL = null;
                tmpCustGroup = null;
                tmpPolHolder = null;
                tmpAgency = null;
                tmpBranch = null;
                tmpSaleChnl = null;
                tmpPolHolder = null;
            }
            // Reached only when the try block completed, so reportDataSet holds the ExecuteDataset
            // result.
            return reportDataSet;
        }
    }
}
