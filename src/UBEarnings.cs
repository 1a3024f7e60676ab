using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	#region  UBEarnings Data Class
	/// <summary>
	/// Internal worker for the UB earnings report, reached through UBEarningsMaster.
	/// </summary>
	internal class UBEarnings
	{
		//Library to access data layer of the application
		private DataLib dataLibrary = null;

		/// <summary>
		/// This method will assign the datalibrary object to private object. This object is used to make calls to appropriate Stored Procedure.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">Datalibrary object to access data layer of the application.</param>
		internal UBEarnings(DataLib dataLib)
		{
			dataLibrary = dataLib;	
		}

		/// <summary>
		/// This method will do the required processing to the data layer. And returns a custom defined data structure object.
		/// </summary>
		/// <returns>A DataSet containing the report data.</returns>
		/// <param name="processParameters">ProcessParameters containing all the parameters required to execute the data layer operations.</param>
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet rEEarningsDataSet=null;
			DataView tempSchemeTable=null; 
			DataView tempDistTable=null; 
			DataView tempBranchTable=null; 
			DataView tableSalesChannel=null; 
			DataView tableBroker=null; 
			DataView tempFundClassTable=null; 
			DataView tempCustomerTable=null; 
			string sqlString=""; 
			string startDate=""; 
			string endDate=""; 
			string orderBy=""; 
			string schemeTableName=""; 
			string distTableName="";
			string branchTableName="";
			string salesChannelTableName="";
			string brokerTableName="";
			string fundClassTableName="";
			string customerTableName="";
			IDbConnection dbConnection=null;
			CommonLib commonLib=null;
			string arnNumber=string.Empty;
			int blnOnBasis=0;
			int getSummary=0;
			string filtCondition="";
			// These defaults apply when the caller omits the paging keys: page 1 with 19 rows.
			int currentPage=1;
			int pageSize=19;
			try
			{
				commonLib=new CommonLib(dataLibrary);
				dbConnection = dataLibrary.GetConnection();
				IDbDataParameter [] spParam=new IDbDataParameter[9];
				

				// These keys are read without a null check and must all be present, including
				// ARNNumb, OnBasis, getSummary and filtCondition.
				startDate = processParameters.Item("startDate").Value.ToString(); 
				endDate = processParameters.Item("endDate").Value.ToString(); 
				orderBy = processParameters.Item("orderBy").Value.ToString(); 
				tempDistTable = (DataView)processParameters.Item("TempDistributor").Value;
				tempBranchTable = (DataView)processParameters.Item("TempBranches").Value;
				tableSalesChannel = (DataView)processParameters.Item("TempSalesChannel").Value;
				tableBroker = (DataView)processParameters.Item("TempPrincipalBroker").Value;
				tempFundClassTable = (DataView)processParameters.Item("TempFundClass").Value;
				tempSchemeTable = (DataView)processParameters.Item("TempScheme").Value;
				tempCustomerTable = (DataView)processParameters.Item("TempCustomer").Value;
				// getSummary and OnBasis arrive as integers and are sent as bits below. 0 sends
				// false and any other value sends true.
				getSummary=Convert.ToInt32(processParameters.Item("getSummary").Value);
				arnNumber=processParameters.Item("ARNNumb").Value.ToString();
				blnOnBasis=Convert.ToInt32(processParameters.Item("OnBasis").Value);
				if(processParameters.Item("currentPage")!=null)
				{
					// Convert.ToInt16 limits currentPage and pageSize to 32767; larger values
					// throw OverflowException, although both are sent as Int.
					currentPage= Convert.ToInt16(processParameters.Item("currentPage").Value);
				}
				if(processParameters.Item("pageSize")!=null)
				{
					pageSize= Convert.ToInt16(processParameters.Item("pageSize").Value);
				}
				filtCondition=processParameters.Item("filtCondition").Value.ToString();
					
				#region Creating Temp Tables if any filter values selected
					
				// A filter with rows is staged as a temp table on dbConnection. An absent or empty
				// filter drops the table of that name instead.
				if(tempDistTable!=null && tempDistTable.Count!=0)
				{
					distTableName = commonLib.CreateTempTable(dbConnection,"TempDistributor",tempDistTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempDistributor");
				}

				if(tempBranchTable!=null && tempBranchTable.Count!=0)
				{
					branchTableName = commonLib.CreateTempTable(dbConnection,"TempBranches",tempBranchTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempBranches");
				}

				if(tableSalesChannel!=null && tableSalesChannel.Count!=0)
				{
					salesChannelTableName = commonLib.CreateTempTable(dbConnection,"TempSalesChannel",tableSalesChannel,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempSalesChannel");
				}

				if(tableBroker!=null && tableBroker.Count!=0)
				{
					brokerTableName = commonLib.CreateTempTable(dbConnection,"TempPrincipalBroker",tableBroker,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempPrincipalBroker");
				}

				if(tempFundClassTable!=null && tempFundClassTable.Count!=0)
				{
					fundClassTableName = commonLib.CreateTempTable(dbConnection,"TempFundClass",tempFundClassTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempFundClass");
				}

				if(tempSchemeTable!=null && tempSchemeTable.Count!=0)
				{
					schemeTableName = commonLib.CreateTempTable(dbConnection,"TempScheme",tempSchemeTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempScheme");
				}

				if(tempCustomerTable!=null && tempCustomerTable.Count!=0)
				{
					customerTableName = commonLib.CreateTempTable(dbConnection,"TempCustomer",tempCustomerTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempCustomer");
				}
				#endregion
				// Nine parameters in all, and both procedures below receive the same set.
				spParam[0]=new SqlParameter("@getSummaryAlso",SqlDbType.Bit);
				spParam[1]=new SqlParameter("@startDate",SqlDbType.VarChar);
				spParam[2]=new SqlParameter("@endDate",SqlDbType.VarChar);
				spParam[3]=new SqlParameter("@orderBy",SqlDbType.Char);
				spParam[4]=new SqlParameter("@ARN",SqlDbType.VarChar);
				spParam[5]=new SqlParameter("@filtCondition",SqlDbType.VarChar);
				spParam[6]=new SqlParameter("@currentPage",SqlDbType.Int);
				spParam[7]=new SqlParameter("@pageSize",SqlDbType.Int);
				spParam[8]=new SqlParameter("@OnBasis",SqlDbType.Bit);

			
				// For example, getSummary 2 sends true and OnBasis 0 sends false.
				spParam[0].Value=Convert.ToBoolean(getSummary);
				spParam[1].Value=startDate;
				spParam[2].Value=endDate;
				spParam[3].Value=orderBy;
				spParam[4].Value=arnNumber;
				spParam[5].Value=filtCondition;
				spParam[6].Value=currentPage;
				spParam[7].Value=pageSize;
				spParam[8].Value=Convert.ToBoolean(blnOnBasis);
                // ReportType is optional. Only the exact text "Excel" selects spREUBEarningsExcel;
                // any other value, or no key at all, uses spREUBEarnings.
                if (processParameters.Item("ReportType") != null && Convert.ToString(processParameters.Item("ReportType").Value) == "Excel")
                {
                    sqlString = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREUBEarningsExcel";
                    rEEarningsDataSet = new DataSet("REEarningsDataSet");
                    rEEarningsDataSet = dataLibrary.ExecuteDataset(dbConnection, CommandType.StoredProcedure, sqlString, spParam);
                }
                else
                {
                    sqlString = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREUBEarnings";
                    rEEarningsDataSet = new DataSet("REEarningsDataSet");
                    rEEarningsDataSet = dataLibrary.ExecuteDataset(dbConnection, CommandType.StoredProcedure, sqlString, spParam);
                }

                // The summary table is named only when the procedure returns a second result set.
                // With no result set at all, Tables[0] throws.
                if (rEEarningsDataSet.Tables.Count > 1)
                {
                    rEEarningsDataSet.Tables[0].TableName = "REUBEarningsTable";
                    rEEarningsDataSet.Tables[1].TableName = "REUBEarningsSummaryTable";
                }
                else
                {
                    rEEarningsDataSet.Tables[0].TableName = "REUBEarningsTable";
                }
			}

			catch(SqlException)
			{
				//Throw the error to the caller
				throw;

			}
			catch(OleDbException)
			{
				//Throw the error to the caller
				throw;

			}
			catch(System.Exception)
			{
				//Throw the error to the caller
				throw;

			}
			finally
			{
				commonLib=null;
			}
			return rEEarningsDataSet;
		}
	}
	#endregion
	#region UBEarningsMaster class
	//This is the master class for the UBEarnings. This is the class, which will talk to the caller.

	public  class UBEarningsMaster: Bralerio.Shared.Report.IProcessReportData
	{
		//private data member to hold datalib object.
		private DataLib dataLibrary = null;
	
		/// <summary>
		/// This constructor will initialize the dataLibrary object appropriately.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">The instance of DataLib class, which will talk to DataLib class.</param>
		public UBEarningsMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}
		/// <summary>
		/// This method is a public method, which do the required processing to the data layer and returns the result. This method created an instance of UBEarnings class, which does the actual processing and returns the result. If any exception occurs, it will throw that exception back to the caller.
		/// </summary>
		/// <returns>Returns the DataSet containing the earnings records as the requested output.</returns>
		/// <param name="processParameters">ProcessParameters containing parameters needed to peform the data layer operations.</param>

		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			UBEarnings rEEarnings=null;
			try
			{
				//Create the Object for UBEarnings
				rEEarnings = new UBEarnings(dataLibrary);
				//Call the ProcessData to do the required processing
				return rEEarnings.ProcessReportData(processParameters);
			}
			catch
			{
				//If any exception, throw it to the  caller
				throw;
			}
			finally
			{
				rEEarnings = null;

			}
		}
	}
	#endregion
}
