/*
 * Fetches SIP reconciliation detail rows from GetSIPReconciliatioDetails.
 * SIPReconciliationDetailPageMaster implements IProcessReportData and, on each call, creates a new
 * SIPReconciliationDetailPage. That class maps nine request values onto the procedure's
 * parameters, runs it with DataLib.ExecuteDataset and names the first result table SIPTable.
 * Unlike the group-wise report, it takes fund, group and member identifiers and has no paging or
 * Excel flag.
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
    /// Internal worker that holds only the DataLib passed in by its master.
    /// </summary>
    internal class SIPReconciliationDetailPage
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal SIPReconciliationDetailPage(Bralerio.Shared.DataAccess.DataLib dataLib)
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
                // FundID, AMCID, GrouID, MembID, RegiID and AMCWISEID are read under those exact
                // keys, spelling included. Each goes through Convert.ToInt32, so a null value is
                // sent as 0 and non-numeric text throws FormatException.
                arrParam[0] = new System.Data.SqlClient.SqlParameter("@FundID", System.Data.SqlDbType.Int);
                arrParam[0].Value = Convert.ToInt32((processParameters.Item("FundID").Value));
                arrParam[1] = new System.Data.SqlClient.SqlParameter("@AMCID", System.Data.SqlDbType.Int);
                arrParam[1].Value = Convert.ToInt32((processParameters.Item("AMCID").Value));
                arrParam[2] = new System.Data.SqlClient.SqlParameter("@GrouID", System.Data.SqlDbType.Int);
                arrParam[2].Value = Convert.ToInt32((processParameters.Item("GrouID").Value));
                arrParam[3] = new System.Data.SqlClient.SqlParameter("@MembID", System.Data.SqlDbType.Int);
                arrParam[3].Value = Convert.ToInt32((processParameters.Item("MembID").Value));
                // StartDate, EndDate and ARNCODE travel as VarChar text through DBLibrary.IsNull
                // and Convert.ToString. No date parsing happens here, so the procedure gets the
                // caller's own text format.
                arrParam[4] = new System.Data.SqlClient.SqlParameter("@StartDate", System.Data.SqlDbType.VarChar);
                arrParam[4].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("StartDate").Value, typeof(System.String)));
                arrParam[5] = new System.Data.SqlClient.SqlParameter("@EndDate", System.Data.SqlDbType.VarChar);
                arrParam[5].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("EndDate").Value, typeof(System.String)));
                arrParam[6] = new System.Data.SqlClient.SqlParameter("@ARNCODE", System.Data.SqlDbType.VarChar);
                arrParam[6].Value = Convert.ToString(Bralerio.Shared.DBLibrary.IsNull(processParameters.Item("ARNCODE").Value, typeof(System.String)));

                arrParam[7] = new System.Data.SqlClient.SqlParameter("@RegiID", System.Data.SqlDbType.Int);
                arrParam[7].Value = Convert.ToInt32((processParameters.Item("RegiID").Value));

                arrParam[8] = new System.Data.SqlClient.SqlParameter("@AMCWISEID", System.Data.SqlDbType.Int);
                arrParam[8].Value = Convert.ToInt32((processParameters.Item("AMCWISEID").Value));


                // Three-part name database.owner.procedure, with the database taken from
                // DBSettings.AppDBName for the DataLib's DBInUse.
                spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."+Bralerio.Shared.VMGold.DBSettings.DBObjectOwner+".GetSIPReconciliatioDetails";
                reportDataSet = dataLibrary.ExecuteDataset(System.Data.CommandType.StoredProcedure, spName, arrParam);
                // Named SIPTable, like the first table of the group-wise report. The procedure
                // must return at least one result set, or Tables[0] throws
                // IndexOutOfRangeException.
                reportDataSet.Tables[0].TableName = "SIPTable";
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
    /// Public entry for this report. It keeps no state beyond the DataLib and creates one worker
    /// per call.
    /// </summary>
    public class SIPReconciliationDetailPageMaster : Bralerio.Shared.Report.IProcessReportData
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public SIPReconciliationDetailPageMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPReconciliationDetailPage objSIPReconciliation = null;

            try
            {
                objSIPReconciliation = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPReconciliationDetailPage(dataLibrary);
                // The worker's data set is returned as is; the catch only rethrows and the finally
                // only clears the local reference.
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
