/*
 * Builds the SIP business report data set from a stored procedure. SIPBusinessMaster is the
 * IProcessReportData entry point: each call makes a new SIPBusiness over the same DataLib and
 * hands it the request's ProcessParameters. SIPBusiness converts six request values to typed SQL
 * parameters, runs spGetSIPBusinessNew through DataLib.ExecuteDataset and names the first result
 * table. Every catch block rethrows with a bare throw, so errors reach the caller with their
 * original type and stack.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.Common;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class SIPBusiness
    {
        /// <summary>
        /// Data access object given to the constructor; it supplies the connection, the DBInUse
        /// value for the database name and the ExecuteDataset call.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal SIPBusiness(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {

            System.Data.DataSet reportDataSet = null;

            System.Data.IDbConnection cnTransaction = null;
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib objCommonLib = null;
            System.String spName = "";

            try
            {
                objCommonLib = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib(dataLibrary);
                IDbDataParameter[] arrParam = new System.Data.IDbDataParameter[6];

                cnTransaction = dataLibrary.GetConnection();

                // The SqlDbType of each parameter fixes the type sent to SQL Server, so the values
                // below are first converted to the matching CLR types.
                arrParam[0] = new System.Data.SqlClient.SqlParameter("@currentPage", System.Data.SqlDbType.Int);
                arrParam[1] = new System.Data.SqlClient.SqlParameter("@pageSize", System.Data.SqlDbType.Int);
                arrParam[2] = new System.Data.SqlClient.SqlParameter("@isExcel", System.Data.SqlDbType.Bit);
                arrParam[3] = new System.Data.SqlClient.SqlParameter("@fromDate", System.Data.SqlDbType.DateTime);
                arrParam[4] = new System.Data.SqlClient.SqlParameter("@toDate", System.Data.SqlDbType.DateTime);
                arrParam[5] = new System.Data.SqlClient.SqlParameter("@basis", System.Data.SqlDbType.Int);

                // Request keys differ from the procedure's names: IsExcel feeds @isExcel, FromDate
                // and ToDate feed the date range, and GroupBy feeds @basis. Convert.ToInt32 turns
                // null into 0 but throws on DBNull or non-numeric text. Convert.ToBoolean gives
                // true for the number 1 but throws FormatException on the string "1", accepting
                // only "True" or "False" text. Convert.ToDateTime of null gives DateTime.MinValue,
                // which lies below the 1753 lower limit of SqlDbType.DateTime, so the call then
                // fails when it runs.
                arrParam[0].Value = Convert.ToInt32((processParameters.Item("currentPage").Value));
                arrParam[1].Value = Convert.ToInt32(processParameters.Item("pageSize").Value);
                arrParam[2].Value = Convert.ToBoolean(processParameters.Item("IsExcel").Value);
                arrParam[3].Value = Convert.ToDateTime(processParameters.Item("FromDate").Value);
                arrParam[4].Value = Convert.ToDateTime(processParameters.Item("ToDate").Value);
                arrParam[5].Value = Convert.ToInt32(processParameters.Item("GroupBy").Value);

                // Three-part name database.owner.procedure, with the database chosen by
                // DBSettings.AppDBName from dataLibrary.DBInUse, so the same code targets
                // whichever database the DataLib is set to use.
                spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+ Bralerio.Shared.VMGold.DBSettings.DBObjectOwner +".spGetSIPBusinessNew";

                reportDataSet = new System.Data.DataSet("RESTPExpiryDataSet");
                reportDataSet = dataLibrary.ExecuteDataset(cnTransaction, System.Data.CommandType.StoredProcedure, spName, arrParam);
                // The procedure must return at least one result set, or Tables[0] throws
                // IndexOutOfRangeException; any further result sets keep the names ExecuteDataset
                // gave them.
                reportDataSet.Tables[0].TableName = "RESIPBusinessTable";

            }
            catch (System.Data.SqlClient.SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;

            }
            catch
            {
                throw;

            }
            finally
            {
                objCommonLib = null;


            }

            return reportDataSet;

        }

    }


    /// <summary>
    /// Public entry for this report. It holds only the DataLib and builds a fresh SIPBusiness for
    /// every request, so no state carries over between calls.
    /// </summary>
    public class SIPBusinessMaster : Bralerio.Shared.Report.IProcessReportData
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public SIPBusinessMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPBusiness objSIPBusiness = null;

            try
            {
                objSIPBusiness = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPBusiness(dataLibrary);
                // The worker's data set is returned as is; the catch only rethrows and the finally
                // only clears the local reference.
                return objSIPBusiness.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                objSIPBusiness = null;
            }
        }

    }

}
