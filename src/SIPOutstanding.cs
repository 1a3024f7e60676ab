/*
 * Builds the SIP ceased-outstanding report. ProcessReportData gets a connection and delegates to
 * GetSIPCeaseOutstandingData, which fills the frequency, callByMail, SIPType and ceaseDate fields
 * from ProcessParameters and turns the customer and fund DataView filters into temp tables. It
 * then runs spREGetSIPCeasedOutstandingData with the SIP type, cease date and paging values. Three
 * private helpers each wrap one stored procedure keyed by folio, AMC, fund, amount and date, and
 * return its output parameter: whether a transaction exists, how many SIPs were missed, and the
 * last SIP transaction date. Instance fields carry values between these methods.
 */
using System;                                                   //NS1.4
using System.Data;                                              //NS1.4
using Bralerio.Shared.DataAccess;                               //NS1.4
using Bralerio.Shared.Report;                                   //NS1.4
using Bralerio.Shared.VMGold.Common;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for SIPOutstanding.
	/// </summary>
	public class SIPOutstanding
	{
		DataLib dataLibrary = null;
        /// <summary>
        /// Created at the start of GetSIPCeaseOutstandingData and cleared in its finally, so it is
        /// non-null only while that method runs.
        /// </summary>
        CommonLib commonLibSQLDAL = null;
        CommonMethods commonMethods = null;
        /// <summary>
        /// Filled from the Frequency parameter by Convert.ToChar, which needs a one-character
        /// string; a two-character value throws FormatException.
        /// </summary>
        char frequency;

        int callByMail = 0;
        int folioID = 0;
        int amcID = 0;
        int fundID = 0;
        int SIPDAY = 1;
        decimal amount = 0;
        /// <summary>
        /// Holds either the text NULL or the cease date quoted in dd/MMM/yyyy form. It is separate
        /// from the DateTime local of the same name in GetSIPCeaseOutstandingData.
        /// </summary>
        string ceaseDate = "";
        string outstandingDate = "";
        string SIPType = "";
        /// <summary>
        /// Serves both as the input to spLastSIPTransactionDate and as the place its result is
        /// stored, so each later call starts from the previous answer; the year-1900 value stands
        /// for no date.
        /// </summary>
        DateTime lastSIPTransactionDate = new DateTime(1900, 1, 1);
		
		public SIPOutstanding(DataLib dataLib)
		{
			dataLibrary=dataLib;
		}

		/// <summary>		
		/// Process the reports 	
		/// </summary>		
		/// <param name="processParameters">contains all parameters</param>		
		/// <returns>DataSet</returns>
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dsReport;
			DataTable dtReport= null;
            DateTime startDate = new DateTime(1900, 1, 1);
            DateTime endDate = new DateTime(1900, 1, 1);
            DateTime outstandingDate = new DateTime(1900, 1, 1);
            DateTime transactionDate = new DateTime(1900, 1, 1);
            DateTime planStartDate = new DateTime(1900, 1, 1);
            DateTime planEndDate = new DateTime(1900, 1, 1);
            int monthlyCount = 0;
            IDbConnection conn = null;
            CommonLib _commonLib = null;            
            DataTable dtTempSIPStatus = null;

            try
            {
                conn = dataLibrary.GetConnection();
                dsReport = new DataSet("RESIPCeasedOutstandingDataSet");
                // The DataSet returned by the helper is the one passed back to the caller, with
                // its first table named RESIPOutstandingTable.
                dsReport = GetSIPCeaseOutstandingData(conn, processParameters);
                // OutstandingDate and SIPType are read after the query has run, so they do not
                // change its result. Both keys must still be present or reading Value throws.
                outstandingDate = Convert.ToDateTime(processParameters.Item("OutstandingDate").Value);
                SIPType = Convert.ToString(processParameters.Item("SIPType").Value);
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
                // Only references are cleared here; an exception from any step passes through
                // unchanged.
                commonMethods = null;
                _commonLib = null;
            }
            return dsReport;
		}

        /// <summary>
        /// Asks spSIPTransactionsExist for a match on fund, folio, AMC, amount and date. The result
        /// is true only when the output count is exactly 1, so a count of 2 gives false, just as 0
        /// does.
        /// </summary>
        private bool IsTransactionExists(IDbConnection conn, int folioID, int amcID, int fundID, decimal amount, DateTime transactionDate)
        {
            bool exists = false;
            int count = 0;
            string storedProcedureName = "";
            IDbDataParameter[] dbparams = null;

            try
            {
                conn = dataLibrary.GetConnection();

                dbparams = new IDbDataParameter[6];

                storedProcedureName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spSIPTransactionsExist ";


                dbparams[0] = new System.Data.SqlClient.SqlParameter("@fundID", SqlDbType.Int);
                dbparams[0].Value = fundID; 

                    
                dbparams[1] = new System.Data.SqlClient.SqlParameter("@foliID", SqlDbType.Int);
                dbparams[1].Value = folioID; 

                dbparams[2] = new System.Data.SqlClient.SqlParameter("@amcID", SqlDbType.Int);
                dbparams[2].Value = amcID; 

                dbparams[3] = new System.Data.SqlClient.SqlParameter("@amount", SqlDbType.Decimal, 9);
                dbparams[3].Value = amount; 

                dbparams[4] = new System.Data.SqlClient.SqlParameter("@transationDate", SqlDbType.SmallDateTime);
                dbparams[4].Value = transactionDate;

                // @count is InputOutput and seeded with 0, then read back after ExecuteNonQuery.
                // Convert.ToInt16 throws OverflowException above 32767 and InvalidCastException
                // for a NULL output.
                dbparams[5] = new System.Data.SqlClient.SqlParameter("@count", SqlDbType.Int);
                dbparams[5].Direction = ParameterDirection.InputOutput;
                dbparams[5].Value = 0;

                dataLibrary.ExecuteNonQuery(conn, CommandType.StoredProcedure, storedProcedureName, dbparams);

                count = Convert.ToInt16(dbparams[5].Value);

                if (count == 1)
                {
                    exists = true;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                dbparams = null;
            }
            return exists; 
        }


        private int MissedSIPCount(IDbConnection conn, int folioID, int amcID, int fundID, decimal amount, DateTime transactionDate, DateTime planStartDate, DateTime planEndDate, string frequency)
        {
            int count = 0;
            string storedProcedureName = "";
            IDbDataParameter[] dbparams = null;

            try
            {
                conn = dataLibrary.GetConnection();

                dbparams = new IDbDataParameter[9];

                storedProcedureName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spMissedSIPCount";


                dbparams[0] = new System.Data.SqlClient.SqlParameter("@fundID", SqlDbType.Int);
                dbparams[0].Value = fundID;


                dbparams[1] = new System.Data.SqlClient.SqlParameter("@foliID", SqlDbType.Int);
                dbparams[1].Value = folioID;

                dbparams[2] = new System.Data.SqlClient.SqlParameter("@amcID", SqlDbType.Int);
                dbparams[2].Value = amcID;

                dbparams[3] = new System.Data.SqlClient.SqlParameter("@amount", SqlDbType.Decimal, 9);
                dbparams[3].Value = amount;

                dbparams[4] = new System.Data.SqlClient.SqlParameter("@transationDate", SqlDbType.SmallDateTime);
                dbparams[4].Value = transactionDate;

                dbparams[5] = new System.Data.SqlClient.SqlParameter("@planStartDate", SqlDbType.SmallDateTime);
                dbparams[5].Value = planStartDate;

                dbparams[6] = new System.Data.SqlClient.SqlParameter("@planEndDate", SqlDbType.SmallDateTime);
                dbparams[6].Value = planEndDate;

                dbparams[7] = new System.Data.SqlClient.SqlParameter("@frequency", SqlDbType.VarChar, 3);
                dbparams[7].Value = frequency;

                dbparams[8] = new System.Data.SqlClient.SqlParameter("@count", SqlDbType.Int);
                dbparams[8].Direction = ParameterDirection.InputOutput;
                dbparams[8].Value = 0;

                dataLibrary.ExecuteNonQuery(conn, CommandType.StoredProcedure, storedProcedureName, dbparams);

                count = Convert.ToInt16(dbparams[8].Value);
            }
            catch
            {
                throw;
            }
            finally
            {
                dbparams = null;
            }
            return count;
        }

        /// <summary>
        /// Looks up the last SIP transaction date through spLastSIPTransactionDate; the stored
        /// field is both sent in and overwritten with the answer.
        /// </summary>
        private DateTime GetLastSIPTransactionDate(IDbConnection conn, int folioID, int amcID, int fundID, decimal amount, DateTime transactionDate)
        {
            string storedProcedureName = "";
            IDbDataParameter[] dbparams = null;

            try
            {
                conn = dataLibrary.GetConnection();

                dbparams = new IDbDataParameter[6];

                storedProcedureName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spLastSIPTransactionDate ";

                dbparams[0] = new System.Data.SqlClient.SqlParameter("@fundID", SqlDbType.Int);
                dbparams[0].Value = fundID; 

                dbparams[1] = new System.Data.SqlClient.SqlParameter("@foliID", SqlDbType.Int);
                dbparams[1].Value = folioID;

                dbparams[2] = new System.Data.SqlClient.SqlParameter("@amcID", SqlDbType.Int);
                dbparams[2].Value = amcID;

                dbparams[3] = new System.Data.SqlClient.SqlParameter("@amount", SqlDbType.Decimal, 9);
                dbparams[3].Value = amount;

                dbparams[4] = new System.Data.SqlClient.SqlParameter("@transactionDate", SqlDbType.SmallDateTime);
                dbparams[4].Value = transactionDate;

                dbparams[5] = new System.Data.SqlClient.SqlParameter("@lastTranDate", SqlDbType.SmallDateTime);
                dbparams[5].Direction = ParameterDirection.InputOutput;
                dbparams[5].Value = lastSIPTransactionDate;

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, storedProcedureName, dbparams);

                // DBLibrary.IsNull is given the year-1900 default to use for a NULL output before
                // the value is converted and stored in the field.
                lastSIPTransactionDate = Convert.ToDateTime(Bralerio.Shared.DBLibrary.IsNull(dbparams[5].Value, typeof(DateTime), new DateTime(1900, 1, 1)));
            }
            catch
            {
                throw;
            }
            finally
            {
                dbparams = null;
            }
            return lastSIPTransactionDate;
        }

        /// <summary>
        /// Reads the report options into fields, builds the filter temp tables, then runs the
        /// query. The temp tables must exist on this connection before ExecuteDataset is called.
        /// </summary>
        private DataSet GetSIPCeaseOutstandingData(IDbConnection conn, ProcessParameters processParameters)
        {
            DataSet dsReport= null;
            DataView dvCustomer = null;
            DataView dvFund = null;
            string spName = "";
            DateTime ceaseDate = new DateTime(1900, 1, 1);
            string tempCustomerTable = "";
            string tempFundTable = "";
            IDbDataParameter[] dbparams = null;
            int currentPage= 0;
            int pageSize= 0;
            int sISIPaging = 0;
            
            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);

                conn = dataLibrary.GetConnection();
                // The text field starts as NULL and becomes a quoted dd/MMM/yyyy string only when
                // CeaseDate differs from the year-1900 sentinel.
                this.ceaseDate = "NULL";
                ceaseDate = Convert.ToDateTime(processParameters.Item("CeaseDate").Value);
                if (ceaseDate != new DateTime(1900, 1, 1))
                {
                    this.ceaseDate = "'" + ceaseDate.ToString("dd/MMM/yyyy") + "'";
                }

                dbparams = new IDbDataParameter[5];

                dvCustomer = (System.Data.DataView)processParameters.Item("TempCustomerTable").Value;
                dvFund = (System.Data.DataView)processParameters.Item("TempFundTable").Value;
                this.frequency = Convert.ToChar(processParameters.Item("Frequency").Value);
                this.callByMail = Convert.ToInt16(processParameters.Item("CallByMail").Value);
                this.SIPType = Convert.ToString(processParameters.Item("SIPType").Value);

                if (dvCustomer != null && dvCustomer.Count != 0)
                    tempCustomerTable = commonLibSQLDAL.CreateTempTable(conn, "TempCustomerTable", dvCustomer, "LookUpID");
                else
                    commonLibSQLDAL.DropTempTable(conn, "TempCustomerTable");

                if (dvFund != null && dvFund.Count != 0)
                    tempFundTable = commonLibSQLDAL.CreateTempTable(conn, "TempFundTable", dvFund, "LookUpID");
                else
                    commonLibSQLDAL.DropTempTable(conn, "TempFundTable");

                // Paging
                if (processParameters.Item("CurrentPage") != null)
                    currentPage =  Convert.ToInt16(processParameters.Item("CurrentPage").Value);

                // A missing paging key leaves its value at 0; values outside the Int16 range throw
                // OverflowException.
                if (processParameters.Item("PageSize") != null)
                    pageSize =  Convert.ToInt16(processParameters.Item("PageSize").Value);

                if (processParameters.Item("ISPaging") != null)
                    sISIPaging =  Convert.ToInt16(processParameters.Item("ISPaging").Value);

                // SIPType is kept as a string but the parameter is typed Int, so the value must be
                // numeric text for the command to run.
                dbparams[0] = new System.Data.SqlClient.SqlParameter("@SIPType", SqlDbType.Int);
                dbparams[0].Value = this.SIPType;

                dbparams[1] = new System.Data.SqlClient.SqlParameter("@CeaseDate", SqlDbType.DateTime);
                // Formatting and then reparsing drops any time of day, so the procedure receives
                // midnight of the cease date. The year-1900 sentinel is sent as that date, not as
                // NULL.
                dbparams[1].Value = Convert.ToDateTime(ceaseDate.ToString("dd/MMM/yyyy"));
                
                dbparams[2] = new System.Data.SqlClient.SqlParameter("@currentPage", SqlDbType.Int);
                dbparams[2].Value = currentPage;

                dbparams[3] = new System.Data.SqlClient.SqlParameter("@pageSize", SqlDbType.Int);
                dbparams[3].Value = pageSize;

                dbparams[4] = new System.Data.SqlClient.SqlParameter("@usePaging", SqlDbType.Int);
                dbparams[4].Value = sISIPaging;

                // End of Paging Code

                spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spREGetSIPCeasedOutstandingData ";

                dsReport = dataLibrary.ExecuteDataset(conn, System.Data.CommandType.StoredProcedure, spName, dbparams);
                
				// Renaming gives the report a fixed table name; Tables[0] throws if no result set
				// comes back.
				dsReport.Tables[0].TableName = "RESIPOutstandingTable";
            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibSQLDAL = null;
                spName = null;
            }
            return dsReport;
        }
	}

}
