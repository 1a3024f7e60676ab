/*
 * Builds one page of the premium deposit register. It loads up to seven filter views from the
 * process parameters into temp tables on a single connection. It then passes the returned ID
 * strings, the dates, policy numbers, the paging values, an order-by clause and an optional extra
 * where clause to spREPremiumDepositRegister. The data set and its first two tables are renamed on
 * return. SQL and system errors are wrapped in the application Exception type, with the method's
 * name in the message.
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
	public class PremiumDepositRegisterMI : IProcessReportData
	{
		private CommonLib commonLibSQLDAL;
		Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

		/// <summary>
		/// The parameterless constructor leaves dataLibrary null, so ProcessReportData needs an
		/// instance built with a DataLib.
		/// </summary>
		public PremiumDepositRegisterMI()
		{
		}

		public PremiumDepositRegisterMI(Bralerio.Shared.DataAccess.DataLib dataLib)
		{
			dataLibrary = dataLib;
		}

		///<Summary>
		/// ProcessReportData
		///</Summary>
		///<param name="processParameters"></param>
		///<returns>DataSet</returns>
		public  DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataSet;
			DataTable dtPremiumDepositRegister = null;
			DataView dvConGroups=null;
			DataView dvPolicyHolders=null;
			DataView dvInsurers=null;
			DataView dtPolicyNumber=null;
			DataView dtBranch=null;
			DataView dtSalesChannel=null;
			DataView dtAgency = null;
			
			string startDate="", endDate="", agencyIDs="", salesChannelBranchIDs="", salesChannelIDs="", grouIDs="", pholderIDs="", insurerIDs="";
			int pageNumber=0,pagesize=0;			
			
			string sqlText="";
			string polinumber = string.Empty;

			IDbConnection connPaymaster = null;

			string orderByClause=string.Empty;
			string whereClauseCF=string.Empty;
			try
			{

				commonLibSQLDAL = new CommonLib(dataLibrary);

				connPaymaster = dataLibrary.GetConnection();

				startDate=processParameters.Item("StartDate").Value.ToString();
				endDate=processParameters.Item("EndDate").Value.ToString();
				// OrderByClause is required and read with Value.ToString(). It reaches the
				// procedure as the bound @orderByClause parameter, not as command text.
				orderByClause=processParameters.Item("OrderByClause").Value.ToString();
				dvConGroups=(DataView)processParameters.Item("TempCustomerGroupTable").Value;
				dvPolicyHolders=(DataView)processParameters.Item("TempPolicyHolderTable").Value;
				dvInsurers=(DataView)processParameters.Item("TempInsurerTable").Value;
				dtBranch=(DataView)processParameters.Item("TempBranchTable").Value;
				dtSalesChannel=(DataView)processParameters.Item("TempSaleChnlTable").Value;
				dtAgency = (DataView)processParameters.Item("TempAgencyTable").Value;
				// Convert.ToInt16 gives 0 for a null value and throws OverflowException for page
				// values outside -32768 to 32767.
				pageNumber=Convert.ToInt16(processParameters.Item("PageNumber").Value);
				pagesize=Convert.ToInt16(processParameters.Item("PageSize").Value);
				// TempPolicyNumber and WhereClauseCF are optional; when absent, the view stays
				// null and the clause stays empty.
				if (processParameters.Item("TempPolicyNumber") != null)
				{
                    dtPolicyNumber = (DataView)processParameters.Item("TempPolicyNumber").Value;
				}
				if (processParameters.Item("WhereClauseCF") != null)
				{
                    whereClauseCF = Convert.ToString(processParameters.Item("WhereClauseCF").Value);
				}
				// Every filter follows the same rule. A view with rows becomes a temp table and
				// its returned ID string is kept, while a null or empty view drops that table and
				// leaves its ID string empty. Groups are keyed on GrouID, policy holders on
				// LookUpId and the rest on LookUpID.
				if(dtAgency != null && dtAgency.Count != 0)
				{
                    agencyIDs = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempAgencyTable", dtAgency, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempAgencyTable");
				}
				if(dtBranch != null && dtBranch.Count != 0)
				{
                    salesChannelBranchIDs = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempSaleChnlBranchTable", dtBranch, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempSaleChnlBranchTable");
				}
				if(dtSalesChannel != null && dtSalesChannel.Count != 0)
				{
                    salesChannelIDs = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempSalesChannelTable", dtSalesChannel, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempSalesChannelTable");
				}
				if(dvInsurers != null && dvInsurers.Count != 0)
				{
                    insurerIDs = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempInsurerTable", dvInsurers, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempInsurerTable");
				}
				if(dvConGroups != null && dvConGroups.Count != 0)
				{
                    grouIDs = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempGrouTable", dvConGroups, "GrouID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempGrouTable");
				}
				if(dtPolicyNumber != null && dtPolicyNumber.Count != 0)
				{
                    polinumber = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempPolicyNumber", dtPolicyNumber, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempPolicyNumber");
				}
				if(dvPolicyHolders != null && dvPolicyHolders.Count != 0)
				{
                    pholderIDs = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempCustomerTable", dvPolicyHolders, "LookUpId");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempCustomerTable");
				}
				
				if(startDate!="" && endDate!="")
				{
					// Dates are reformatted only when both are given, as dd/MMM/yyyy using the
					// current culture's abbreviated month name. If either is empty, both are
					// passed exactly as received.
					startDate=Convert.ToDateTime(startDate).ToString("dd/MMM/yyyy");
					endDate=Convert.ToDateTime(endDate).ToString("dd/MMM/yyyy");
				}
                
				// The argument order must match the procedure. It runs: agency, branch, sales
				// channel, group, policy holder and insurer IDs, @startDate, @endDate, policy
				// numbers, page number, page size, @orderByClause and @whereClauseCF. Unlike the
				// policy register call, policy numbers come before the paging values here.
				sqlText="EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREPremiumDepositRegister '" + agencyIDs + "','" + salesChannelBranchIDs + "','" + salesChannelIDs + "','" + grouIDs + "','" + pholderIDs + "','" + insurerIDs + "',@startDate,@endDate,'" + polinumber + "'," + pageNumber + "," + pagesize + ",@orderByClause,@whereClauseCF";
				IDbDataParameter[] sqlParam = new IDbDataParameter[4];
				sqlParam[0] = new SqlParameter("@startDate", SqlDbType.VarChar);
				sqlParam[0].Value = startDate;
				sqlParam[1] = new SqlParameter("@endDate", SqlDbType.VarChar);
				sqlParam[1].Value = endDate;
				sqlParam[2] = new SqlParameter("@orderByClause", SqlDbType.VarChar);
				sqlParam[2].Value = orderByClause;
				sqlParam[3] = new SqlParameter("@whereClauseCF", SqlDbType.VarChar);
				sqlParam[3].Value = whereClauseCF;
                // Runs on connPaymaster, the same connection the temp tables were set up on.
                dataSet = dataLibrary.ExecuteDataset(connPaymaster, CommandType.Text, sqlText, sqlParam);
				dataSet.DataSetName="REPremiumDepositRegisterDataSet";
				// The check only guards against zero tables; whenever any result comes back, the
				// procedure is relied on to also return a second result set for TotalRowCount.
				if(dataSet.Tables.Count>0)
				{
					dataSet.Tables[0].TableName="REPremiumDepositRegisterData";
					dataSet.Tables[1].TableName="TotalRowCount";
				}
            } 
			catch(SqlException sqlExp)
			{
				// SqlException is caught before SystemException, from which it derives, so SQL
				// errors get their own message prefix. Exceptions outside SystemException
				// propagate unwrapped, and the original exception is kept as the inner exception.
				throw new Bralerio.AppServices.Exception.Exception("SQL EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLDAL.VMGold.MI.PremiumDepositRegister.ProcessReportData() " + sqlExp.Message,sqlExp);
			} 
			catch(SystemException sysex)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLDAL.VMGold.MI.PremiumDepositRegister.ProcessReportData() " + sysex.Message,sysex);
			}
			finally
			{
				commonLibSQLDAL=null;
				dvConGroups=null;
				dvPolicyHolders=null;
				dvInsurers=null;
				dtBranch=null;
				dtSalesChannel=null;
			}
			return dataSet;
		}
	}
}
