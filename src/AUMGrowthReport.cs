/*
 * Runs uspAUMGrowthReportData with a month, a year and a distributor ID from the request. It
 * returns the first result set as AUMGrowthReportTable in a data set named AUMGrowthReportData.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Worker that AUMGrowthReportMaster creates per request; its constructor is internal.
    /// </summary>
    public class AUMGrowthReport
    {
        private DataLib dataLibrary = null;

        internal AUMGrowthReport(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet result = null;

            IDbConnection connection = null;
            CommonLib commonLibSQLDAL = null;
            string sqlText = "";

            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);
                IDbDataParameter[] parameters = new IDbDataParameter[3];
                connection = dataLibrary.GetConnection();

                parameters[0] = new SqlParameter("@month", SqlDbType.Int);
                parameters[1] = new SqlParameter("@year", SqlDbType.Int);
                parameters[2] = new SqlParameter("@distID", SqlDbType.Int);
                // All three items are required. A missing item fails on .Value, and a non-numeric
                // value makes Convert.ToInt32 throw.
                parameters[0].Value = Convert.ToInt32(processParameters.Item("month").Value);
                parameters[1].Value = Convert.ToInt32(processParameters.Item("year").Value);
                parameters[2].Value = Convert.ToInt32(processParameters.Item("DistID").Value);

                sqlText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".uspAUMGrowthReportData";
                result = new DataSet("AUMGrowthReportData");
                // Replaces the DataSet created on the line above, which is why the name is set
                // again below.
                result = dataLibrary.ExecuteDataset(connection, CommandType.StoredProcedure, sqlText, parameters);
                // Assumes at least one result set.
                result.Tables[0].TableName = "AUMGrowthReportTable";
                result.DataSetName = "AUMGrowthReportData";
            }
            catch (System.Exception exception)
            {
                throw exception;
            }
            finally
            {
                commonLibSQLDAL = null;
            }

            return result;
        }
    }
}
