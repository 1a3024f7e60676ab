/*
 * Runs the RD installment-due report by calling spRDInstallmentDue_New with a page number, page
 * size and maturity date range. RDInstallmentDueMaster is the public IProcessReportData entry
 * point; it makes a new RDInstallmentDue for each call and passes the parameters straight through.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using System.Data.SqlClient;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	internal class RDInstallmentDue
	{
		private DataLib dataLibrary = null;

		internal RDInstallmentDue(DataLib DataLib)
		{
			this.dataLibrary = DataLib; 
		}

		/// <summary>
		/// Parameters are read before the try block, so a missing or non-numeric currentPage or
		/// pageSize fails before any connection is requested.
		/// </summary>
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet ds = null;
			CommonLib commonLibSQLDAL = null;
			IDbConnection connection = null;

			int pageSize,pageNumber;
			
			string FromDate=string.Empty;
			string ToDate=string.Empty;
			string strQry = null;
			
			//Retrieve the report parameters
			pageNumber=Convert.ToInt32(processParameters.Item("currentPage").Value.ToString());
			pageSize=Convert.ToInt32(processParameters.Item("pageSize").Value.ToString());
			// The dates are passed on as the caller's text, not reformatted; only single quotes
			// are doubled before they go into the quoted literals.
			FromDate=processParameters.Item("StartMatuDate").Value.ToString();
			ToDate=processParameters.Item("EndMatuDate").Value.ToString();		
            

			try
			{
				commonLibSQLDAL = new CommonLib(this.dataLibrary);
				connection = this.dataLibrary.GetConnection();
                strQry = "Exec " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRDInstallmentDue_New "+pageNumber+","+pageSize+",'"+FromDate.Replace("'", "''")+"','"+ToDate.Replace("'", "''")+"'";          
				ds = this.dataLibrary.ExecuteDataset(connection, CommandType.Text, strQry);
				// Only the first result set is given a name.
				ds.Tables[0].TableName = "spRDInstallmentDue";
			}
			catch(System.Exception)
			{
				throw;
			}
			finally
			{
			}
			return ds;
		}
	}

	public class RDInstallmentDueMaster:IProcessReportData
	{
		private DataLib dataLibrary = null;
		
		public RDInstallmentDueMaster(DataLib dataLib)
		{
			this.dataLibrary = dataLib;

		}



		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			RDInstallmentDue rdInstallmentDue = null;

			try
			{
				rdInstallmentDue = new RDInstallmentDue(this.dataLibrary);
				return rdInstallmentDue.ProcessReportData(processParameters);	
			}
			catch
			{
				throw;
			}
			finally
			{
				rdInstallmentDue = null;
			}
		}
	}
}
