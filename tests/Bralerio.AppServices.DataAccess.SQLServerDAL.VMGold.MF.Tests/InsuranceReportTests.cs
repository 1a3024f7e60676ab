/*
 * Checks the life insurance reports against a seeded in-memory database. MIParameters supplies
 * every filter as a DataView, and most tests echo the procedure's arguments and the temp tables'
 * IDs, so Host.Line traces which view lands in which temp table and how dates, paging and status
 * lists are sent. Letters and Schedule seed the form letter texts and premium schedule that some
 * reports read besides their main procedure. Several reports write letter paragraphs back into the
 * ProcessParameters given to them.
 */
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>The life insurance (MI) reports.</summary>
	public class InsuranceReportTests
	{
		/// <summary>
		/// Form letter paragraphs keyed by IntiID and Type; IntiID 2 has both an F and an E row, so
		/// a letter test also shows which type is read.
		/// </summary>
		private const string Letters = "CREATE TABLE UXIntiMast (IntiID INT, Type TEXT, Introduction TEXT, Conclusion TEXT); INSERT INTO UXIntiMast VALUES "
			+ "(19, 'F', 'Your policy lapsed', 'Please revive it'), (2, 'F', 'Your premium is due', 'Please pay'), (2, 'E', 'mail', 'mail'), (16, 'F', 'Your annuity', 'Regards')";

		/// <summary>
		/// Policy 1 follows up on 10 April and policy 2 on 1 May; the schedule adds a later July
		/// row for policy 1 and a row for policy 3, which has no policy.
		/// </summary>
		private const string Schedule = "CREATE TABLE UXPoliPremSche (PoliKey INT, DueDate TEXT, InstPrem REAL); CREATE TABLE UXPolicy (PoliKey INT, FupDate TEXT); "
			+ "CREATE VIEW vwPolicyDetails AS SELECT PoliKey, FupDate FROM UXPolicy; INSERT INTO UXPolicy VALUES (1, '2024-04-10'), (2, '2024-05-01'); "
			+ "INSERT INTO UXPoliPremSche VALUES (1, '2024-04-10', 500), (1, '2024-07-10', 500), (2, '2024-05-01', 800), (3, '2024-05-01', 900)";

		/// <summary>Every filter the MI reports read: groups (GrouID), policy holders, insurers, branches, sales channels, agencies and policy numbers.</summary>
		private static ProcessParameters MIParameters(params object[] more)
		{
			// The group view keeps a GrouID column while the others use LookUpID; ParagraphBefore
			// and ParagraphAfter start as empty text, and the letter tests read what reports write
			// there.
			object[] items = { "StartDate", "2024-04-01", "EndDate", "2024-04-30", "PageNumber", 2, "PageSize", 20, "WhereClauseCF", "Sum > 0",
				"TempCustomerGroupTable", Host.View("GrouID", 5, 6), "TempPolicyHolderTable", Host.View(7, 8), "TempInsurerTable", Host.View(40, 41), "TempBranchTable", Host.View(10, 20),
				"TempSaleChnlTable", Host.View(3, 4), "TempAgencyTable", Host.View(9, 11), "TempPolicyNumber", Host.View(70, 71), "ParagraphBefore", "", "ParagraphAfter", "" };
			return Host.Params(items.Concat(more).ToArray());
		}

		/// <summary>
		/// The echo's table order for the six shared filters. From the expected IDs,
		/// TempBranchTable lands in #TempSaleChnlBranchTable, TempSaleChnlTable in
		/// #TempSalesChannelTable, TempCustomerGroupTable in #TempGrouTable and
		/// TempPolicyHolderTable in #TempCustomerTable; the suffix .GrouID makes the echo read that
		/// column.
		/// </summary>
		private const string MITemps = "TempAgencyTable|TempSaleChnlBranchTable|TempSalesChannelTable|TempGrouTable.GrouID|TempCustomerTable|TempInsurerTable";

		[Fact]
		public void LifeInsuranceSummaryOfAGroup()
		{
			DataSet result = new LifeInsuranceMaster(Host.Seeded(Host.Echo("sp_WMPMyLifeInsurance", "GrouID"))).ProcessReportData(Host.Params("GrouID", 5));

			Assert.Equal("RELifeInsuranceSummary", result.DataSetName);
			Assert.Equal("5", Host.Line(result.Tables["RELifeInsuranceSummary"]));
		}

		[Fact]
		public void LapsedPoliciesComeWithThePremiumScheduleOfTheirFollowUpDates()
		{
			DataLib dataLib = Host.Seeded(Schedule, Host.Echo("spRELapsedPolicy", "Groups,Holders", "TempGrouTable.GrouID", "TempCustomerTable"));

			DataSet result = new LapsePolicyStatementMI(dataLib).ProcessReportData(MIParameters("ShowLicData", false, "Intimation", false));

			Assert.Equal("RELapsePolicyDataSet", result.DataSetName);
			Assert.Equal("#TempGrouTable|#TempCustomerTable|5,6;7,8", Host.Line(result.Tables["RELapsePolicyData"]));
			// Only schedule rows due on their policy's follow-up date appear: policy 1's 10 April
			// row and policy 2's 1 May row, not policy 1's July row nor policy 3, which has no
			// policy row.
			Assert.Equal("1|2024-04-10|500/2|2024-05-01|800", Host.Line(result.Tables["PremiumSchedule"]));
		}

		[Fact]
		public void IntimationLettersTakeTheirParagraphsFromTheFormLetter()
		{
			// These procedures return a bare 1, so only the paragraphs written into the parameters
			// are checked.
			DataLib dataLib = Host.Seeded(Letters, Schedule, "CREATE PROCEDURE spRELapsedPolicy AS SELECT 1", "CREATE PROCEDURE spREPremiumDue AS SELECT 1; SELECT 1");
			ProcessParameters lapse = MIParameters("ShowLicData", false, "Intimation", true);
			// Intimation is the text True here, against a bool in the lapse call.
			ProcessParameters due = MIParameters("IncludeRecord", false, "IncludeLapsed", false, "Intimation", "True");

			new LapsePolicyStatementMI(dataLib).ProcessReportData(lapse);
			new PremiumDueMI(dataLib).ProcessReportData(due);

			// The lapse letter matches IntiID 19's F row; the premium due letter matches IntiID
			// 2's F row, not its E row.
			Assert.Equal("Your policy lapsed|Please revive it", lapse.Item("ParagraphBefore").Value + "|" + lapse.Item("ParagraphAfter").Value);
			Assert.Equal("Your premium is due|Please pay", due.Item("ParagraphBefore").Value + "|" + due.Item("ParagraphAfter").Value);
		}

		[Fact]
		public void PolicyRegisterSendsNineTempTablesDatesAndTheByteReportType()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREPolicyRegister", "Agency,Branch,Channel,Groups,Holders,Insurers,Products,StartDate,EndDate,ReportType,Page,Size,PolicyNumbers,Criteria,Statuses,WhereCF",
				(MITemps + "|TempProductTable|TempPolicyNumber|TempPolicyStatusTable").Split('|')) + "; SELECT 5 AS Total");

			DataSet result = new PolicyRegisterMI(dataLib).ProcessReportData(MIParameters("WhereClause", "Holder = 'D''Souza'", "ReportType", (byte)2,
				"TempProductTable", Host.View(80, 81), "TempPolicyStatusTable", Host.View(5, 9)));

			Assert.Equal("REPolicyRegisterData", result.DataSetName);
			// Dates go as dd/MMM/yyyy (01/Apr/2024); then ReportType 2, PageNumber 2, PageSize 20,
			// the policy number table, WhereClause, the status table and WhereClauseCF; the nine
			// ID groups follow the echo's table order.
			Assert.Equal("#TempAgencyTable|#TempSaleChnlBranchTable|#TempSalesChannelTable|#TempGrouTable|#TempCustomerTable|#TempInsurerTable|#TempProductTable|01/Apr/2024|30/Apr/2024"
				+ "|2|2|20|#TempPolicyNumber|Holder = 'D''Souza'|#TempPolicyStatusTable|Sum > 0|9,11;10,20;3,4;5,6;7,8;40,41;80,81;70,71;5,9", Host.Line(result.Tables["REPolicyRegisterData"]));
			Assert.Equal("5", Host.Line(result.Tables["TotalRowCount"]));
		}

		[Fact]
		public void PremiumDepositRegisterSendsSevenTempTablesPagingAndOrder()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREPremiumDepositRegister", "Agency,Branch,Channel,Groups,Holders,Insurers,StartDate,EndDate,PolicyNumbers,Page,Size,OrderBy,WhereCF",
				(MITemps + "|TempPolicyNumber").Split('|')) + "; SELECT 1 AS Total");

			// WhereClauseCF appears twice; the expected line holds the later value.
			DataSet result = new PremiumDepositRegisterMI(dataLib).ProcessReportData(MIParameters("OrderByClause", "DueDate", "WhereClauseCF", "Holder = 'D''Souza'"));

			Assert.Equal("REPremiumDepositRegisterDataSet", result.DataSetName);
			Assert.Equal("#TempAgencyTable|#TempSaleChnlBranchTable|#TempSalesChannelTable|#TempGrouTable|#TempCustomerTable|#TempInsurerTable|01/Apr/2024|30/Apr/2024|#TempPolicyNumber"
				+ "|2|20|DueDate|Holder = 'D''Souza'|9,11;10,20;3,4;5,6;7,8;40,41;70,71", Host.Line(result.Tables["REPremiumDepositRegisterData"]));
			Assert.Equal("1", Host.Line(result.Tables["TotalRowCount"]));
		}

		[Fact]
		public void PremiumDueSendsTheChosenPolicyStatuses()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREPremiumDue", "Agency,Branch,Channel,Groups,Holders,Insurers,PolicyNumbers,FromDate,ToDate,Statuses,ByStatus,Page,Size,WhereCF,MonthlyMode",
				(MITemps + "|TempPolicyNumber").Split('|')) + "; SELECT 2 AS Total");

			DataSet result = new PremiumDueMI(dataLib).ProcessReportData(MIParameters("TempPolicyStatus", Host.View(1, 2), "IncludeRecord", false, "IncludeLapsed", false,
				"MonthlyMode", "1", "Intimation", false));

			Assert.Equal("REPremDueDataSet", result.DataSetName);
			// The chosen statuses 1 and 2 arrive as the text 1,2 with ByStatus True; MonthlyMode 1
			// comes last before the IDs.
			Assert.Equal("#TempAgencyTable|#TempSaleChnlBranchTable|#TempSalesChannelTable|#TempGrouTable|#TempCustomerTable|#TempInsurerTable|#TempPolicyNumber|01/Apr/2024|30/Apr/2024"
				+ "|1,2|True|2|20|Sum > 0|1|9,11;10,20;3,4;5,6;7,8;40,41;70,71", Host.Line(result.Tables["REPremDueData"]));
			Assert.Equal("2", Host.Line(result.Tables["TotalRowCount"]));
		}

		[Fact]
		public void PremiumDueStatusListDefaultsAndAddsRecordAndLapsed()
		{
			// Nine parameters @a to @i take the first nine arguments, so @Statuses and @ByStatus
			// receive the tenth and eleventh.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spREPremiumDue @a, @b, @c, @d, @e, @f, @g, @h, @i, @Statuses, @ByStatus AS SELECT @Statuses, @ByStatus; SELECT 0");
			PremiumDueMI report = new PremiumDueMI(dataLib);

			DataSet none = report.ProcessReportData(MIParameters("IncludeRecord", true, "IncludeLapsed", true, "Intimation", false));
			DataSet empty = report.ProcessReportData(MIParameters("TempPolicyStatus", Host.View(), "IncludeRecord", false, "IncludeLapsed", true, "Intimation", false));

			// With no status view the list is the default 9,7,6,5,3, plus 8 for IncludeRecord and
			// 4 for IncludeLapsed; an empty view with only IncludeLapsed gives 9,7,6,5,3,4.
			// ByStatus is False in both.
			Assert.Equal("9,7,6,5,3,8,4|False", Host.Line(none.Tables[0]));
			Assert.Equal("9,7,6,5,3,4|False", Host.Line(empty.Tables[0]));
		}

		[Fact]
		public void PremiumOutstandingAddsThePremiumScheduleAsTheThirdTable()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREPremiumOutstanding", "Agency,Branch,Channel,Groups,Holders,Insurers,PolicyNumbers,FromDate,ToDate,Statuses,ByStatus,Page,Size,InsureID,Type,WhereCF",
				(MITemps + "|TempPolicyNumber").Split('|')) + "; SELECT 3 AS Total",
				Host.Echo("spREPremiumOutstandingPremSche", "Agency,Branch,Channel,Groups,Holders,Insurers,FromDate,ToDate"));

			DataSet result = new PremiumOutstandingMI(dataLib).ProcessReportData(MIParameters("InsureID", 40, "Type", 1, "RecordOnlyPolicy", true, "LapsedPolicy", false,
				"Intimation", false));

			// RecordOnlyPolicy adds 8 to the default statuses; InsureID 40 and Type 1 come after
			// paging.
			Assert.Equal("#TempAgencyTable|#TempSaleChnlBranchTable|#TempSalesChannelTable|#TempGrouTable|#TempCustomerTable|#TempInsurerTable|#TempPolicyNumber|01/Apr/2024|30/Apr/2024"
				+ "|9,7,6,5,3,8|False|2|20|40|1|Sum > 0|9,11;10,20;3,4;5,6;7,8;40,41;70,71", Host.Line(result.Tables["REPremOutstandingData"]));
			Assert.Equal("3", Host.Line(result.Tables["TotalRowCount"]));
			// The third table comes from the premium schedule procedure, which gets the six shared
			// temp names and the dates.
			Assert.Equal("#TempAgencyTable|#TempSaleChnlBranchTable|#TempSalesChannelTable|#TempGrouTable|#TempCustomerTable|#TempInsurerTable|01/Apr/2024|30/Apr/2024",
				Host.Line(result.Tables[2]));
			Assert.Equal("PremiumSchedule", result.Tables[2].TableName);

			DataSet empty = new PremiumOutstandingMI(dataLib).ProcessReportData(MIParameters("InsureID", 40, "Type", 1, "RecordOnlyPolicy", false, "LapsedPolicy", false,
				"Intimation", false, "TempPolicyStatus", Host.View()));
			// An empty status view with neither flag set leaves the default list 9,7,6,5,3.
			Assert.Equal("9,7,6,5,3", empty.Tables["REPremOutstandingData"].Rows[0]["Statuses"]);
		}

		[Fact]
		public void AnnuityStatementSendsItsFiltersAndWritesTheLetterParagraphs()
		{
			DataLib dataLib = Host.Seeded(Letters, Host.Echo("spREAnnuityStatement", "Agency,Branch,Channel,Groups,Holders,Insurers,AnnuityNumbers,StartDate,EndDate,FromDashBoard,Page,Size,WhereCF",
				(MITemps + "|TempPolicyNumber").Split('|')) + "; SELECT 4 AS Total");
			ProcessParameters parameters = MIParameters("CallFromDashBoard", "true", "IsIntimation", true, "WhereClauseCF", "Holder = 'D''Souza'");

			DataSet result = new AnnuityStatementMI(dataLib).ProcessReportData(parameters);

			Assert.Equal("REAnnuityStatementDataSet", result.DataSetName);
			// CallFromDashBoard's text true arrives as True, and the later WhereClauseCF is the
			// one sent.
			Assert.Equal("#TempAgencyTable|#TempSaleChnlBranchTable|#TempSalesChannelTable|#TempGrouTable|#TempCustomerTable|#TempInsurerTable|#TempPolicyNumber|01/Apr/2024|30/Apr/2024"
				+ "|True|2|20|Holder = 'D''Souza'|9,11;10,20;3,4;5,6;7,8;40,41;70,71", Host.Line(result.Tables["REAnnuityStatementData"]));
			Assert.Equal("4", Host.Line(result.Tables["TotalRowCount"]));
			// IsIntimation true writes IntiID 16's F paragraphs back into the same parameters.
			Assert.Equal("Your annuity|Regards", parameters.Item("ParagraphBefore").Value + "|" + parameters.Item("ParagraphAfter").Value);
		}
	}
}
