/*
 * Produces the portfolio register. Optional customer and sub-broker filters are loaded into temp
 * tables on one connection, and the strings returned become the two quoted arguments of a stored
 * procedure. Its single result table is wrapped in a DataSet named REPortfolioDataset.
 * PortfolioMaster is the public caller and creates a new instance for each request.
 */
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
	/// Summary description for Portfolio.
	/// </summary>
	internal class Portfolio
	{
		private DataLib dataLibrary	=	null;
		internal Portfolio(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataset;
			DataTable dataTable	=	null;
			DataView dvCust, dvSBroker;
			string strCust, strSBroker;
			string strSql	=	null;
			IDbConnection conObj	=	null;
			CommonLib commonLib	=	null;
			try
			{
				commonLib	=	new CommonLib(dataLibrary);
				conObj		=	dataLibrary.GetConnection();

				dvCust		=	(DataView)processParameters.Item("TempCustomerTable").Value;
				dvSBroker	=	(DataView)processParameters.Item("TempSubBrokerTable").Value;

				// An absent or empty filter drops its temp table and sends '' for that argument.
				// For example, a sub-broker filter alone gives EXECUTE
				// db.owner.spREPortfolioRegister '','<sub-broker string>'.
				if(dvCust != null && dvCust.Count != 0)
				{
					strCust = commonLib.CreateTempTable(conObj,"TempCustomerTable",dvCust,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempCustomerTable");
					strCust	=	"";
				}

				if(dvSBroker != null && dvSBroker.Count != 0)
				{
					strSBroker=commonLib.CreateTempTable(conObj,"TempSubBrokerTable",dvSBroker,"LookUpID");
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempSubBrokerTable");
					strSBroker	=	"";

				}

				strSql		=	"EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +  ".spREPortfolioRegister " 
					+ "'" + strCust + "'" + ","
					+ "'" + strSBroker + "'";
				// The query runs on conObj, the same connection the temp tables were created or
				// dropped on.
				dataTable	=	dataLibrary.GetDataTable(conObj,strSql,"REPortfolioTable");

				dataset		=	new DataSet("REPortfolioDataset");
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
