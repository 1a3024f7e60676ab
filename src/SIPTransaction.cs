/*
 * Loads the SIP transaction list. SIPTransactionMaster, the public IProcessReportData entry,
 * creates a new SIPTransaction per call. That class passes a caller-built where clause and a
 * transaction type ID to spSIPTransactionList and names up to two of the result tables.
 */
using System;
using System.Data;

using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.Common;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    internal class SIPTransaction
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal SIPTransaction(Bralerio.Shared.DataAccess.DataLib dataLib)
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

                System.Data.IDbDataParameter[] arrParam = new System.Data.IDbDataParameter[2];

                arrParam[0] = new System.Data.SqlClient.SqlParameter("@where", System.Data.SqlDbType.VarChar);
                // WhereClause is forwarded as a VarChar value. Convert.ToString turns null into an
                // empty string, so in that case the procedure receives '' rather than NULL.
                arrParam[0].Value = Convert.ToString(processParameters.Item("WhereClause").Value);
                arrParam[1] = new System.Data.SqlClient.SqlParameter("@tranTypeID", System.Data.SqlDbType.Int);
                // For TranTypeID, null becomes 0 through Convert.ToInt32, while DBNull or
                // non-numeric text throws before anything runs.
                arrParam[1].Value = Convert.ToInt32(processParameters.Item("TranTypeID").Value);
                

                spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+Bralerio.Shared.VMGold.DBSettings.DBObjectOwner+".spSIPTransactionList";
                reportDataSet = dataLibrary.ExecuteDataset(System.Data.CommandType.StoredProcedure, spName, arrParam);
                reportDataSet.Tables[0].TableName = "SIPTable";
                // The second result set is optional and is named ReversalTable only when it
                // exists. A single-table result leaves just SIPTable; with three or more tables,
                // the third onward keep the names ExecuteDataset gave them.
                if (reportDataSet.Tables.Count > 1)
                {
                    reportDataSet.Tables[1].TableName = "ReversalTable";
                }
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
    /// Stateless entry. The worker's data set is returned without change and errors are rethrown.
    /// </summary>
    public class SIPTransactionMaster : Bralerio.Shared.Report.IProcessReportData
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public SIPTransactionMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPTransaction objSIPT = null;

            try
            {
                objSIPT = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPTransaction(dataLibrary);
                return objSIPT.ProcessReportData(processParameters);
            }
            catch 
            {
                throw;
            }
            finally
            {
                objSIPT = null;
            }
        }

    }

}
