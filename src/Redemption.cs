/*
 * Produces the redemption report. RedemptionMaster is the public entry point and creates a new
 * Redemption for each call. Redemption reads three scalar values and six optional filter views,
 * and writes each non-empty view into a temp table on one connection or drops that table. It then
 * passes the strings CreateTempTable returns, plus the escaped scalars, as nine positional
 * arguments to spRERedemption. The single result table is returned inside RERedemptionDataset.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{

	/// <summary>
	/// Summary description for RedemptionMaster.
	/// </summary>
	public class RedemptionMaster : IProcessReportData
	{
		private DataLib dataLibrary			=	null;
		public RedemptionMaster(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			// A new worker per call means no state carries between report requests apart from what
			// the DataLib holds.
			Redemption dalObject	=	null;
			try
			{
				dalObject			=	new Redemption(dataLibrary);

				return dalObject.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				dalObject	=	null;
			}
		}

	}

	internal class Redemption
	{
		private DataLib dataLibrary	=	null;
		internal Redemption(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataset;
			DataTable dataTable		=	null;
			DataView dvTran,dvBranch,dvSalesChannel,dvAgency,dvCust,dvScheme;
			string strTran="",strBranch="",strSalesChannel="",strAgency="",strCust="",strScheme="";
			string strSql		=	null;
			string strStartDate,strEndDate,strOrderBy;
			IDbConnection conObj	=	null;
			CommonLib commonLib		=	null;
			try
			{
				conObj		=	dataLibrary.GetConnection();
				commonLib	=	new CommonLib(dataLibrary);

				dvTran			=	(DataView)processParameters.Item("TempTransactionTable").Value;
				dvBranch		=	(DataView)processParameters.Item("TempBranchTable").Value;
				dvSalesChannel	=	(DataView)processParameters.Item("TempSalesChannelTable").Value;
				dvAgency		=	(DataView)processParameters.Item("TempAgencyTable").Value;
				dvCust			=	(DataView)processParameters.Item("TempCustomerTable").Value;
				// The scheme filter is read from the key TempFundTable but written to the temp
				// table TempSchemeTable.
				dvScheme		=	(DataView)processParameters.Item("TempFundTable").Value;
				strStartDate	=	processParameters.Item("StartDate").Value.ToString();
				strEndDate		=	processParameters.Item("EndDate").Value.ToString();
				// StartDate, EndDate and OrderBy must have non-null values; a null one throws
				// NullReferenceException before any temp table is created or dropped.
				strOrderBy		=	processParameters.Item("OrderBy").Value.ToString();

				// Null or empty views take the drop branch and leave their argument as ''.
				if(dvTran != null && dvTran.Count != 0)
				{
					strTran = commonLib.CreateTempTable(conObj,"TempTransactionTable",dvTran,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempTransactionTable");
				}

				if(dvBranch != null && dvBranch.Count != 0)
				{
					strBranch = commonLib.CreateTempTable(conObj,"TempBranchTable",dvBranch,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempBranchTable");
				}

				if(dvSalesChannel != null && dvSalesChannel.Count != 0)
				{
					strSalesChannel = commonLib.CreateTempTable(conObj,"TempSalesChannelTable",dvSalesChannel,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempSalesChannelTable");
				}

				if(dvAgency != null && dvAgency.Count != 0)
				{
					strAgency = commonLib.CreateTempTable(conObj,"TempAgencyTable",dvAgency,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempAgencyTable");
				}

				if(dvCust != null && dvCust.Count != 0)
				{
					strCust = commonLib.CreateTempTable(conObj,"TempCustomerTable",dvCust,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempCustomerTable");
				}

				if(dvScheme != null && dvScheme.Count != 0)
				{
					strScheme = commonLib.CreateTempTable(conObj,"TempSchemeTable",dvScheme,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempSchemeTable");
				}

				// The procedure receives customer before agency, the reverse of the order the temp
				// tables are built in. Position, not build order, decides which parameter each
				// string fills. Date and order values have single quotes doubled so each stays a
				// single literal.
				strSql		=	"EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) +"." + DBSettings.DBObjectOwner +  ".spRERedemption" + " "
					+ "'" + strTran + "'" + ","
					+ "'" + strBranch + "'" + ","
					+ "'" + strSalesChannel + "'" + ","
					+ "'" + strCust + "'" + ","
					+ "'" + strAgency + "'" + ","
					+ "'" + strScheme + "'" + ","
					+ "'" + strStartDate.Replace("'", "''") + "'" + ","
					+ "'" + strEndDate.Replace("'", "''") + "'" + ","
					+ "'" + strOrderBy.Replace("'", "''") + "'";;
				// Runs on conObj, the connection the temp tables were created or dropped on.
				dataTable	=	dataLibrary.GetDataTable(conObj,strSql,"RERedemptionTable");

				dataset		=	new DataSet("RERedemptionDataset");
				dataset.Tables.Add(dataTable);

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				if(conObj != null)
				{
					commonLib	=	null;
					strSql		=	null;
				}
			}
			return dataset;
		}

	}
}
