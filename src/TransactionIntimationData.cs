using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	#region  TransactionIntimation Data Class
	/// <summary>
	/// Internal worker for the transaction intimation report, reached through
	/// TransactionIntimationDataMaster.
	/// </summary>
	internal class TransactionIntimationData
	{
		//Library to access data layer of the application
		private DataLib dataLibrary = null;

		/// <summary>
		/// This method will assign the datalibrary object to private object. This object is used to make calls to appropriate Stored Procedure.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">Datalibrary object to access data layer of the application.</param>
		internal TransactionIntimationData(DataLib dataLib)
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
			Byte reportType=0;
			string periodFrom=""; 
			string periodTo=""; 
			DataView tempCustomerTable;
			IDbConnection dbConnection =null;
			IDbTransaction dbTransaction=null;
			string tempCustomerTableName=""; 
			string spName=""; 
			DataSet rETransactionIntimationDataSet =null;
			byte isInvestorWise=0;
			bool isGridData=false;
				

			try
			{
				rETransactionIntimationDataSet= new DataSet("RETransactionIntimationDataSet");
				CommonLib commonLib= new CommonLib(dataLibrary);
				IDbDataParameter [] spParam=null;
				dbConnection = dataLibrary.GetConnection();

				
				tempCustomerTable = (DataView)processParameters.Item("TempCustomerTable").Value;
				// ReportType goes through Convert.ToByte, so values outside 0 to 255 throw
				// OverflowException. isGridData and isInvestorWise are optional and default to
				// false and 0.
				reportType = Convert.ToByte(processParameters.Item("ReportType").Value);
				periodFrom = Convert.ToString(processParameters.Item("PeriodFrom").Value); 
				periodTo = Convert.ToString(processParameters.Item("PeriodTo").Value); 
				if(processParameters.Item("isGridData")!=null) 
					isGridData=Convert.ToBoolean(processParameters.Item("isGridData").Value);
				if(processParameters.Item("isInvestorWise")!=null) 
					isInvestorWise=Convert.ToByte(processParameters.Item("isInvestorWise").Value);
				
					
				// The customer filter is staged before BeginTransaction, so the staging lies
				// outside the transaction that is committed or rolled back below.
				if(tempCustomerTable!=null && tempCustomerTable.Count!=0)
				{
					tempCustomerTableName = commonLib.CreateTempTable(dbConnection,"TempCustomerTable",tempCustomerTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempCustomerTable");
				}
				// The transaction is committed only after the output values have been copied back
				// and the table has been renamed.
				dbTransaction= dbConnection.BeginTransaction();
				// Grid mode sends only the period and the investor flag to
				// spRETransactionIntimationGrid. Otherwise spRETransactionIntimation also receives
				// reportType and returns two paragraph texts.
				if(isGridData)
				{
					spParam = new IDbDataParameter[3];
					// The period strings are sent as VarChar(11), so SqlParameter cuts any longer
					// text to 11 characters.
					spParam[0]=new SqlParameter("@periodFrom",SqlDbType.VarChar, 11);
					spParam[0].Value = periodFrom;
					spParam[1]=new SqlParameter("@periodTo",SqlDbType.VarChar, 11);
					spParam[1].Value = periodTo;
					spParam[2]=new SqlParameter("@isInvestorWise",SqlDbType.SmallInt);
					spParam[2].Value = isInvestorWise;
					spName =DBSettings.AppDBName(dataLibrary.DBInUse)+  "." + DBSettings.DBObjectOwner +".spRETransactionIntimationGrid "; 

				}
				else
				{
					spParam = new IDbDataParameter[6];
					spParam[0]=new SqlParameter("@reportType",SqlDbType.TinyInt);
					spParam[0].Value = reportType;
					spParam[1]=new SqlParameter("@periodFrom",SqlDbType.VarChar, 11);
					spParam[1].Value = periodFrom;
					spParam[2]=new SqlParameter("@periodTo",SqlDbType.VarChar, 11);
					spParam[2].Value = periodTo;
					// Output texts may be up to 8000 characters. Their values can only be read
					// after the command has run.
					spParam[3]=new SqlParameter("@paraBefo", SqlDbType.VarChar,8000);
					spParam[3].Direction = ParameterDirection.Output;
					spParam[4]=new SqlParameter("@paraAfte", SqlDbType.VarChar,8000);	
					spParam[4].Direction = ParameterDirection.Output;
					spParam[5]=new SqlParameter("@isInvestorWise",SqlDbType.SmallInt);
					spParam[5].Value = isInvestorWise;
					spName =DBSettings.AppDBName(dataLibrary.DBInUse)+  "." + DBSettings.DBObjectOwner +".spRETransactionIntimation ";  
				}
				rETransactionIntimationDataSet=dataLibrary.ExecuteDataset(dbTransaction,CommandType.StoredProcedure,spName,spParam);
				if(!isGridData)
				{
					// Indexes 3 and 4 exist only in the non-grid layout. The texts are written
					// back into processParameters, so ParagraphBefore and ParagraphAfter must
					// already be present there.
					processParameters.Item("ParagraphBefore").Value = spParam[3].Value;					
					processParameters.Item("ParagraphAfter").Value = spParam[4].Value;

				}
				rETransactionIntimationDataSet.Tables[0].TableName = "RETransactionIntimationTable";
				spParam=null;
				dbTransaction.Commit();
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
				//Roll back and throw the error to the caller
				if(dbTransaction!=null)
					dbTransaction.Rollback();
				throw;

			}
			finally
			    {
				// Runs on every path, so the transaction is disposed after either a commit or a
				// rollback.
				if(dbTransaction!=null)
					dbTransaction.Dispose();
			    }
			return rETransactionIntimationDataSet;
		}
	}
	#endregion
	#region TransactionIntimationDataMaster class
	//This is the master class for the TransactionIntimationData. This is the class, which will talk to the caller.

	public class TransactionIntimationDataMaster : Bralerio.Shared.Report.IProcessReportData
	{
		//private data member to hold datalib object.
		private DataLib dataLibrary = null;
	
		/// <summary>
		/// This constructor will initialize the dataLibrary object appropriately.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">The instance of DataLib class, which will talk to DataLib class.</param>
		public TransactionIntimationDataMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}
		/// <summary>
		/// This method is a public method, which do the required processing to the data layer and returns the result. This method created an instance of TransactionIntimationData class, which does the actual processing and returns the result. If any exception occurs, it will throw that exception back to the caller.
		/// </summary>
		/// <returns>Returns the DataSet containing the transaction Intimation records as the requested output.</returns>
		/// <param name="processParameters">ProcessParameters containing parameters needed to peform the data layer operations.</param>

		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			TransactionIntimationData transactionIntimationData=null;
			try
			{
				//Create the Object for TransactionIntimationData
				transactionIntimationData = new TransactionIntimationData(dataLibrary);
				//Call the ProcessData to do the required processing
				return transactionIntimationData.ProcessReportData(processParameters);
			}
			catch
			{
				//If any exception, throw it to the  caller
				throw;
			}
			finally
			{
				transactionIntimationData = null;

			}
		}


	}
	#endregion
}
