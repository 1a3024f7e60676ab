/*
 * Loads customer details for the grow-your-business report by calling sp_GetGrowBusinCustDetails
 * as a stored procedure. It passes a type, a page number, a page size and an Excel flag, and
 * returns the data set as the procedure shapes it, with no tables renamed.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    class GrowYourBusiness
    {
        Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public GrowYourBusiness(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataSet = null;
			IDbConnection conn = null;
			CommonLib commonLibSQLDAL = null;
			string selectCommandText=null;
			IDbDataParameter[] sqlInParam = null;

			try
			{
				commonLibSQLDAL = new CommonLib(dataLibrary);

				conn = dataLibrary.GetConnection();

				//BAL Parameter list to DAL Parameter list
				sqlInParam = new IDbDataParameter[4];
                sqlInParam[0] = new SqlParameter("@Type", SqlDbType.Int);
                // Type, currentPage and pageSize go through Convert.ToInt32, so a null value
                // becomes 0 and a non-numeric string throws FormatException.
                sqlInParam[0].Value = Convert.ToInt32(processParameters.Item("Type").Value);
                sqlInParam[1] = new SqlParameter("@currentPage", SqlDbType.Int);				
                sqlInParam[1].Value = Convert.ToInt32(processParameters.Item("currentPage").Value);
                sqlInParam[2] = new SqlParameter("@pageSize", SqlDbType.Int);				
                sqlInParam[2].Value = Convert.ToInt32(processParameters.Item("pageSize").Value);
                sqlInParam[3] = new SqlParameter("@IsExcel", SqlDbType.Bit);				
				// IsExcel is assigned as is to a Bit parameter, so its value must be one SqlClient
				// can convert to bit, such as a bool.
				sqlInParam[3].Value = processParameters.Item("IsExcel").Value;

                selectCommandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".sp_GetGrowBusinCustDetails";

                dataSet = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, selectCommandText, sqlInParam);
			}
			catch
			{
				throw;
			}
			finally
			{
				commonLibSQLDAL = null;
				selectCommandText=null;
			}
			return dataSet;
		}
    }
}
