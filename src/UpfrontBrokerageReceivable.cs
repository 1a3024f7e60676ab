using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	#region  Upfront Brokerage Receivable Data Class
	/// <summary>
	/// Builds an EXECUTE statement as text from the branch, agency and scheme temp-table names and
	/// the two dates.
	/// </summary>
	internal class UpfrontBrokerageReceivable
	{
		//private data member to hold the data library object
		private DataLib dataLibrary = null;
		
		/// <summary>
		/// This method will assign the datalibrary object to private object. This object is used to make calls to appropriate Stored Procedure.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">Datalibrary object to access data layer of the application.</param>

		internal UpfrontBrokerageReceivable(DataLib dataLib)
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
			DataSet upfrontBrokerageReceivableDataSet;

			DataTable upfrontBrokerageReceivableTable=null; 
			DataView tempBranchTable; 
			DataView tempAgencyTable; 
			DataView tempSchemeTable; 
			string sqlString=""; 
			string startDate=""; 
			string endDate=""; 
			string tempBranchTableName = "";
			string tempAgencyTableName = "";
			string tempSchemeTableName = "";
			IDbConnection dbConnection = null;
			CommonLib commonLib = null;
				
			try
			{
				commonLib=new CommonLib(dataLibrary);
				dbConnection = dataLibrary.GetConnection();
				startDate = processParameters.Item("StartDate").Value.ToString(); 
				endDate = processParameters.Item("EndDate").Value.ToString(); 
				tempBranchTable = (DataView)processParameters.Item("TempBranchTable").Value;
				tempAgencyTable = (DataView)processParameters.Item("TempAgencyTable").Value;
				tempSchemeTable = (DataView)processParameters.Item("TempSchemeTable").Value;

				// Only null is checked, so an empty view still gets a table. A null view keeps its
				// name empty, and the procedure receives '' for it.
				if(tempBranchTable!=null) 
				{
					tempBranchTableName = commonLib.CreateTempTable(dbConnection,"TempBranchTable",tempBranchTable,"LookUpID");
				}

				
				if(tempAgencyTable!=null) 
				{
					tempAgencyTableName = commonLib.CreateTempTable(dbConnection,"TempAgencyTable",tempAgencyTable,"LookUpID");
				}

				
				if(tempSchemeTable!=null)
				{
					tempSchemeTableName = commonLib.CreateTempTable(dbConnection,"TempSchemeTable",tempSchemeTable,"LookUpID");
				}

				// There are five positional arguments: branch, agency, scheme, start, end. Quotes
				// in the dates are doubled so each stays one literal; for example, a'b becomes
				// 'a''b'.
				sqlString = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) +  "." + DBSettings.DBObjectOwner +".spREUpfrontBrokerageReceivable " +" '" + tempBranchTableName+  "'" + ",'" + tempAgencyTableName +  "'" + ",'" + tempSchemeTableName +  "'" +"," + "'" +  startDate.Replace("'","''")+  "'" +"," + "'" +  endDate.Replace("'","''")+  "'";

				// This uses the same connection the temp tables were created on.
				upfrontBrokerageReceivableTable=dataLibrary.GetDataTable(dbConnection,sqlString,"REUpfrontBrokerageReceivableTable");
				upfrontBrokerageReceivableDataSet = new DataSet("REUpfrontBrokerageReceivableDataset");
				// A DataTable can belong to only one DataSet, so Add throws if this table already
				// does.
				upfrontBrokerageReceivableDataSet.Tables.Add(upfrontBrokerageReceivableTable);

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
			// This is reached only when the try block completes, since every catch rethrows.
			return upfrontBrokerageReceivableDataSet;
		}
	}
	#endregion

	#region UpfrontBrokerageReceivableMaster class
	//This is the master class for the UpfrontBrokerageReceivable. This is the class, which will talk to the caller.

	public class UpfrontBrokerageReceivableMaster : Bralerio.Shared.Report.IProcessReportData
	{
		//private data member to hold datalib object.
		private DataLib dataLibrary = null;
	
		/// <summary>
		/// This constructor will initialize the dataLibrary object appropriately.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">The instance of DataLib class, which will talk to DataLib class.</param>
		public UpfrontBrokerageReceivableMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}
		/// <summary>
		/// This method is a public method, which do the required processing to the data layer and returns the result. This method created an instance of UpfrontBrokerageReceivable class, which does the actual processing and returns the result. If any exception occurs, it will throw that exception back to the caller.
		/// </summary>
		/// <returns>Returns the DataSet containing the upfront brokerage receivable records as the requested output.</returns>
		/// <param name="processParameters">ProcessParameters containing parameters needed to peform the data layer operations.</param>

		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			// One worker is created per call, and an exception reaches the caller unchanged.
			UpfrontBrokerageReceivable upfrontBrokerageReceivable=null;
			try
			{
				//Create the Object for UpfrontBrokerageReceivable
				upfrontBrokerageReceivable = new UpfrontBrokerageReceivable(dataLibrary);
				//Call the ProcessData to do the required processing
				return upfrontBrokerageReceivable.ProcessReportData(processParameters);
			}
			catch
			{
				//If any exception, throw it to the  caller
				throw;
			}
			finally
			{
				upfrontBrokerageReceivable = null;

			}
		}
	}
	#endregion

}
