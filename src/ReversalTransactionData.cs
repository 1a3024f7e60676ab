/*
 * Returns one page of reversal transactions. Dates, paging values, a caller-supplied filter text
 * and sort settings are read from the parameters. An optional transaction-type filter is written
 * into a temp table on the same connection the query later uses. spREReversalTransaction is then
 * executed with seven quoted arguments, and the first result table is renamed
 * REReversalTransactionTable; ReversalTransactionDataMaster is the public caller.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	internal class ReversalTransactionData
	{
		private DataLib dataLibrary	=	null;		

		internal ReversalTransactionData(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			string	strStartDate 	=	"";
			string	strEndDate 		=	"";
			string 	strSql			=	"";
			string 	strTranType		=	"";
			IDbConnection conObj			=	null;
			DataView filterTranType	=	null;
			DataTable	dataTable	=	null;
			DataSet dataSet			=	new DataSet("REReversalTransactionDataSet");

			CommonLib commonLib		=	null;

			int intCurrentpage	=	0;
			int	intPageSize		=	0;
			string	strWhereClause		=	"";
			string	strSortColumn		=	"";
			string	strSortOrder		=	"";

			try
			{
				commonLib			=	new CommonLib(dataLibrary);
				conObj				=	dataLibrary.GetConnection();

				// Convert.ToString turns a null Value into an empty string, so a missing period
				// bound is sent as ''.
				strStartDate		=	Convert.ToString(processParameters.Item("PeriodFrom").Value);
				strEndDate			=	Convert.ToString(processParameters.Item("PeriodTo").Value);
				filterTranType		=	(DataView)processParameters.Item("TempTranTypeTable").Value;


				if(filterTranType != null && filterTranType.Count != 0)
				{
					strTranType		=	commonLib.CreateTempTable(conObj,"TempTranTypeTable",filterTranType,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempTranTypeTable");
				}

				// Convert.ToInt32 maps a null Value to 0 and throws FormatException on non-numeric
				// text. The numbers are still sent inside quotes, so page 2 of size 50 becomes
				// '2', '50'.
				intCurrentpage		=	Convert.ToInt32(processParameters.Item("CurrentPage").Value);
				intPageSize			=	Convert.ToInt32(processParameters.Item("PageSize").Value);
				strWhereClause		=	Convert.ToString(processParameters.Item("whereClause").Value);
				strSortColumn		=	Convert.ToString(processParameters.Item("sortColumn").Value);
				strSortOrder		=	Convert.ToString(processParameters.Item("sortOrder").Value);

				// Doubling quotes keeps filter text such as Status = 'R' inside one literal as
				// Status = ''R'', which the procedure receives as the original text.
				strWhereClause		=	strWhereClause.Replace("'", "''");

				strSql			=	"EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) +"." + DBSettings.DBObjectOwner +  ".spREReversalTransaction" + " '" + intCurrentpage + "', '" + intPageSize + "', '"
									 + strWhereClause + "', '" + strSortColumn.Replace("'", "''") + "', '" + strSortOrder.Trim().Replace("'", "''") + "', '" + strStartDate.Replace("'", "''") + "', '" + strEndDate.Replace("'", "''") + "'";

				dataSet				=	dataLibrary.ExecuteDataset(conObj, CommandType.Text, strSql);
				dataSet.Tables[0].TableName = "REReversalTransactionTable";

				return dataSet;
			}
			catch(System.Data.SqlClient.SqlException)
			{
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				commonLib				=	null;
				strSql					=	null;
			}
		}
	}
}
