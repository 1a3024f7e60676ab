/*
 * Fetches grouped CRM data by turning request values into stored procedure parameters and running
 * spGroupDataForCRM, whose DataSet is returned unchanged. WealthMagicCRMMaster is the public entry
 * and makes a new WealthMachineCRM for each call, sharing only the DataLib passed in.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Bralerio.Shared;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region WealthMachineCRM
    internal class WealthMachineCRM
    {
        private DataLib dataLibrary = null;
        internal WealthMachineCRM(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet = null;
            IDbConnection conn = null;
            CommonLib commonLib = null;
            string sQueryString = null;
            IDbDataParameter[] parameters = null;
            try
            {
                commonLib = new CommonLib(this.dataLibrary);
                conn = this.dataLibrary.GetConnection();

                // The array has four slots only when IsCustomerDesk is present and its value reads
                // as "1"; otherwise @IsCustomerDesk is not sent at all. This test and the one
                // below must stay identical. A mismatch would leave the last slot null or index
                // past a three-slot array.
                if(processParameters.Item("IsCustomerDesk") != null && Convert.ToString(DBLibrary.IsNull(processParameters.Item("IsCustomerDesk").Value, typeof(Int16))) == "1")            
                    parameters = new IDbDataParameter[4];
                else
                    parameters = new IDbDataParameter[3];

                parameters[0] = new SqlParameter("@RowFrom", SqlDbType.Int);
                // Null RowFrom and RowTo values are sent as 0.
                parameters[0].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("RowFrom").Value, typeof(int), 0));

                parameters[1] = new SqlParameter("@RowTo", SqlDbType.Int);
                parameters[1].Value = Convert.ToInt32(DBLibrary.IsNull(processParameters.Item("RowTo").Value, typeof(int),0));


                parameters[2] = new SqlParameter("@SearchValue", SqlDbType.VarChar);
                parameters[2].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("SearchValue").Value, typeof(string)));

                if (processParameters.Item("IsCustomerDesk") != null && Convert.ToString(DBLibrary.IsNull(processParameters.Item("IsCustomerDesk").Value, typeof(Int16))) == "1")            
                {
                    // The TinyInt parameter is given the string "1", which SqlClient converts when
                    // the command runs.
                    parameters[3] = new SqlParameter("@IsCustomerDesk", SqlDbType.TinyInt);
                    parameters[3].Value = Convert.ToString(DBLibrary.IsNull(processParameters.Item("IsCustomerDesk").Value, typeof(Int16)));
                }
                //generate report dataset
                sQueryString = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGroupDataForCRM";
                // The procedure's result is returned as is, with no table renamed or row changed.
                dataSet = this.dataLibrary.ExecuteDataset(CommandType.StoredProcedure, sQueryString, parameters);
            }
            catch
            {
                // The bare rethrow keeps the original stack, and the finally block only clears
                // locals.
                throw;
            }

            finally
            {
                commonLib = null;
                sQueryString = null;
            }

            return dataSet;
        }
    }


    public class WealthMagicCRMMaster : IProcessReportData
    {
        private DataLib dataLibrary = null;

        public WealthMagicCRMMaster(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        /// <summary>
        /// A new WealthMachineCRM is made per call, so no state carries over between requests.
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            WealthMachineCRM wealthMachCRM = null;

            try
            {
                wealthMachCRM = new WealthMachineCRM(this.dataLibrary);
                return wealthMachCRM.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }

            finally
            {
                wealthMachCRM = null;
            }
        }
    }


    #endregion
}
