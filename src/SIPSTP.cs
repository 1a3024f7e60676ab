/*
 * Serves the SIP/STP report through a dispatch on a method name. SIPSTPMaster implements both
 * IProcessReportData and IProcessReportDataEx, and each of its calls creates a new SIPSTP. On the
 * Ex path, SIPSTP switches on methodName and, for "GetMainReportData", runs spGetRESIP as a text
 * EXECUTE with three VarChar parameters on a connection from DataLib. It then renames the data set
 * and its first table.
 */
using System;
using System.Data;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    internal class SIPSTP
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal SIPSTP(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            return null;
        }

        /// <summary>
        /// Only the exact, case-sensitive string "GetMainReportData" is handled. Any other name,
        /// null included, falls to default and throws the application's own Exception type.
        /// </summary>
        internal System.Data.DataSet ProcessReportDataEx(Bralerio.Shared.Report.ProcessParameters processParameters, string methodName)
        {
            try
            {
                switch (methodName)
                {
                    case "GetMainReportData":
                        return GetMainReportData(processParameters);
                    
                    default:
                        throw new Bralerio.AppServices.Exception.Exception("Parameter missing or invalid, error occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MFREOffice.SIPExpiry.ProcessReportDataEx() ");
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Private; it is reached only through the "GetMainReportData" case of ProcessReportDataEx.
        /// </summary>
        private System.Data.DataSet GetMainReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            System.Data.DataSet reportDataSet;

            System.Data.DataView viewTP = null;
            System.Data.DataView viewFund = null;
            System.Data.DataView viewCustomer = null;
            System.Data.DataView viewAmc = null;
            System.Data.DataView viewFolio = null;

            int custMobileNumber = 0;
            int custEmailID = 0;
            int AMC = 0;

            string strSQL = null;
            string expiry = "";

            string StartDate = "", EndDate = "";

            string strTempTransTypeTable = "";

            System.Data.IDbConnection cnTransaction = null;
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib objCommonLib = null;

            try
            {
                objCommonLib = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLib(dataLibrary);

                cnTransaction = dataLibrary.GetConnection();

                // StartDate, EndDate and Type are taken as text with ToString(), so a null Value
                // throws NullReferenceException. A DateTime value is rendered in the current
                // culture's format before it reaches the VarChar parameter.
                StartDate = processParameters.Item("StartDate").Value.ToString();
                EndDate = processParameters.Item("EndDate").Value.ToString();
                expiry = processParameters.Item("Type").Value.ToString();

                // This is a text command, not a StoredProcedure call. The procedure's three-part
                // name sits inside an EXECUTE statement whose arguments are the named placeholders
                // bound by arrParam below, so the placeholder names here must match the
                // SqlParameter names.
                strSQL = @"EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + @".spGetRESIP @StartDate, @EndDate, @Type";

                System.Data.IDbDataParameter[] arrParam = new System.Data.IDbDataParameter[3];
                arrParam[0] = new System.Data.SqlClient.SqlParameter("@StartDate", System.Data.SqlDbType.VarChar);
                arrParam[0].Value = StartDate;
                arrParam[1] = new System.Data.SqlClient.SqlParameter("@EndDate", System.Data.SqlDbType.VarChar);
                arrParam[1].Value = EndDate;
                arrParam[2] = new System.Data.SqlClient.SqlParameter("@Type", System.Data.SqlDbType.VarChar);
                arrParam[2].Value = expiry;

                // Runs on cnTransaction, the connection taken from DataLib above.
                reportDataSet = dataLibrary.ExecuteDataset(cnTransaction, System.Data.CommandType.Text, strSQL, arrParam);
                // The set becomes RESIPSTPDataSet and its first table sipstpTable. A result with
                // no tables makes Tables[0] throw IndexOutOfRangeException.
                reportDataSet.DataSetName = "RESIPSTPDataSet";
                reportDataSet.Tables[0].TableName = "sipstpTable";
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
                strSQL = null;
            }

            return reportDataSet;
        }

    }


    /// <summary>
    /// Public entry for both report interfaces. Each method creates its own SIPSTP and forwards the
    /// request, so the two paths share nothing but the DataLib.
    /// </summary>
    public class SIPSTPMaster : Bralerio.Shared.Report.IProcessReportDataEx, Bralerio.Shared.Report.IProcessReportData
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public SIPSTPMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPSTP objSIPSTP = null;

            try
            {
                objSIPSTP = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPSTP(dataLibrary);
                return objSIPSTP.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                objSIPSTP = null;
            }
        }

        public System.Data.DataSet ProcessReportDataEx(Bralerio.Shared.Report.ProcessParameters processParameters, string methodName)
        {
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPSTP objSIPSTP = null;

            try
            {
                objSIPSTP = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.SIPSTP(dataLibrary);
                // methodName is passed through untouched; the query is chosen in
                // SIPSTP.ProcessReportDataEx.
                return objSIPSTP.ProcessReportDataEx(processParameters, methodName);
            }
            catch 
            {
                throw;
            }
            finally
            {
                objSIPSTP = null;
            }
        }
    }

}
