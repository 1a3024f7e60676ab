/*
 * Builds the lapsed-policy report data. It can read a form letter's introduction and conclusion
 * text and write them back into the process parameters. It then loads the customer group and
 * policy holder filter views into temp tables on one connection and runs spRELapsedPolicy with the
 * returned ID strings. Finally it adds a premium schedule table from a join of UXPoliPremSche and
 * vwPolicyDetails, so the result holds RELapsePolicyData followed by PremiumSchedule. Besides the
 * returned data set, the ParagraphBefore and ParagraphAfter parameters are outputs of this method.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using System.Text;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF 
{
	public class LapsePolicyStatementMI : IProcessReportData
	{
		private CommonLib commonLibSQLDAL;
		Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

		/// <summary>
		/// The parameterless constructor leaves dataLibrary null, so ProcessReportData needs an
		/// instance built with a DataLib.
		/// </summary>
		public LapsePolicyStatementMI()
		{
		}

		public LapsePolicyStatementMI(Bralerio.Shared.DataAccess.DataLib dataLib)
		{
			dataLibrary = dataLib;
		}

		///<Summary>
		/// ProcessReportData
		///</Summary>
		///<param name="processParameters"></param>
		///<returns>DataSet</returns>
		public DataSet ProcessReportData(ProcessParameters processParameters)
		{
            DataSet dataSet;
			DataTable dtLapsePolicicies=null;
			DataView dvConGroups=null;
			DataView dvPolicyHolders=null;
			string grouIDs="";
			string pholderIDs="";
			string minIntimationDate="";

            bool showLicData = false;
            string selectCommandText = "";
            StringBuilder whereClauseForCustomerGroup = new StringBuilder();
            StringBuilder whereClauseForPolicyHolder = new StringBuilder();
            StringBuilder fromClauseForCustomerGroup = new StringBuilder();
            StringBuilder fromClauseForPolicyHolder = new StringBuilder();
            StringBuilder whereClauseForInsurer = new StringBuilder();
            
            StringBuilder whereClauseForEGrouData = new StringBuilder();

            string strIntroduction="";
            string strConclusion="";
            IDbConnection connLautus = null;
			try
			{	
				commonLibSQLDAL = new CommonLib(dataLibrary);

				connLautus = dataLibrary.GetConnection();

				showLicData = Convert.ToBoolean(processParameters.Item("ShowLicData").Value);
				dvConGroups=(DataView)processParameters.Item("TempCustomerGroupTable").Value;
				dvPolicyHolders=(DataView)processParameters.Item("TempPolicyHolderTable").Value;
				// To check the form letter print option selected
				if(Convert.ToBoolean(processParameters.Item("Intimation").Value.ToString()))
				{	
					// Reached only when Intimation converts to true. Convert.ToBoolean accepts
					// True or False in any letter case and throws FormatException for any other
					// text.
					DataTable dtForm = new DataTable();

                    dtForm = dataLibrary.GetDataTable("Select Introduction,Conclusion From " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXIntiMast Where Type = 'F' and IntiID = 19", CommandType.Text);
					// Only the first matching row is read; if none matches, ParagraphBefore and
					// ParagraphAfter keep whatever the caller set.
					if(dtForm.Rows.Count > 0)
					{
						strIntroduction = Convert.ToString(dtForm.Rows[0]["Introduction"]);
						strConclusion = Convert.ToString(dtForm.Rows[0]["Conclusion"]);
						processParameters.Item("ParagraphBefore").Value = strIntroduction;
						processParameters.Item("ParagraphAfter").Value = strConclusion;
					}
				}
					
				if(dvConGroups != null && dvConGroups.Count != 0)
				{
                    // Group IDs are keyed on GrouID and policy holders on LookUpId. A null or
                    // empty view drops its table instead, and its ID string stays empty.
                    grouIDs = commonLibSQLDAL.CreateTempTable(connLautus, "TempGrouTable", dvConGroups, "GrouID");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connLautus, "TempGrouTable");
				}
				if(dvPolicyHolders != null && dvPolicyHolders.Count != 0)
				{
                    pholderIDs = commonLibSQLDAL.CreateTempTable(connLautus, "TempCustomerTable", dvPolicyHolders, "LookUpId");
				}
				else
				{
                    commonLibSQLDAL.DropTempTable(connLautus, "TempCustomerTable");
				}

                // The two ID strings are wrapped in single quotes as the procedure's two
                // arguments, so with no filters the call passes '',''. It runs on connLautus, the
                // connection the temp tables were set up on.
                selectCommandText = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRELapsedPolicy '" + grouIDs + "','" + pholderIDs + "'";

                dtLapsePolicicies = dataLibrary.GetDataTable(connLautus, selectCommandText, "RELapsePolicyData");

                dataSet = new DataSet("RELapsePolicyDataSet");
				dataSet.Tables.Add(dtLapsePolicicies);
 
                selectCommandText = "";
                // This query has no WHERE clause. It returns the instalment premium due on each
                // policy's FupDate for every policy in vwPolicyDetails, not only for those in the
                // lapsed list.
                selectCommandText = " SELECT PS.PoliKey,PS.DueDate,PS.InstPrem ";
                selectCommandText = selectCommandText + " FROM  " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPoliPremSche PS INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".vwPolicyDetails P ON ";
                selectCommandText = selectCommandText + "PS.DueDate=P.FupDate AND PS.PoliKey = P.PoliKey";

                DataTable dtPremiumSchedule = dataLibrary.GetDataTable(connLautus, selectCommandText, "PremiumSchedule");
				dataSet.Tables.Add(dtPremiumSchedule);
                
            }
			catch(SystemException sysExp)
			{
				throw sysExp;
			}
			finally
			{
				commonLibSQLDAL = null;
				dvConGroups=null;
				dvPolicyHolders=null;
                selectCommandText = null;
                whereClauseForCustomerGroup = null;
                whereClauseForPolicyHolder = null;
                fromClauseForCustomerGroup = null;
                fromClauseForPolicyHolder = null;
                whereClauseForInsurer = null;
                whereClauseForEGrouData = null;
				minIntimationDate=null;
			}
            return dataSet;
		}
	}
}
