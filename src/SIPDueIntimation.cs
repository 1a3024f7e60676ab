/*
 * Builds the SIP due intimation report DataSet. It reads optional values from ProcessParameters,
 * turns the SIP and customer DataView filters into temp tables on one connection, then runs one of
 * three stored procedures. When IsCRM is false it calls spRESIPDueIntimation with date, paging and
 * filter arguments, and copies its two paragraph output parameters back into ProcessParameters.
 * When IsCRM is true it calls spActiveSIPOnLastMonthTrans if ReportBasis is 1, otherwise
 * spRESIPDueIntimationForCRM. Whichever procedure runs, the first result table is renamed
 * RESIPDueIntimationTable and the DataSet is returned; a missing parameter keeps the default set
 * on its local.
 */
using System;                                                   //NS1.4-NS1.13
using System.Data;                                             //NS1.4-ND1.13
using Bralerio.Shared.DataAccess;                              //NS1.4-NS1.13
using Bralerio.Shared.Report;                                  //NS1.4-NS1.13
using Bralerio.Shared.VMGold.Common;                           //NS1.13






namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF

{
    /// <summary>
    /// Keeps the DataLib handed in by its caller, and every database call in ProcessReportData goes
    /// through it, so the procedure names resolve against whichever database DataLib.DBInUse
    /// selects.
    /// </summary>
    internal class SIPDueIntimationData
    {
        DataLib dataLibrary = null;
        internal SIPDueIntimationData(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>		
        /// Process the reports 	
        /// </summary>		
        /// <param name="processParameters">contains all parameters</param>		
        /// <returns>DataSet</returns>
        /// 

        
        internal System.Data.DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            // Optional DataView filters; when one is left null or has no rows, its temp table is
            // dropped instead of being built.
            System.Data.DataView dvCustomer = null;        //NS1.4
            System.Data.DataView dvTempSipTable =null;
            System.Data.IDbConnection conn = null;
            string tempCustomerTable = "";
            string spName = "";
            System.Data.DataSet dsReport = new System.Data.DataSet("RESIPDueIntimationDataSet");

            string startDate = "";
            string sTempIds = "";
            string endDate = "";
            // ReportType and isInvestorWise go through Convert.ToByte, so only 0 to 255 is
            // accepted; a value of 256 throws OverflowException.
            byte irreportType = 0;
            byte irisInvestorWise = 0;
            int executionType = 0;

           
            // These are int locals but are filled through Convert.ToInt16, so a PageSize of 40000
            // throws OverflowException instead of being passed to the procedure.
            int currentPage=0; 
            int pageSize=0; 
            int sISIPaging = 0; 
            bool boisCRM = false; 
            CommonLib _commonLib = null;


            int showPartialFolioNo = 0;
            string whereClauseFilter = "";

            //Added for RE SIP CRM
            bool includeSIPWithoutMaster = true;

            // Every catch rethrows the same exception unchanged, so callers see the original
            // SqlException or other error; the finally only clears local references.
            try
            {
                _commonLib = new CommonLib(dataLibrary);

                // One connection is fetched up front and passed to the temp-table calls and to
                // ExecuteDataset, so the procedure runs on the same connection the temp tables
                // were built on.
                conn = dataLibrary.GetConnection();
                
                // Each optional key is checked for null before its Value is read, and an absent
                // key keeps the default assigned above; for example, no IsCRM item means the
                // non-CRM procedure runs.
                if (processParameters.Item("IsCRM") != null)   //BG1:NS1.13-Start
                {
                    boisCRM = Convert.ToBoolean(processParameters.Item("IsCRM").Value); 
                }

                if (processParameters.Item("StartDate") != null)
                    startDate = Convert.ToString(processParameters.Item("StartDate").Value);

                if (processParameters.Item("EndDate") != null)
                    endDate = Convert.ToString(processParameters.Item("EndDate").Value);

                if (processParameters.Item("ReportType") != null)
                    irreportType = Convert.ToByte(processParameters.Item("ReportType").Value);

                // TempSipView must hold a DataView or null; any other object makes the cast throw
                // InvalidCastException.
                if (processParameters.Item("TempSipView") != null)
                    dvTempSipTable = (System.Data.DataView)processParameters.Item("TempSipView").Value;

                if (processParameters.Item("executionType") != null) //SG12 NS1.4
                {
                    executionType = Convert.ToInt16(processParameters.Item("executionType").Value);
                }
                
                if (processParameters.Item("CurrentPage") != null)
                    currentPage = Convert.ToInt16(processParameters.Item("CurrentPage").Value );
                
                if (processParameters.Item("PageSize") != null)

                    pageSize = Convert.ToInt16(processParameters.Item("PageSize").Value );
                
                if (processParameters.Item("ISPaging") != null)

                    sISIPaging = Convert.ToInt16(processParameters.Item("ISPaging").Value );


                if (processParameters.Item("isInvestorWise") != null) //SG12 NS1.4
                irisInvestorWise = Convert.ToByte(processParameters.Item("isInvestorWise").Value);

                if (processParameters.Item("TempCustomerTable") != null)//SG12 NS1.4
                    dvCustomer = (System.Data.DataView)processParameters.Item("TempCustomerTable").Value;

                if (processParameters.Item("whereClauseFilter") != null)
                {
                    whereClauseFilter = Convert.ToString(processParameters.Item("whereClauseFilter").Value);
                }

                // SIP rows are staged keyed by the SIPDetaID column, while the customer filter
                // below is keyed by LookUpID.
                if (dvTempSipTable != null && dvTempSipTable.Count != 0)
                    sTempIds = _commonLib.CreateTempTable(conn, "TempSipTable", dvTempSipTable, "SIPDetaID");
                else
                    _commonLib.DropTempTable(conn, "TempSipTable");

                if (dvCustomer != null && dvCustomer.Count != 0)                        //SG12 NS1.4
                    tempCustomerTable = _commonLib.CreateTempTable(conn, "TempCustomerTable", dvCustomer, "LookUpID");
                else                                                                    //SG12 NS1.4
                    _commonLib.DropTempTable(conn, "TempCustomerTable");                //SG12 NS1.4

                if (processParameters.Item("ShowPartialFolioNo") != null)
                {
                    showPartialFolioNo = Convert.ToInt32(processParameters.Item("ShowPartialFolioNo").Value);
                }

                //Added for RE SIP CRM
                if (processParameters.Item("IncludeSIPWithoutMaster") != null)
                {
                    includeSIPWithoutMaster = Convert.ToBoolean(processParameters.Item("IncludeSIPWithoutMaster").Value);
                }

                // The array length must match the slots each branch fills: 11 for the non-CRM
                // call, 5 for ReportBasis 1, and 8 for the other CRM call.
                IDbDataParameter[] dbparams = null;

                if (!boisCRM)  //BG1:NS1.13-End
                {
                    // Non-CRM path: the start and end dates are sent as VarChar(11) text exactly
                    // as supplied, not as DateTime values.
                    dbparams = new IDbDataParameter[11];
                    dbparams[0] = new System.Data.SqlClient.SqlParameter("@reportType", SqlDbType.SmallInt);
                    dbparams[0].Value = irreportType;

                    dbparams[1] = new System.Data.SqlClient.SqlParameter("@periodFrom", SqlDbType.VarChar, 11);
                    dbparams[1].Value = startDate;

                    dbparams[2] = new System.Data.SqlClient.SqlParameter("@periodTo", SqlDbType.VarChar, 11);
                    dbparams[2].Value = endDate;

                    // @paraBefo and @paraAfte are InputOutput with no value assigned, so they
                    // carry up to 8000 characters of text out of the procedure.
                    dbparams[3] = new System.Data.SqlClient.SqlParameter("@paraBefo", SqlDbType.VarChar, 8000);
                    dbparams[3].Direction = System.Data.ParameterDirection.InputOutput;

                    dbparams[4] = new System.Data.SqlClient.SqlParameter("@paraAfte", SqlDbType.VarChar, 8000);
                    dbparams[4].Direction = System.Data.ParameterDirection.InputOutput;

                    dbparams[5] = new System.Data.SqlClient.SqlParameter("@isInvestorWise", SqlDbType.SmallInt);
                    dbparams[5].Value = irisInvestorWise;



                    dbparams[6] = new System.Data.SqlClient.SqlParameter("@executionType", SqlDbType.Int);//SG12 NS1.4
                    dbparams[6].Value = executionType;

                    dbparams[7] = new System.Data.SqlClient.SqlParameter("@currentPage", SqlDbType.Int);
                    dbparams[7].Value = currentPage;

                    dbparams[8] = new System.Data.SqlClient.SqlParameter("@pageSize", SqlDbType.Int);
                    dbparams[8].Value = pageSize;

                    dbparams[9] = new System.Data.SqlClient.SqlParameter("@usePaging", SqlDbType.Int);
                    dbparams[9].Value = sISIPaging;

                    dbparams[10] = new System.Data.SqlClient.SqlParameter("@whereClauseFilter", SqlDbType.VarChar, 1000);
                    dbparams[10].Value = whereClauseFilter;

                    // The procedure name is qualified with the database name for DBInUse and the
                    // configured owner, so the same code targets whichever database DataLib is set
                    // to.
                    spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spRESIPDueIntimation ";


                    dsReport = dataLibrary.ExecuteDataset(conn, System.Data.CommandType.StoredProcedure, spName, dbparams);
                    


                    // Renaming gives the report a fixed table name; if the procedure returns no
                    // result set, Tables[0] throws.
                    dsReport.Tables[0].TableName = "RESIPDueIntimationTable";
                    // Output values are only readable after ExecuteDataset returns. The
                    // ParagraphBefore and ParagraphAfter items must already exist in
                    // processParameters, or these assignments throw NullReferenceException.
                    processParameters.Item("ParagraphBefore").Value = dbparams[3].Value;
                    processParameters.Item("ParagraphAfter").Value = dbparams[4].Value;


                }
                else  //BG1;NS1.13 ... Start
                {
                    // CRM path: ReportBasis equal to 1 selects spActiveSIPOnLastMonthTrans, while
                    // a missing ReportBasis or any other value, such as 0 or 2, falls through to
                    // spRESIPDueIntimationForCRM. Neither CRM call uses the StartDate, EndDate or
                    // paging values read above.
                    if (processParameters.Item("ReportBasis") != null && Convert.ToInt32(processParameters.Item("ReportBasis").Value) == 1)
                    {
                        dbparams = new IDbDataParameter[5];

                        dbparams[0] = new System.Data.SqlClient.SqlParameter("@isInvestorWise", SqlDbType.SmallInt);
                        dbparams[0].Value = irisInvestorWise;

                        dbparams[1] = new System.Data.SqlClient.SqlParameter("@DistID", SqlDbType.Int);
                        // A missing DistID is sent as 0.
                        if (processParameters.Item("DistID") != null)
                            dbparams[1].Value = Convert.ToInt32(processParameters.Item("DistID").Value);
                        else
                            dbparams[1].Value = 0;

                        dbparams[2] = new System.Data.SqlClient.SqlParameter("@fromDate", SqlDbType.DateTime);
                        // FromDate and ToDate are passed through without conversion; when a key is
                        // absent, DBNull.Value is sent so the procedure receives SQL NULL.
                        if (processParameters.Item("FromDate") != null)
                            dbparams[2].Value = processParameters.Item("FromDate").Value;
                        else
                            dbparams[2].Value = DBNull.Value;

                        dbparams[3] = new System.Data.SqlClient.SqlParameter("@toDate", SqlDbType.DateTime);
                        if (processParameters.Item("ToDate") != null)
                            dbparams[3].Value = processParameters.Item("ToDate").Value;
                        else
                            dbparams[3].Value = DBNull.Value;

                        dbparams[4] = new System.Data.SqlClient.SqlParameter("@showPartialFolioNo", SqlDbType.Int);
                        dbparams[4].Value = showPartialFolioNo;

                        spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spActiveSIPOnLastMonthTrans ";
                    }
                    else
                    {
                        // This call also takes SIP_ID, the where filter declared at 500 characters
                        // instead of the 1000 used on the non-CRM path, and
                        // includeSIPWithoutMaster, which defaults to true.
                        dbparams = new IDbDataParameter[8];

                        dbparams[0] = new System.Data.SqlClient.SqlParameter("@isInvestorWise", SqlDbType.SmallInt);
                        dbparams[0].Value = irisInvestorWise;
                    
                        dbparams[1] = new System.Data.SqlClient.SqlParameter("@SIP_ID", SqlDbType.Int);

                        if (processParameters.Item("SIP_ID") != null)
                            dbparams[1].Value = Convert.ToInt32(processParameters.Item("SIP_ID").Value);
                        else
                            dbparams[1].Value = 0;

                        dbparams[2] = new System.Data.SqlClient.SqlParameter("@DistID", SqlDbType.Int);
                        if (processParameters.Item("DistID") != null)
                            dbparams[2].Value = Convert.ToInt32(processParameters.Item("DistID").Value);
                        else
                            dbparams[2].Value = 0;

                        dbparams[3] = new System.Data.SqlClient.SqlParameter("@fromDate", SqlDbType.DateTime);
                        if (processParameters.Item("FromDate") != null)
                            dbparams[3].Value = processParameters.Item("FromDate").Value;
                        else
                            dbparams[3].Value = DBNull.Value;

                        dbparams[4] = new System.Data.SqlClient.SqlParameter("@toDate", SqlDbType.DateTime);
                        if (processParameters.Item("ToDate") != null)
                            dbparams[4].Value = processParameters.Item("ToDate").Value;
                        else
                            dbparams[4].Value = DBNull.Value;

                        dbparams[5] = new System.Data.SqlClient.SqlParameter("@showPartialFolioNo", SqlDbType.Int);
                        dbparams[5].Value = showPartialFolioNo;

                        dbparams[6] = new System.Data.SqlClient.SqlParameter("@whereClauseFilter", SqlDbType.VarChar, 500);
                        dbparams[6].Value = whereClauseFilter;
                    
                        dbparams[7] = new System.Data.SqlClient.SqlParameter("@includeSIPWithoutMaster", SqlDbType.Bit);
                        dbparams[7].Value = includeSIPWithoutMaster;

                        spName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spRESIPDueIntimationForCRM ";
                    }
                    
                    // Both CRM procedures share this call; unlike the non-CRM path, no paragraph
                    // outputs are copied back.
                    dsReport = dataLibrary.ExecuteDataset(conn, System.Data.CommandType.StoredProcedure, spName, dbparams);

                    dsReport.Tables[0].TableName = "RESIPDueIntimationTable"; //BG1:NS1.13 ... End
                }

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
                _commonLib = null;
                spName = null;
            }

            return dsReport;
        }


    }
}
