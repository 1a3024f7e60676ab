/*
 * Produces the profit and loss report from five optional lookup filters and a sort setting. Each
 * non-empty filter view is written into a temp table on a single connection, and the string
 * CreateTempTable returns becomes one positional argument of spREProfitLoss. Empty filters drop
 * their table and send '' instead. The single returned table is wrapped in REProfitLossDataset for
 * ProfitLossMaster.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for ProfitLoss.
	/// </summary>
	internal class ProfitLoss	
	{
		private DataLib dataLibrary	=	null;
		internal ProfitLoss(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataset;
			DataTable dataTable	=	null;
			DataView dvBranch,dvSalesChannel,dvCust,dvAgency,dvScheme;
			string strBranch="",strSalesChannel="",strCust="",strAgency="",strScheme="";
			string strSql		=	null;
			string strOrderBy	=	"";
			IDbConnection conObj	=	null;
			CommonLib commonLib	=	null;
			try
			{
				commonLib	=	new CommonLib(dataLibrary);
				conObj		=	dataLibrary.GetConnection();

				dvBranch		=	(DataView)processParameters.Item("TempBranchTable").Value;
				dvSalesChannel	=	(DataView)processParameters.Item("TempSalesChannelTable").Value;
				dvCust			=	(DataView)processParameters.Item("TempCustomerTable").Value;
				dvAgency		=	(DataView)processParameters.Item("TempAgencyTable").Value;
				// The scheme filter arrives under the key TempFundTable but is loaded into the
				// temp table named TempSchemeTable below.
				dvScheme		=	(DataView)processParameters.Item("TempFundTable").Value;
				// OrderBy is read before any temp table is created or dropped, so a null value
				// throws NullReferenceException first.
				strOrderBy		=	processParameters.Item("OrderBy").Value.ToString();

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

				if(dvCust != null && dvCust.Count != 0)
				{
					strCust = commonLib.CreateTempTable(conObj,"TempCustomerTable",dvCust,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempCustomerTable");
				}

				if(dvAgency != null && dvAgency.Count != 0)
				{
					strAgency = commonLib.CreateTempTable(conObj,"TempAgencyTable",dvAgency,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempAgencyTable");
				}

				if(dvScheme != null && dvScheme.Count != 0)
				{
					strScheme = commonLib.CreateTempTable(conObj,"TempSchemeTable",dvScheme,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempSchemeTable");
				}
	
				// Arguments are positional: branch, sales channel, customer, agency, scheme,
				// order. OrderBy has its single quotes doubled, so a value such as Name's is sent
				// as 'Name''s' and stays one literal.
				strSql		=	"EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) +"." + DBSettings.DBObjectOwner +  ".spREProfitLoss" + " "
					+ "'" + strBranch + "'" + ","
					+ "'" + strSalesChannel + "'" + ","
					+ "'" + strCust + "'" + ","
					+ "'" + strAgency + "'" + ","
					+ "'" + strScheme + "'" + ","
					+ "'" + strOrderBy.Replace("'", "''") + "'";
				// Uses conObj, the connection the temp tables were created or dropped on.
				dataTable	=	dataLibrary.GetDataTable(conObj,strSql,"REProfitLossTable");

				dataset		=	new DataSet("REProfitLossDataset");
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
				commonLib	=	null;
				strSql		=	null;
			}
			return dataset;
		}
	}
}
