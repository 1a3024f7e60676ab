using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	#region TransHistory Data Class
	/// <summary>
	/// This is a data class, which communictes with the 'Data Layer' of the application. This class is not meant to be called by the client code directly but should be called within this namespace only..
	/// </summary>

	internal class TransHistory
	{
		//Library to access data layer of the application
		private DataLib dataLibrary = null;

		/// <summary>
		/// This method will assign the datalibrary object to private object. This object is used to make calls to appropriate Stored Procedure.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">Datalibrary object to access data layer of the application.</param>
		internal TransHistory(DataLib dataLib)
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
			DataSet transHistoryDataSet = null;
			DataTable transHistoryTable=null; 
			DataView tempBranchTable; 
			DataView tempSalesChannelTable; 
			DataView tempCustomerTable; 
			DataView tempAgencyTable; 
			DataView tempFundTable; 
			DataView tempTransactionTable; 
			string strStartDate=null; 
			string strEndDate=null; 
			string strOrderBy=null; 
			string sqlString=null; 
			string tempTransactionTableName = "";
			string tempBranchTableName = "";
			string tempSalesChannelTableName = "";
			string tempCustomerTableName = "";
			string tempAgencyTableName = "";
			string tempSchemeTableName = "";
			IDbConnection dbConnection =null;
			CommonLib commonLib =null;
				
			try
			{
				// Every temp table call and GetDataTable use this one connection, so the procedure
				// runs in the session that holds the filter tables.
				dbConnection = dataLibrary.GetConnection();
				commonLib=new CommonLib(dataLibrary);
				

				// None of these keys is checked for null. All six views and the StartDate, EndDate
				// and OrderBy values must be present.
				tempBranchTable = (DataView)processParameters.Item("TempBranchTable").Value;
				tempSalesChannelTable = (DataView)processParameters.Item("TempSalesChannelTable").Value;
				tempCustomerTable = (DataView)processParameters.Item("TempCustomerTable").Value;
				tempAgencyTable = (DataView)processParameters.Item("TempAgencyTable").Value;
				tempFundTable = (DataView)processParameters.Item("TempFundTable").Value;
				tempTransactionTable = (DataView)processParameters.Item("TempTransactionTable").Value;
				strStartDate = processParameters.Item("StartDate").Value.ToString(); 
				strEndDate = processParameters.Item("EndDate").Value.ToString(); 
				strOrderBy = processParameters.Item("OrderBy").Value.ToString(); 

				// A filter with rows becomes a temp table, and the name returned for it is passed
				// to the procedure. An absent or empty filter drops the table and leaves its name
				// as "", which is sent as ''.
				if(tempBranchTable!=null && tempBranchTable.Count!=0)
				{
					tempBranchTableName = commonLib.CreateTempTable(dbConnection,"TempBranchTable",tempBranchTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempBranchTable");
				}

				if(tempSalesChannelTable!=null && tempSalesChannelTable.Count!=0)
				{
					tempSalesChannelTableName = commonLib.CreateTempTable(dbConnection,"TempSalesChannelTable",tempSalesChannelTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempSalesChannelTable");
				}

				if(tempCustomerTable!=null && tempCustomerTable.Count!=0)
				{
					tempCustomerTableName = commonLib.CreateTempTable(dbConnection,"TempCustomerTable",tempCustomerTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempCustomerTable");
				}

				if(tempAgencyTable!=null && tempAgencyTable.Count!=0)
				{
					tempAgencyTableName = commonLib.CreateTempTable(dbConnection,"TempAgencyTable",tempAgencyTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempAgencyTable");
				}

				// The fund filter is staged under TempSchemeTable, and its name fills the scheme
				// position in the call below.
				if(tempFundTable!=null && tempFundTable.Count!=0)
				{
					tempSchemeTableName = commonLib.CreateTempTable(dbConnection,"TempSchemeTable",tempFundTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempSchemeTable");
				}

				if(tempTransactionTable!=null && tempTransactionTable.Count!=0)
				{
					tempTransactionTableName = commonLib.CreateTempTable(dbConnection,"TempTransactionTable",tempTransactionTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempTransactionTable");
				}

				// The arguments are positional: transaction, customer, agency, scheme and branch
				// table names, then start date, end date and order by. The last three double their
				// single quotes, so O'Brien is sent as 'O''Brien' inside the literal.
				sqlString = "EXECUTE " +  DBSettings.AppDBName(dataLibrary.DBInUse)+  "." + DBSettings.DBObjectOwner +".spRETransHistory " + "'" + tempTransactionTableName+  "'" + "," + "'" + tempCustomerTableName +  "'" +"," + "'" +  tempAgencyTableName+  "'" +"," + "'" + tempSchemeTableName +  "'" +"," + "'" +  tempBranchTableName+  "'" +"," + "'" + strStartDate.Replace("'","''") +  "'" +"," + "'" +  strEndDate.Replace("'","''")+  "'" + "," + "'" + strOrderBy.Replace("'","''") +  "'";

				// The result is the only table in a new DataSet named RETransHistoryDataset.
				transHistoryTable = dataLibrary.GetDataTable(dbConnection,sqlString,"RETransHistoryTable");
				transHistoryDataSet = new DataSet("RETransHistoryDataset");
				transHistoryDataSet.Tables.Add(transHistoryTable);
		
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
				sqlString = null;
			}
			return transHistoryDataSet;
		}
	}
	#endregion

	#region TransHistoryMaster class
	//This is the master class for the TransHistory. This is the class, which will talk to the caller.

	public class TransHistoryMaster : Bralerio.Shared.Report.IProcessReportData
	{
		//private data member to hold datalib object.
		private DataLib dataLibrary = null;
	
		/// <summary>
		/// This constructor will initialize the dataLibrary object appropriately.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">The instance of DataLib class, which will talk to DataLib class.</param>
		public TransHistoryMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}
		/// <summary>
		/// This method is a public method, which do the required processing to the data layer and returns the result. This method created an instance of TransHistory class, which does the actual processing and returns the result. If any exception occurs, it will throw that exception back to the caller.
		/// </summary>
		/// <returns>Returns the DataSet containing the transaction history records as the requested output.</returns>
		/// <param name="processParameters">ProcessParameters containing parameters needed to peform the data layer operations.</param>

		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			TransHistory transHistory=null;
			try
			{
				//Create the Object for TransHistory
				transHistory = new TransHistory(dataLibrary);
				//Call the ProcessData to do the required processing
				return transHistory.ProcessReportData(processParameters);
			}
			catch
			{
				//If any exception, throw it to the  caller
				throw;
			}
			finally
			{
				transHistory = null;

			}
		}


	}
	#endregion
}
