/*
 * Runs the GetExceptionReport procedure in one of two modes, chosen by the SumUnits parameter, and
 * returns its data set with the first table renamed for that mode. ExceptionReportMaster creates
 * this class and calls it to produce the exception report.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region ExceptionReport class starts
    internal class ExceptionReport
    {
        #region Private Variable(s)
        DataLib dataLibrary = null;
        #endregion Private Variable(s)

        #region constructor(s)
        internal ExceptionReport(DataLib DataLib)
        {
            dataLibrary = DataLib;
        }
        #endregion

        #region Methods
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataset=null;
            CommonLib commonLibSQLDAL = null;
            IDbConnection connPaymaster = null;
            int boolValue;
            int FoliID;
            int FundID;
            int recordfrom;
            int recordto;
            string strSql=null;
            // All five values are converted before the try block, whichever mode is taken. Each
            // parameter must therefore hold an integer string, since a non-numeric one makes
            // Convert.ToInt32 throw FormatException here.
            boolValue = Convert.ToInt32(processParameters.Item("SumUnits").Value.ToString());
            FoliID=Convert.ToInt32(processParameters.Item("FoliID").Value.ToString());
            FundID=Convert.ToInt32(processParameters.Item("FundID").Value.ToString());
            recordfrom=Convert.ToInt32(processParameters.Item("recordfrom").Value.ToString());
            recordto=Convert.ToInt32(processParameters.Item("recordto").Value.ToString());
            try
            {
                commonLibSQLDAL=new CommonLib(dataLibrary);
                connPaymaster=dataLibrary.GetConnection();

                // Mode 1 passes NULL for folio and fund and sends recordfrom and recordto as the
                // row range. For example, recordfrom 1 and recordto 50 give the arguments
                // 1,NULL,NULL,1,50, and the table is named ExceptionUnitswise.
                if(boolValue==1) 
                {
                    strSql="Exec "+ DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".GetExceptionReport "+boolValue+",NULL,NULL,"+recordfrom+","+recordto+"";
                    dataset = dataLibrary.ExecuteDataset(connPaymaster,CommandType.Text  , strSql);
                    dataset.Tables[0].TableName ="ExceptionUnitswise";
                }
                else
                {
                    // Any other SumUnits value looks up by folio and fund with three arguments and
                    // sends no record range. For example, SumUnits 0, FoliID 12 and FundID 3 give
                    // 0,12,3, and the table is named ExceptionzFolioSearch.
                    strSql="Exec "+ DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".GetExceptionReport "+boolValue+","+FoliID+","+FundID;
                    dataset = dataLibrary.ExecuteDataset(connPaymaster,CommandType.Text , strSql);
                    dataset.Tables[0].TableName ="ExceptionzFolioSearch";
                }
            } 
            catch(System.Exception)
            {
                throw;
            }
            finally
            {
            }
            return dataset;
        }
        #endregion Methods		
    }
    #endregion //ExceptionReport class ends
}
