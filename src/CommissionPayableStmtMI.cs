/*
 * Builds the commission payable statement data set. It first turns the sales channel, insurer and
 * product filter views from the process parameters into temp tables on one connection. It then
 * runs spRECommissionPayableStatement with the from and to dates on that same connection. When the
 * statement has rows, it adds a second table of direct commission rates covering the span of
 * commission dates found. The temp table step has to come before the procedure call, because both
 * use connPaymaster. Callers get one table when the statement is empty and two otherwise.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region CommissionPayableStmt class starts

    /// <summary>
    /// Holds the DataLib given at construction; each ProcessReportData call builds its own
    /// CommonLib and connection from it.
    /// </summary>
    internal class CommissionPayableStmtMI
	{
        private CommonLib commonLibSQLDAL;

        Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal CommissionPayableStmtMI(Bralerio.Shared.DataAccess.DataLib dataLib)
		{
            dataLibrary = dataLib;
        }

		/// <summary>
		/// ProcessReportData
		/// </summary>
		/// <param name="processParameters"></param>
		/// <returns>DataSet</returns>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
            DataSet dataSet;
			DataTable dataTable = null;
			DataTable dataTable1 = null;
			DataView dtSalesChannel = null;
			DataView dtInsurer = null;
			DataView dtProduct = null;
			IDbDataParameter[] sqlParam = null;
			IDbConnection connPaymaster = null;
			string selectStrCommand = "";
			string fromDate;
			string toDate;
			string salesChannelIds = "";
			string insurerIds = "";
			string minCommDate = "";
			string maxCommDate = "";
			CommonLib commonLibSQLDAL = null;

            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);

                connPaymaster = dataLibrary.GetConnection();

                // FromDate and ToDate are passed on as text exactly as received, with no date
                // parsing here, so their format must be one the procedure accepts.
                fromDate = processParameters.Item("FromDate").Value.ToString();
                toDate = processParameters.Item("ToDate").Value.ToString();
                dtSalesChannel = (DataView)processParameters.Item("TempSalesChannel").Value;
                dtInsurer = (DataView)processParameters.Item("TempInsurer").Value;
                dtProduct = (DataView)processParameters.Item("TempProduct").Value;

				///TEMPERORY TABLE CREATION
				if(dtSalesChannel != null && dtSalesChannel.Count != 0)
				{
                    // A filter view with at least one row becomes a temp table keyed on LookUpID,
                    // and the returned string is kept. A null or empty view calls DropTempTable
                    // for that table name instead.
                    salesChannelIds = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempSalesChannel", dtSalesChannel, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempSalesChannel");
				}
				if(dtInsurer != null && dtInsurer.Count != 0)
				{
                    insurerIds = commonLibSQLDAL.CreateTempTable(connPaymaster, "TempInsurer", dtInsurer, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempInsurer");
				}
				if(dtProduct != null && dtProduct.Count != 0)
				{
                    commonLibSQLDAL.CreateTempTable(connPaymaster, "TempProduct", dtProduct, "LookUpID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connPaymaster, "TempProduct");
				}
				///END TEMPERORY TABLE CREATION

                sqlParam = new IDbDataParameter[2];

				sqlParam[0] = new SqlParameter("@fromDate", SqlDbType.VarChar);
				sqlParam[1] = new SqlParameter("@toDate", SqlDbType.VarChar);
				sqlParam[0].Value = fromDate;
				sqlParam[1].Value = toDate;
			
                selectStrCommand = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRECommissionPayableStatement";

				dataSet = new DataSet("CommPayaStmtSet");

                // Runs on the same connection the temp tables were set up on; the only parameters
                // bound are the two dates.
                dataSet = dataLibrary.ExecuteDataset(connPaymaster, CommandType.StoredProcedure, selectStrCommand, sqlParam);
				dataTable = dataSet.Tables[0];
				// Renaming table 0 gives callers a fixed name for the statement rows.
				dataTable.TableName = "CommPayaStmt";


				// The rate lookup runs only when the statement has rows, since MIN and MAX over
				// CommDate need at least one row to produce a date.
				if(dataTable != null && dataTable.Rows.Count > 0)
				{
					// get min commdate
					minCommDate = (Convert.ToDateTime(dataTable.Compute("MIN(CommDate)",""))).ToString("dd/MM/yyyy");
					// get max commdate
					maxCommDate = (Convert.ToDateTime(dataTable.Compute("MAX(CommDate)",""))).ToString("dd/MM/yyyy");

                    // The earliest and latest CommDate are formatted as dd/MM/yyyy (two-digit day,
                    // two-digit month, four-digit year) and quoted into the command text. This
                    // hands the rate procedure the same span of dates the statement covers.
                    selectStrCommand = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetCommissionDirectRates '" + minCommDate + "','" + maxCommDate + "'";
                    dataTable1 = dataLibrary.GetDataTable(selectStrCommand);
					// The rate table becomes the second table after CommPayaStmt and keeps
					// whatever name GetDataTable gives it.
					dataSet.Tables.Add(dataTable1);
				}
            }
            catch (SqlException sqlExp)
			{
                // Both handlers rethrow with a bare throw, which keeps the original stack trace;
                // the finally block only clears the local CommonLib reference.
                throw;
            }
            catch
			{
                throw;
            }
            finally
			{
                commonLibSQLDAL = null;
			}
            return dataSet;
        }
    }
    #endregion //CommissionPayableStmt class ends
}
