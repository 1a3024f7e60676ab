/*
 * Runs one of five SEBI compliance and exit-load queries, chosen by which keys are present in
 * processParameters, and returns the result with its first table named AUMTable. Each query is a
 * stored procedure called with typed SqlParameters. When ChkTranLoad is 1, a second procedure adds
 * a TurnOverRatio table, but only if it returns rows. SEBIComplianceMaster is the public entry
 * point; it creates a new SEBICompliance for each call.
 */
using System;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using System.Data.SqlClient;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	internal class SEBICompliance
	{
		private DataLib dataLibrary = null;

		internal SEBICompliance(DataLib dataLib)
		{
			this.dataLibrary = dataLib; 
		}

		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet ds = null;
			DataSet dsTurnOver = null;
			DataTable dt = null;
			IDbConnection  connection = null;
			CommonLib commonLibSQLDAL = null;
			string strQry = null;
			IDbDataParameter[] sqlParameters = null;

			try
			{
				commonLibSQLDAL = new CommonLib(this.dataLibrary);
				connection = this.dataLibrary.GetConnection();
				
				// ChkTranLoad drives the choice. When it is absent, the compliance report runs.
				// When it is 1, the gains report runs. For any other value, FolioID is checked
				// first, then DayDiff, and the transaction-with-exit-load query is the last
				// fallback. FolioID and DayDiff are therefore only looked at when ChkTranLoad is
				// present and not 1.
				if (processParameters.Item("ChkTranLoad") == null)// Explore button in criteria
				{
					sqlParameters = new IDbDataParameter [2] ;
					sqlParameters[0] = new SqlParameter("@DistID", SqlDbType.Int);
					sqlParameters[0].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("DistID").Value, typeof(Int32), 0));
					sqlParameters[1] = new SqlParameter("@ConsiderUpto", SqlDbType.VarChar);
					sqlParameters[1].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("ConsiderUpto").Value, typeof(String)));
					strQry = DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".sp_GetSEBIComplianceReport";
				}
				else if (Convert.ToInt32(processParameters.Item("ChkTranLoad").Value) == 1 )//ShrotLongTermCGT in AUM Report
				{
					sqlParameters = new IDbDataParameter [3] ;
					sqlParameters[0] = new SqlParameter("@DistID", SqlDbType.Int);
					sqlParameters[0].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("DistID").Value, typeof(Int32), 0));
					sqlParameters[1] = new SqlParameter("@financialStartDate", SqlDbType.VarChar);
					sqlParameters[1].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("StartDate").Value, typeof(String)));
					sqlParameters[2] = new SqlParameter("@financialEndDate", SqlDbType.VarChar);
					sqlParameters[2].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("EndDate").Value, typeof(String)));
					strQry = DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".spRESEBIShortLongTermGains";
				}
				else if (processParameters.Item("FolioID") != null)
				{
					sqlParameters = new IDbDataParameter [1] ;
					sqlParameters[0] = new SqlParameter("@foliID", SqlDbType.Int);
					sqlParameters[0].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("FolioID").Value, typeof(Int32), 0));
					strQry = DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".spREShortLongTermInwards";
				}
				else if (processParameters.Item("DayDiff") != null)// For Exit load (Out Wards Report)
				{
					// Exit-load branch: six parameters. DayDiff and both old-fund IDs are sent as
					// VarChar text, and the two dates are converted to strings before being
					// assigned to DateTime parameters.
					sqlParameters = new IDbDataParameter [6] ;
					sqlParameters[0] = new SqlParameter("@fundID", SqlDbType.Int);
					sqlParameters[0].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("FundID").Value, typeof(Int32), 0));
					sqlParameters[1] = new SqlParameter("@dayDiff", SqlDbType.VarChar);
					sqlParameters[1].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("DayDiff").Value, typeof(Int32), 0));
					sqlParameters[2] = new SqlParameter("@redeemDate", SqlDbType.DateTime);
					sqlParameters[2].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("RedeemDate").Value, typeof(DateTime)));
					sqlParameters[3] = new SqlParameter("@purcDate", SqlDbType.DateTime);
					sqlParameters[3].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("PurcDate").Value, typeof(DateTime)));
					sqlParameters[4] = new SqlParameter("@oldFundID", SqlDbType.VarChar);
					sqlParameters[4].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("OldFundID").Value, typeof(Int32), 0));
					sqlParameters[5] = new SqlParameter("@purcOldFundID", SqlDbType.VarChar);
					sqlParameters[5].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("PurcOldFundID").Value, typeof(Int32), 0));
					strQry = DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".spGetExitLoadPerc";
				}
				else
				{
					sqlParameters = new IDbDataParameter [3] ;
					sqlParameters[0] = new SqlParameter("@DistID", SqlDbType.Int);
					sqlParameters[0].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("DistID").Value, typeof(Int32), 0));
					sqlParameters[1] = new SqlParameter("@StartDate", SqlDbType.VarChar);
					sqlParameters[1].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("StartDate").Value, typeof(String)));
					sqlParameters[2] = new SqlParameter("@EndDate", SqlDbType.VarChar);
					sqlParameters[2].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("EndDate").Value, typeof(String)));
					strQry = DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".sp_GetTransactionwithExitLoad";
				}
				// Unlike the other reports, this call passes no connection, and whichever
				// procedure ran, its first table is named AUMTable.
				ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strQry ,sqlParameters);
				ds.Tables[0].TableName = "AUMTable";
				
				// The same condition as the gains branch, so the turnover ratio is fetched only
				// after spRESEBIShortLongTermGains and uses the same dates and DistID.
				if ((processParameters.Item("ChkTranLoad") != null) && (Convert.ToInt32(processParameters.Item("ChkTranLoad").Value) == 1 ))
				{
					sqlParameters = new IDbDataParameter [3] ;
					sqlParameters[0] = new SqlParameter("@FromDate", SqlDbType.VarChar);
					sqlParameters[0].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("StartDate").Value, typeof(String)));
					sqlParameters[1] = new SqlParameter("@ToDate", SqlDbType.VarChar);
					sqlParameters[1].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("EndDate").Value, typeof(String)));
					sqlParameters[2] = new SqlParameter("@distID", SqlDbType.Int);
					sqlParameters[2].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("DistID").Value, typeof(Int32), 0));
					strQry = DBSettings.AppDBName(dataLibrary.DBInUse)+"."+DBSettings.DBObjectOwner+".spSEBITurnOverRatio";
					dsTurnOver = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strQry ,sqlParameters);
					if(dsTurnOver.Tables[0].Rows.Count > 0)
					{
						// The table is copied because a DataTable that still belongs to dsTurnOver
						// cannot be added to ds; the copy then sits at index 1 and is named
						// TurnOverRatio.
						dt=dsTurnOver.Tables[0].Copy();
						ds.Tables.Add(dt);
						ds.Tables[1].TableName = "TurnOverRatio";
					}
				}
				
			}
			catch
			{
				throw;
			}
			finally
			{
				commonLibSQLDAL = null;
				strQry = null;
			}
			return ds;
		}
	}
	public class SEBIComplianceMaster:IProcessReportData
	{
		private DataLib dataLibrary = null;
		
		public SEBIComplianceMaster(DataLib dataLib)
		{
			this.dataLibrary = dataLib;

		}



		/// <summary>
		/// A new SEBICompliance is built on every call, so no state is kept between report
		/// requests.
		/// </summary>
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			SEBICompliance SEBICompliance = null;

			try
			{
				SEBICompliance = new SEBICompliance(this.dataLibrary);
				return SEBICompliance.ProcessReportData(processParameters);	
			}
			catch
			{
				throw;
			}
			finally
			{
				SEBICompliance = null;
			}
		}
	}
}
