/*
 * Runs the premium-outstanding report in two queries that share one connection and one set of
 * filter temp tables. It reads the selection criteria, insurer ID and type from processParameters,
 * builds a temp table for each non-empty lookup list, and builds a status-ID list. It then runs
 * spREPremiumOutstanding with paging. Next it runs spREPremiumOutstandingPremSche with the same
 * filters and dates, but without policy numbers or statuses, and appends that result as a
 * PremiumSchedule table. When the Intimation flag is set, intimation paragraphs are also copied
 * back into processParameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.Exception;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	public class PremiumOutstandingMI:IProcessReportData
	{
		/// <summary>
		/// Set at the start of each call and cleared in finally, so it holds a value only while
		/// ProcessReportData is running.
		/// </summary>
		private CommonLib commonLibSQLDAL ;
		private DataLib dataLibrary = null;
		/// <summary>
		/// With this constructor dataLibrary stays null, and ProcessReportData has no library to
		/// get a connection from.
		/// </summary>
		public PremiumOutstandingMI()
		{
		}
		#region Constructor
		//Use this constructor when you want to execute the procedure within a transaction.
		public PremiumOutstandingMI(DataLib dataLib)
		{
			this.dataLibrary = dataLib;
		}
        
		#endregion
		//ProcessReportData is the method called across tier passing report selection criteria
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet ds;
			DataTable dt = null;
			DataView tempGrouTable = null;
			DataView tempBranchTable = null;
			DataView tempSaleChnlTable = null;
			DataView tempAgencyTable = null;
			DataView tempInsurerTable = null;
			DataView tempPolicyStatus = null;
			DataView tempPolicyHolder = null;
			DataView tempPolicyNo = null;
			string strSql = "";
			string strPolStatusId = "";
			string  tempAgency = "";
			string tempGroupOrCustomer = "";
			string tempSaleChnlBranch = "";
			string tempInsurer = "";
			string tempSaleChnl = "";
			string tempPolicyHolderSpName="";
			string strFromDate = ""; 
			string strToDate = ""; 
			string strParagraphBefore = ""; 
			string strParagraphAfter = ""; 
			string strPolicyNo = string.Empty;
			int intInsureId=0;
			int intType=0;
			bool blnPolStatus = false;
			bool blnIncludeRecord = false;
			bool blnIncludeLapsed=false;
			IDbConnection connection = null;
			int intPageSize = 0;
			int intPageNumber = 0;
			string strWhereClauseCF = string.Empty;
			try
			{
				// The same connection object is passed to every temp-table call and to both report
				// queries, so the second query sees the same temp-table names as the first.
				commonLibSQLDAL = new CommonLib(this.dataLibrary);
				connection = dataLibrary.GetConnection();
				
				
				// InsureID, Type and the page values go through Convert.ToInt16, so anything above
				// 32767 throws OverflowException, which is then wrapped as a system exception.
				intPageNumber = Convert.ToInt16(processParameters.Item("PageNumber").Value);
				intPageSize = Convert.ToInt16(processParameters.Item("PageSize").Value);
				strFromDate = Convert.ToDateTime(processParameters.Item("StartDate").Value).ToString("dd/MMM/yyyy");
				strToDate = Convert.ToDateTime(processParameters.Item("EndDate").Value).ToString("dd/MMM/yyyy");
				intInsureId=Convert.ToInt16(processParameters.Item("InsureID").Value);
				intType=Convert.ToInt16(processParameters.Item("Type").Value);
				// This report reads RecordOnlyPolicy and LapsedPolicy as its include flags and has
				// no monthly-mode parameter.
				blnIncludeRecord=Convert.ToBoolean(processParameters.Item("RecordOnlyPolicy").Value);
				blnIncludeLapsed=Convert.ToBoolean(processParameters.Item("LapsedPolicy").Value);
				
				tempAgencyTable = ((DataView)processParameters.Item("TempAgencyTable").Value);
				tempGrouTable = ((DataView)processParameters.Item("TempCustomerGroupTable").Value);
				tempPolicyHolder=((DataView)processParameters.Item("TempPolicyHolderTable").Value);
				tempInsurerTable = ((DataView)processParameters.Item("TempInsurerTable").Value);
				tempBranchTable = ((DataView)processParameters.Item("TempBranchTable").Value);
				tempSaleChnlTable = ((DataView)processParameters.Item("TempSaleChnlTable").Value);
				tempPolicyNo=((DataView)processParameters.Item("TempPolicyNumber").Value);
                // Only TempPolicyStatus and WhereClauseCF are checked for absence; the other Item
                // lookups are used directly.
                if (processParameters.Item("TempPolicyStatus") != null)
                {
                    tempPolicyStatus = ((DataView)processParameters.Item("TempPolicyStatus").Value);
                }
                if (processParameters.Item("WhereClauseCF") != null)
                    strWhereClauseCF = Convert.ToString(processParameters.Item("WhereClauseCF").Value);		
			
				//Get Display Selection Criteria From  Sys Tables
                if (Convert.ToBoolean(processParameters.Item("Intimation").Value.ToString()) == true)
                {
                    DataTable dt_Intimation = new DataTable();
                    // Only the first returned row supplies the paragraphs; with no rows, the
                    // ParagraphBefore and ParagraphAfter values are left as they were.
                    dt_Intimation = dataLibrary.GetDataTable("Select Introduction,Conclusion From " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXIntiMast Where Type = 'F' and IntiID = 2", CommandType.Text);

                    if (dt_Intimation.Rows.Count > 0)
                    {
                        strParagraphBefore = Convert.ToString(dt_Intimation.Rows[0]["Introduction"]);
                        strParagraphAfter = Convert.ToString(dt_Intimation.Rows[0]["Conclusion"]);

                        processParameters.Item("ParagraphBefore").Value = strParagraphBefore;
                        processParameters.Item("ParagraphAfter").Value = strParagraphAfter;
                    }
                }
				//Get Data From Database
				
				//Agency
				if(tempAgencyTable!=null && tempAgencyTable.Count > 0)
				{
					// A view with rows produces a returned name string for the procedure; a
					// missing or empty view drops the table and leaves the string empty, so the
					// procedure receives ''.
					tempAgency = commonLibSQLDAL.CreateTempTable(connection,"TempAgencyTable",tempAgencyTable , "LookUpID");
				}
				else 
					commonLibSQLDAL.DropTempTable(connection,"TempAgencyTable");
				
				//Sales Channel Branch
				if(tempBranchTable!=null && tempBranchTable.Count > 0)
				{
					tempSaleChnlBranch = commonLibSQLDAL.CreateTempTable(connection,"TempSaleChnlBranchTable",tempBranchTable , "LookUpID");
				}
				else 
					commonLibSQLDAL.DropTempTable(connection,"TempSaleChnlBranchTable");

				//Sales Channel
				if(tempSaleChnlTable!=null && tempSaleChnlTable.Count > 0)
				{
					tempSaleChnl = commonLibSQLDAL.CreateTempTable(connection,"TempSalesChannelTable",tempSaleChnlTable , "LookUpID");
				}
				else 
					commonLibSQLDAL.DropTempTable(connection,"TempSalesChannelTable");

				//Insurer
				if (tempInsurerTable != null && tempInsurerTable.Count > 0)
				{
					tempInsurer = commonLibSQLDAL.CreateTempTable(connection, "TempInsurerTable", tempInsurerTable, "LookUpID");
				}
				else
					commonLibSQLDAL.DropTempTable(connection,"TempInsurerTable");
				
				//Customer Group
				if(tempGrouTable!=null && tempGrouTable.Count > 0)
				{
					// This view is keyed on GrouID rather than LookUpID.
					tempGroupOrCustomer = commonLibSQLDAL.CreateTempTable(connection, "TempGrouTable", tempGrouTable, "GrouID");
				}
				else 
					commonLibSQLDAL.DropTempTable(connection,"TempGrouTable");

				//Customer
				if(tempPolicyHolder!=null && tempPolicyHolder.Count>0)
				{
					tempPolicyHolderSpName=commonLibSQLDAL.CreateTempTable(connection,"TempCustomerTable",tempPolicyHolder,"LookUpId");
				}
				else
					commonLibSQLDAL.DropTempTable(connection,"TempCustomerTable");

				//Policy No
				if(tempPolicyNo!=null && tempPolicyNo.Count > 0)
				{
					strPolicyNo = commonLibSQLDAL.CreateTempTable(connection,"TempPolicyNumber",tempPolicyNo, "LookUpID");
				}
				else 
					commonLibSQLDAL.DropTempTable(connection,"TempPolicyNumber");

				//Policy Status
				if(tempPolicyStatus!=null)
				{
					// Every selected ID is followed by a comma, and the last comma is then
					// removed: IDs 3 and 9 give "3,9," and then "3,9", with blnPolStatus true.
					for(int i=0;i<tempPolicyStatus.Count;i++)
					{
						strPolStatusId=strPolStatusId+tempPolicyStatus[i]["LookUpID"].ToString()+",";
					}
					if(strPolStatusId.Length>0)
					{
						strPolStatusId=strPolStatusId.Trim().Substring(0,strPolStatusId.Length-1);
						blnPolStatus=true;
					}
					else
					{
						// An empty status view is treated like an absent one and falls back to the
						// default list.
						blnPolStatus=false;
						//Trail,deffered,AP,Lap
						strPolStatusId="9,7,6,5,3";
					}
				}
				else
				{
					blnPolStatus=false;
					//Trail,deffered,AP,Lap
					strPolStatusId="9,7,6,5,3";
				}
				
				// The extra IDs are appended in this order to whichever list was built, so the
				// default list with both flags set ends in ",8,4".
				if(blnIncludeRecord)
				{
					//For Record
					strPolStatusId+=",8";
				}

				if(blnIncludeLapsed)
				{
					//For Lapsed
					strPolStatusId+=",4";
				}
				
				// Arguments are positional: seven filter strings, the date range, the status list,
				// the flag, page number and size, insurer ID, type, and the where clause with
				// single quotes doubled, so that "a'b" becomes "a''b".
				strSql = "EXECUTE "+DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".spREPremiumOutstanding '" 	
					+tempAgency +"','"		
					+tempSaleChnlBranch +"','"  
					+tempSaleChnl +"','"  
					+tempGroupOrCustomer +"','" 
					+tempPolicyHolderSpName +"','" 
					+tempInsurer +"','"
					+strPolicyNo +"','"		
					+strFromDate +"','"	
					+strToDate +"','" 
					+strPolStatusId +"'," 
					+blnPolStatus.ToString()
					+"," + intPageNumber +","+intPageSize+","+ intInsureId +"," + intType+",'"+strWhereClauseCF.Replace("'", "''")+"'";
					
				ds = new DataSet("REPremOutstandingDataSet");
				// The result of ExecuteDataset replaces the DataSet created on the previous line.
				ds = dataLibrary.ExecuteDataset(connection, CommandType.Text, strSql);
				
				//PremiumSchedule
				strSql="EXECUTE "+DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".spREPremiumOutstandingPremSche '" 	
					+tempAgency +"','"		
					+tempSaleChnlBranch +"','"  
					+tempSaleChnl +"','"  
					+tempGroupOrCustomer +"','" 
					+tempPolicyHolderSpName +"','" 
					+tempInsurer +"','"
					+strFromDate +"','"	
					+strToDate +"'";
				
				// The schedule query gets only the six lookup strings and the dates, so policy
				// number, status and paging do not affect it.
				dt = dataLibrary.GetDataTable(connection,strSql, "PremiumSchedule");
				
				// PremiumSchedule is added after the main procedure's result sets, and the first
				// two of those are then renamed to the data rows and the total row count.
				ds.Tables.Add(dt);
				if (ds.Tables.Count>0)
				{
					ds.Tables[0].TableName = "REPremOutstandingData";
					ds.Tables[1].TableName = "TotalRowCount";
				}
				
			}
			catch(SqlException Ex)
			{
				// The SqlException handler has to come before the SystemException handler, because
				// SqlException is itself a SystemException.
				throw new Exception.Exception("SQL EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLDAL.VMGold.MI.PremiumOutstanding.ProcessReportData() " + Ex.Message, Ex);
			}
			catch(SystemException Ex)
			{
				throw new Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLDAL.VMGold.MI.PremiumOutstanding.ProcessReportData() " + Ex.Message, Ex);
			}
			finally
			{
				// Only references are cleared here; the connection and the temp tables are left as
				// they are.
				commonLibSQLDAL = null;
				tempAgencyTable = null;
				tempBranchTable = null;
				tempSaleChnlTable = null;
				tempGrouTable = null;
				tempPolicyHolder = null;
				tempInsurerTable = null;
				strSql = null;
			}
			return ds;
		}



	}
}
