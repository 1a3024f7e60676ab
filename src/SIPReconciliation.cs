/*
 * Loads the group-wise SIP reconciliation report. SIPReconciliationMaster, the public
 * IProcessReportData entry, creates a new internal SIPReconciliation per call. That class maps
 * nine request values onto the parameters of GetSIPReconciliationByGroupwise, runs the procedure
 * through DataLib.ExecuteDataset and names the four result tables so that report code can address
 * them by name. Exceptions are rethrown unchanged.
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
    /// <summary>
    /// Internal, so it can only be reached through SIPReconciliationMaster or other code in this
    /// assembly.
    /// </summary>
    internal class SIPReconciliation
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal SIPReconciliation(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            System.Data.DataSet reportDataSet = null;
            System.Data.IDbConnection cnTransaction = null;
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib objCommonLib = null;
            string spName = null;

            try
            {
                objCommonLib = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib(dataLibrary);

                cnTransaction = dataLibrary.GetConnection();

                System.Data.IDbDataParameter[] arrParam = new System.Data.IDbDataParameter[9];
                // GroupBy, Amcid, RegiID, currentPage and pageSize go through Convert.ToInt32. A
                // null value becomes 0, while DBNull or non-numeric text throws before the query
                // runs.
                arrParam[0] = new System.Data.SqlClient.SqlParameter("@GroupBy", System.Data.SqlDbType.Int);
                arrParam[0].Value = Convert.ToInt32((processParameters.Item("GroupBy").Value));
                arrParam[1] = new System.Data.SqlClient.SqlParameter("@StartDate", System.Data.SqlDbType.VarChar);
                // The dates and the ARN code are passed as VarChar text, not as DateTime, so
                // whatever format the caller used reaches the procedure unchanged.
                // DBLibrary.IsNull is applied with typeof(String) before Convert.ToString.
                arrParam[1].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("StartDate").Value, typeof(System.String)));
                arrParam[2] = new System.Data.SqlClient.SqlParameter("@EndDate", System.Data.SqlDbType.VarChar);
                arrParam[2].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("EndDate").Value, typeof(System.String)));
                arrParam[3] = new System.Data.SqlClient.SqlParameter("@ARNCODE", System.Data.SqlDbType.VarChar);
                arrParam[3].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("ARNCODE").Value, typeof(System.String)));

                arrParam[4] = new System.Data.SqlClient.SqlParameter("@Amcid", System.Data.SqlDbType.Int);
                arrParam[4].Value = Convert.ToInt32((processParameters.Item("Amcid").Value));
                arrParam[5] = new System.Data.SqlClient.SqlParameter("@RegiID", System.Data.SqlDbType.Int);
                arrParam[5].Value = Convert.ToInt32((processParameters.Item("RegiID").Value));

                arrParam[6] = new System.Data.SqlClient.SqlParameter("@currentPage", System.Data.SqlDbType.Int);
                arrParam[6].Value = Convert.ToInt32((processParameters.Item("currentPage").Value));
                arrParam[7] = new System.Data.SqlClient.SqlParameter("@pageSize", System.Data.SqlDbType.Int);
                arrParam[7].Value = Convert.ToInt32((processParameters.Item("pageSize").Value));


                arrParam[8] = new System.Data.SqlClient.SqlParameter("@IsExcel", System.Data.SqlDbType.Bit);
                // Unlike the other values, IsExcel gets no Convert call here. The object from the
                // request goes straight into the Bit parameter, and its conversion is left to
                // SqlClient when the command runs.
                arrParam[8].Value = processParameters.Item("IsExcel").Value;

                spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+Bralerio.Shared.VMGold.DBSettings.DBObjectOwner+".GetSIPReconciliationByGroupwise";
                // The four renames below require the procedure to return at least four result
                // sets. With fewer, the first missing Tables[n] throws IndexOutOfRangeException
                // and no data set is returned.
                reportDataSet = dataLibrary.ExecuteDataset(System.Data.CommandType.StoredProcedure, spName, arrParam);
                reportDataSet.Tables[0].TableName = "SIPTable";
                reportDataSet.Tables[1].TableName = "TranTable";
                reportDataSet.Tables[2].TableName = "MinSIPdate";
                reportDataSet.Tables[3].TableName = "MinTrandate";
            }
            catch 
            {
                throw;
            }
            finally
            {
                objCommonLib = null;
                spName = null;
            }

            return reportDataSet;

        }

    }


    /// <summary>
    /// Stateless facade. Each ProcessReportData call builds a new SIPReconciliation over this
    /// DataLib and returns its data set unchanged.
    /// </summary>
    public class SIPReconciliationMaster : Bralerio.Shared.Report.IProcessReportData
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public SIPReconciliationMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPReconciliation objSIPReconciliation = null;
            try
            {
                objSIPReconciliation = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPReconciliation(dataLibrary);
                return objSIPReconciliation.ProcessReportData(processParameters);
            }
            catch 
            {
                throw;
            }
            finally
            {
                objSIPReconciliation = null;
            }
        }

    }

}
