/*
 * Returns the life insurance summary for one customer group by running sp_WMPMyLifeInsurance with
 * the group ID. Both the data set and its first table are named RELifeInsuranceSummary.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for LifeInsurance.
	/// </summary>
    internal class LifeInsurance : IProcessReportData
    {
        #region members
        private CommonLib commonLibSQLDAL;
        Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion members

        #region constructors
        internal LifeInsurance(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion constructors

        #region Methods
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {

            DataSet dsLifeInsuranceSummary = new DataSet();
            int grouID = 0;
            IDbConnection conn = null;
            string strSQL = "";
            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);
                conn = dataLibrary.GetConnection();

                // A missing GrouID parameter gives 0. Otherwise the value goes through
                // Convert.ToInt16, so a null value also gives 0 and anything outside -32768 to
                // 32767 throws OverflowException. For GrouID 15, the command ends with
                // sp_WMPMyLifeInsurance 15.
                grouID = (processParameters.Item("GrouID") == null) ? 0 : Convert.ToInt16(processParameters.Item("GrouID").Value);
                strSQL = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".sp_WMPMyLifeInsurance " + grouID + "";
                dsLifeInsuranceSummary = dataLibrary.ExecuteDataset(conn, CommandType.Text, strSQL);
                dsLifeInsuranceSummary.DataSetName = "RELifeInsuranceSummary";
                // The table is renamed only if the procedure returned one; with no result sets,
                // the named data set comes back with no tables.
                if (dsLifeInsuranceSummary.Tables.Count > 0)
                {
                    dsLifeInsuranceSummary.Tables[0].TableName = "RELifeInsuranceSummary";
                }
            }
            catch
            {
                throw;
            }
            return dsLifeInsuranceSummary;
        }
        #endregion Methods
    }
}
