/*
 * Produces the purchase register from seven optional lookup filters plus start date, end date,
 * sort and AMC values. The scalar values are read first. Each filter view is then either written
 * into a temp table on one connection, with the returned string kept as a procedure argument, or
 * its temp table is dropped and '' is sent. spREPurchaseRegister receives twelve quoted positional
 * arguments, and its single result table is wrapped in REPurchaseDataset for PurchaseMaster.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for Purchase.
	/// </summary>
	internal class Purchase
	{
		/// <summary>
		/// Data access object passed in by PurchaseMaster; it supplies the connection, the database
		/// name used in the procedure path, and query execution.
		/// </summary>
		private DataLib dataLibrary	=	null;
		internal Purchase(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataset;
			DataTable dataTable	=	null;
			DataView dvTran,dvBranch,dvSalesChannel,dvPrincipalBroker,dvCust,dvAgency,dvScheme;
			string strTran="",strBranch="",strSalesChannel="",strPrincipalBroker="",strCust="",strAgency="",strScheme="";
			string strSql		=	null;
			string strStartDate,strEndDate,strOrderBy,strAMC;
			IDbConnection conObj	=	null;
			CommonLib commonLib	=	null;
			try
			{
				conObj		=	dataLibrary.GetConnection();
				commonLib	=	new CommonLib(dataLibrary);

				dvTran			=	(DataView)processParameters.Item("TempTransactionTable").Value;
				dvBranch		=	(DataView)processParameters.Item("TempBranchTable").Value;
				dvSalesChannel	=	(DataView)processParameters.Item("TempSalesChannelTable").Value;
				dvPrincipalBroker	=	(DataView)processParameters.Item("TempPrincipalBrokersTable").Value;
				dvCust			=	(DataView)processParameters.Item("TempCustomerTable").Value;
				dvAgency		=	(DataView)processParameters.Item("TempAgencyTable").Value;
				dvScheme		=	(DataView)processParameters.Item("TempSchemeTable").Value;
				// All four scalar parameters must have a non-null Value; ToString on a null Value
				// throws NullReferenceException before any temp table is created or dropped. A
				// boxed DateTime is formatted with the current culture.
				strStartDate	=	processParameters.Item("StartDate").Value.ToString();
				strEndDate		=	processParameters.Item("EndDate").Value.ToString();
				strOrderBy		=	processParameters.Item("OrderBy").Value.ToString();
				strAMC			=	processParameters.Item("AMC").Value.ToString();

                // The seven filter blocks share one pattern: a null view, or one with Count 0,
                // takes the drop branch, and its argument stays at the empty string it was
                // declared with.
                if (dvTran != null && dvTran.Count != 0)
                {
                    strTran = commonLib.CreateTempTable(conObj, "TempTransactionTable", dvTran, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conObj, "TempTransactionTable");
                }

                if (dvBranch != null && dvBranch.Count != 0)
                {
                    strBranch = commonLib.CreateTempTable(conObj, "TempBranchTable", dvBranch, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conObj, "TempBranchTable");
                }

                if (dvSalesChannel != null && dvSalesChannel.Count != 0)
                {
                    strSalesChannel = commonLib.CreateTempTable(conObj, "TempSalesChannelTable", dvSalesChannel, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conObj, "TempSalesChannelTable");
                }

                if (dvPrincipalBroker != null && dvPrincipalBroker.Count != 0)
                {
                    strPrincipalBroker = commonLib.CreateTempTable(conObj, "TempPrincipalBrokersTable", dvPrincipalBroker, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conObj, "TempPrincipalBrokersTable");
                }

                if (dvCust != null && dvCust.Count != 0)
                {
                    strCust = commonLib.CreateTempTable(conObj, "TempCustomerTable", dvCust, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conObj, "TempCustomerTable");
                }

                if (dvAgency != null && dvAgency.Count != 0)
                {
                    strAgency = commonLib.CreateTempTable(conObj, "TempAgencyTable", dvAgency, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conObj, "TempAgencyTable");
                }

                if (dvScheme != null && dvScheme.Count != 0)
                {
                    strScheme = commonLib.CreateTempTable(conObj, "TempSchemeTable", dvScheme, "LookUpID");
                }
                else
                {
                    commonLib.DropTempTable(conObj, "TempSchemeTable");
                }

                // The argument order is fixed by the procedure: transaction, branch, sales
                // channel, principal broker, customer, agency, scheme, start, end, order, an
                // always-empty eleventh value, then AMC. The four scalar values have single quotes
                // doubled, so an AMC of A'B is sent as 'A''B'.
                strSql = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREPurchaseRegister" + " "
                    + "'" + strTran + "'" + ","
                    + "'" + strBranch + "'" + ","
                    + "'" + strSalesChannel + "'" + ","
                    + "'" + strPrincipalBroker + "'" + ","
                    + "'" + strCust + "'" + ","
                    + "'" + strAgency + "'" + ","
                    + "'" + strScheme + "'" + ","
                    + "'" + strStartDate.Replace("'", "''") + "'" + ","
                    + "'" + strEndDate.Replace("'", "''") + "'" + ","
                    + "'" + strOrderBy.Replace("'", "''") + "'" + ","
                    + "'" + "" + "'" + ","
                    + "'" + strAMC.Replace("'", "''") + "'";
                // Executed on conObj, the connection on which the temp tables were created or
                // dropped; GetDataTable names the result REPurchaseTable.
                dataTable = dataLibrary.GetDataTable(conObj, strSql, "REPurchaseTable");

                dataset = new DataSet("REPurchaseDataset");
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
