using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	#region  UBOutstanding Data Class
	/// <summary>
	/// Runs the paged outstanding procedure after staging the AMC and principal broker lookups as
	/// temp tables on one connection.
	/// </summary>
	internal class UBOutstanding
	{
		//Library to access data layer of the application
		private DataLib dataLibrary = null;
		/// <summary>
		/// This method will assign the datalibrary object to private object. This object is used to make calls to appropriate Stored Procedure.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">Datalibrary object to access data layer of the application.</param>
		internal UBOutstanding(DataLib dataLib)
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
			DataSet UBOutstandingDataset=null;

			DataView tempAmcTable=null; 
			DataView tempPrincipal; 
			
			int offerer;
				
			string startDate=""; 
			string endDate=""; 
				
				int pagenumber=0;
				
				int pagesize=0;
				int isTotalRecord=0;
				int isPaging=0;
			string amcTableName="";
			string pricipalTableName="";	
			
			IDbConnection dbConnection=null;
			string spName="";
			CommonLib commonLib=null;
			string strOutsource="";
			int distid;
				
			try
			{
				commonLib=new CommonLib(dataLibrary);
				// This one connection goes to both temp-table calls and to the procedure, so keep
				// them all on it.
				dbConnection = dataLibrary.GetConnection();
				
				// There are nine slots, one per SqlParameter below. Adding a parameter means
				// resizing this array and filling the new index.
				IDbDataParameter [] spParam=new IDbDataParameter[9];
					
				// A null value throws here because ToString is called on it. The dates go to the
				// procedure as text and are not parsed.
				startDate = processParameters.Item("StartDate").Value.ToString(); 
				endDate = processParameters.Item("EndDate").Value.ToString(); 
				strOutsource=processParameters.Item("outSourcingType").Value.ToString(); 
				// Convert.ToInt32 turns a null value into 0, so a missing offerer, distributor or
				// paging value is sent as 0 and does not fail.
				offerer=Convert.ToInt32(processParameters.Item("offerer").Value); 
				distid = Convert.ToInt32(processParameters.Item("distID").Value);

				pagenumber= Convert.ToInt32(processParameters.Item("PageNumber").Value);
				pagesize= Convert.ToInt32(processParameters.Item("PageSize").Value);
				isTotalRecord = Convert.ToInt32(processParameters.Item("IsTotalRecord").Value);
				isPaging = Convert.ToInt32(processParameters.Item("ISPaging").Value);
				
				
				// The cast throws if the value is not a DataView. A null value passes through and
				// is handled below.
				tempAmcTable = (DataView)processParameters.Item("TempAMCTable").Value;
				tempPrincipal = (DataView)processParameters.Item("TempPrincipalBrokerTable").Value;

				// With no AMC rows, any TempAMC on the connection is dropped instead of created,
				// so none from an earlier request remains.
				if(tempAmcTable!=null && tempAmcTable.Count!=0)
				{
					amcTableName = commonLib.CreateTempTable(dbConnection,"TempAMC",tempAmcTable,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempAMC");
				}

				
				// The same rule applies as for TempAMC: an empty or null view drops
				// TempPrincipalBroker.
				if(tempPrincipal!=null && tempPrincipal.Count!=0)
				{
					pricipalTableName = commonLib.CreateTempTable(dbConnection,"TempPrincipalBroker",tempPrincipal,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(dbConnection,"TempPrincipalBroker");
				}

				spParam[0]=new SqlParameter("@startDate",SqlDbType.VarChar);
				spParam[1]=new SqlParameter("@endDate",SqlDbType.VarChar);
				spParam[2]=new SqlParameter("@outSourceType",SqlDbType.Char);
				spParam[3]=new SqlParameter("@distID",SqlDbType.Int);
				spParam[4]=new SqlParameter("@offerer",SqlDbType.Int);
					
				spParam[5]=new SqlParameter("@PageNumber",SqlDbType.Int);
				spParam[6]=new SqlParameter("@PageSize",SqlDbType.Int);
				spParam[7]=new SqlParameter("@IsTotalRecord",SqlDbType.Int);
				spParam[8]=new SqlParameter("@ISPaging",SqlDbType.Int);
				
				spParam[0].Value=startDate;
				spParam[1].Value=endDate;
				spParam[2].Value=strOutsource;
				spParam[3].Value=distid;
				spParam[4].Value=offerer;
				
				spParam[5].Value=pagenumber;
				spParam[6].Value=pagesize;
				spParam[7].Value=isTotalRecord;
				spParam[8].Value=isPaging;
                
                
                // With database "App" and owner "dbo", this gives
                // "App.dbo.spREUBOutstandingpaging".
                spName=DBSettings.AppDBName(dataLibrary.DBInUse)+  "." + DBSettings.DBObjectOwner +".spREUBOutstandingpaging"; 
				//Calling the stored procedure
				UBOutstandingDataset=new System.Data.DataSet("UBOutstandingDataSet");
				UBOutstandingDataset=dataLibrary.ExecuteDataset(dbConnection,CommandType.StoredProcedure,spName,spParam);

                // With two or more tables, the first is named as the count and the second as the
                // rows. With one table, only the count is named. No table at all makes Tables[0]
                // throw.
                if (UBOutstandingDataset.Tables.Count > 1)
                {
                    UBOutstandingDataset.Tables[0].TableName = "REOutstandingTableCount";
                    UBOutstandingDataset.Tables[1].TableName = "UBOutstandingDataSet";
                }
                else
                {
                    UBOutstandingDataset.Tables[0].TableName = "REOutstandingTableCount";
              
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
				spName=null;
			}
			// This is reached only when the try block completes, since every catch rethrows.
			return UBOutstandingDataset;

		}


	}
	#endregion

	#region UBOutstandingMaster class
	//This is the master class for the UBOutstanding. This is the class, which will talk to the caller.

	public class UBOutstandingMaster : Bralerio.Shared.Report.IProcessReportData
	{
		//private data member to hold datalib object.
		private DataLib dataLibrary;
	
		/// <summary>
		/// This constructor will initialize the dataLibrary object appropriately.
		/// </summary>
		/// <returns>Void.</returns>
		/// <param name="dataLib">The instance of DataLib class, which will talk to DataLib class.</param>
		public UBOutstandingMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}
		/// <summary>
		/// This method is a public method, which do the required processing to the data layer and returns the result. This method created an instance of UBOutstanding class, which does the actual processing and returns the result. If any exception occurs, it will throw that exception back to the caller.
		/// </summary>
		/// <returns>Returns the DataSet containing the outstanding records as the requested output.</returns>
		/// <param name="processParameters">ProcessParameters containing parameters needed to peform the data layer operations.</param>
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			// A new worker is built for each call, so no state carries between requests.
			// Exceptions reach the caller unchanged, with their stack trace.
			UBOutstanding rEOutStanding=null;
			try
			{
				//Create the Object for UBOutstanding
				rEOutStanding = new UBOutstanding(dataLibrary);
				//Call the ProcessData to do the required processing
				return rEOutStanding.ProcessReportData(processParameters);
			}
			catch
			{
				//If any exception, throw it to the caller
				throw;
			}
			finally
			{
				rEOutStanding = null;

			}
		}


	}
	#endregion
}
