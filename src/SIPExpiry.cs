/*
 * Produces the SIP expiry report. ProcessReportDataEx dispatches by method name to
 * GetMainReportData, which reads filter and option values from ProcessParameters and turns five
 * DataView filters into temp tables on one connection. It then runs spRESIPExpiry as a text
 * EXECUTE command with eight named parameters. The first result table is moved into a new
 * RESIPExpiryDataSet under the name sipExpiryTable.
 */
using System;                                                   //NS1.4
using System.Data;                                              //NS1.4
using Bralerio.Shared.DataAccess;                               //NS1.4
using Bralerio.Shared.Report;                                   //NS1.4
using Bralerio.Shared.VMGold.Common;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for SIPExpiry.
	/// </summary>
	internal class SIPExpiry
	{
		DataLib dataLibrary = null;
		internal SIPExpiry(DataLib dataLib) 
		{
			dataLibrary=dataLib;
		}

		/// <summary>		
		/// Process the reports 	
		/// </summary>		
		/// <param name="processParameters">contains all parameters</param>		
		/// <returns>DataSet</returns>
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			return null;
		}

		/// <summary>		
		/// Process the reports 	
		/// </summary>		
		/// <param name="processParameters">contains all parameters</param>		
		/// <returns>DataSet</returns>
		internal DataSet ProcessReportDataEx(ProcessParameters processParameters,string methodName)
		{
					
			try
			{
				// The match is exact and case-sensitive. GetMainReportData is the only accepted
				// name; anything else, including null, reaches default and throws the application
				// exception.
				switch(methodName)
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
		private DataSet GetMainReportData(ProcessParameters processParameters)
		{
			DataSet dsReport ;
			DataTable dtExpiryTable = null;
			DataView dvReceiptID = null;
            DataView dvSalesChannelId = null; 
            DataView dvCustomerTable =null;
            DataView dvAgencyTable = null;
            DataView dvBranchTable = null;
            int callByMail = 0;
            int executionType = 0;   
			int isInvestorWise = 0;
			string spName ="";
			string startDate ="";
            string endDate = ""; 
            string sortOrder = ""; 
			string tempCustomerTable="";
            string tempAgencyTable = ""; 
            string tempBranchTable = "";
            string tempSalesChannelTable = "";
            string tempSIPTable = "";
            string custtype="";
			IDbConnection conn=null;
			byte irIntimationType=0;
            CommonLib _commonLib = null;
            IDbDataParameter[] dbparams = null;
            DataSet dsResult = null;

			try
			{
                _commonLib = new CommonLib(dataLibrary);

				conn=dataLibrary.GetConnection();

                // StartDate through executionType are read without null checks, so each of these
                // keys must be present. The DataView items may hold null, which simply drops the
                // matching temp table.
                startDate = processParameters.Item("StartDate").Value.ToString();
                endDate = processParameters.Item("EndDate").Value.ToString();
                sortOrder = processParameters.Item("OrderBy").Value.ToString();
			    irIntimationType = Convert.ToByte(processParameters.Item("IntimationType").Value);
                dvSalesChannelId = (System.Data.DataView)processParameters.Item("TempSalesChannelTable").Value;
                dvCustomerTable = (System.Data.DataView)processParameters.Item("TempCustomerTable").Value;
                dvAgencyTable = (System.Data.DataView)processParameters.Item("TempAgencyTable").Value;
                dvBranchTable = (System.Data.DataView)processParameters.Item("TempBranchTable").Value;
                callByMail = Convert.ToInt16(processParameters.Item("callByMail").Value);
                executionType = Convert.ToInt16(processParameters.Item("executionType").Value);
                // A missing Where key sends an empty custType string.
                if (processParameters.Item("Where") != null)
                {
                    custtype = processParameters.Item("Where").Value.ToString();
                }
                else
                    custtype = "";
                dvReceiptID = (System.Data.DataView)processParameters.Item("TempSipView").Value;

				
				if(processParameters.Item("isInvestorWise")!=null)
					isInvestorWise = Convert.ToByte(processParameters.Item("isInvestorWise").Value);

                // Each filter view that has rows becomes a temp table keyed by LookUpID, including
                // the SIP view, on the same connection the EXECUTE command later uses.
                if (dvSalesChannelId != null && dvSalesChannelId.Count != 0)
                    tempSalesChannelTable = _commonLib.CreateTempTable(conn, "TempSalesChannelTable", dvSalesChannelId, "LookUpID");
                else
                    _commonLib.DropTempTable(conn, "TempSalesChannelTable");

				if(dvCustomerTable!=null && dvCustomerTable.Count!=0)
                    tempCustomerTable = _commonLib.CreateTempTable(conn, "TempCustomerTable", dvCustomerTable, "LookUpID");
				else
                    _commonLib.DropTempTable(conn, "TempCustomerTable");

                if (dvAgencyTable!=null && dvAgencyTable.Count!=0)
                    tempAgencyTable = _commonLib.CreateTempTable(conn, "TempAgencyTable", dvAgencyTable, "LookUpID");
                else
                    _commonLib.DropTempTable(conn, "TempAgencyTable");

                if (dvBranchTable!=null && dvBranchTable.Count!=0)
                    tempBranchTable = _commonLib.CreateTempTable(conn, "TempBranchTable", dvBranchTable, "LookUpID");
                else
                    _commonLib.DropTempTable(conn, "TempBranchTable");

                if (dvReceiptID != null && dvReceiptID.Count != 0)
                    tempSIPTable = _commonLib.CreateTempTable(conn, "TempSipTable", dvReceiptID, "LookUpID");
                else
                    _commonLib.DropTempTable(conn, "TempSipTable");

                // This is command text, not a stored-procedure call: the placeholders are bound by
                // name to the parameters below, so every name in the string needs a SqlParameter
                // with the same name.
                spName = "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spRESIPExpiry @startDate, @endDate, @sortOrder" +
                ", @intimationType, @callByMail, @executionType, @isInvestorWise, @custType";

                dbparams = new IDbDataParameter[8];
                // The VarChar parameters are declared without a size, so each length is taken from
                // its value.
                dbparams[0] = new System.Data.SqlClient.SqlParameter("@startDate", SqlDbType.VarChar);
                dbparams[0].Value = startDate;

                dbparams[1] = new System.Data.SqlClient.SqlParameter("@endDate", SqlDbType.VarChar);
                dbparams[1].Value = endDate;

                dbparams[2] = new System.Data.SqlClient.SqlParameter("@sortOrder", SqlDbType.VarChar);
                dbparams[2].Value = sortOrder;

                dbparams[3] = new System.Data.SqlClient.SqlParameter("@intimationType", SqlDbType.Int);
                // The byte intimation type is widened to int to match the Int parameter.
                dbparams[3].Value = (int)irIntimationType;

                dbparams[4] = new System.Data.SqlClient.SqlParameter("@callByMail", SqlDbType.Int);
                dbparams[4].Value = callByMail;

                dbparams[5] = new System.Data.SqlClient.SqlParameter("@executionType", SqlDbType.Int);
                dbparams[5].Value = executionType;

                dbparams[6] = new System.Data.SqlClient.SqlParameter("@isInvestorWise", SqlDbType.Int);
                dbparams[6].Value = isInvestorWise;

                dbparams[7] = new System.Data.SqlClient.SqlParameter("@custType", SqlDbType.VarChar);
                dbparams[7].Value = custtype;

                dsResult = dataLibrary.ExecuteDataset(conn, CommandType.Text, spName, dbparams);
                // The table is removed from the result set before it is added to the new DataSet,
                // because a DataTable can belong to only one DataSet at a time; any further result
                // tables are discarded with dsResult.
                dtExpiryTable = dsResult.Tables[0];
                dsResult.Tables.Remove(dtExpiryTable);
                dtExpiryTable.TableName = "sipExpiryTable";
				dsReport=new DataSet("RESIPExpiryDataSet");
				dsReport.Tables.Add(dtExpiryTable);
			}
			catch(System.Data.SqlClient.SqlException)
			{
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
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
				spName =null;
			}
			return dsReport;
		}
	}
}
