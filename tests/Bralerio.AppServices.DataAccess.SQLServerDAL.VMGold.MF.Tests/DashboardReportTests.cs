/*
 * Runs the dashboard reports against a seeded in-memory database and checks which procedure each
 * one calls and what it receives. Most procedures select their own arguments, so Host.Line of the
 * result traces each input to its parameter; the AUM ones also read temp tables made from the
 * DataView filters. Two tests reuse one report object for two calls, so each call's outcome comes
 * from its own parameters.
 */
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>The RE dashboard's AUM growth, AUM, broker change and CRM group data.</summary>
	public class DashboardReportTests
	{
		[Fact]
		public void AUMGrowthSendsMonthYearAndDistributor()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("uspAUMGrowthReportData", "month,year,distID"));

			DataSet result = new AUMGrowthReportMaster(dataLib).ProcessReportData(Host.Params("month", "4", "year", "2024", "DistID", 12));

			Assert.Equal("AUMGrowthReportData", result.DataSetName);
			Assert.Equal("4|2024|12", Host.Line(result.Tables["AUMGrowthReportTable"]));
		}

		[Fact]
		public void AUMComparisonImportsFirstThenPages()
		{
			// The import procedure adds a row to UXAUMImport and the paging one reports the row
			// count first, so Imported = 1 shows the import ran before the page was read.
			DataLib dataLib = Host.Seeded("CREATE TABLE UXAUMImport (Done INT)",
				"CREATE PROCEDURE spImportDataUpdateAUMFundFolio AS INSERT INTO UXAUMImport VALUES (1)",
				"CREATE PROCEDURE spREAUMCompPaging @misMatch, @pageSize, @page, @tolerance, @filter, @distID, @sortColumn, @sortOrder, @zero, @wmOnly, @dateType, @reprocess, @export AS "
				+ "SELECT (SELECT COUNT(*) FROM UXAUMImport) AS Imported, @misMatch, @pageSize, @page, @tolerance, @filter, @distID, @sortColumn, @sortOrder, @zero, @wmOnly, @dateType, @reprocess, @export");

			DataSet result = new AumMaster(dataLib).ProcessReportData(Host.Params("IsAUMComp", true, "IsFoliMisMatch", 1, "CurrentPage", 2, "PageSize", 25, "Tolerance", 5,
				"filtCondition", "Holder = 'D''Souza'", "DistID", 12, "sortColumn", "Folio", "SortOrder", "DESC", "showWMFolioOnly", 1, "ComparisonDateType", 2, "ReprocessData", 0, "IsExport", 1));

			// Traced: misMatch 1, then pageSize 25 before page 2 in the procedure's order,
			// tolerance 5, the filter with its doubled quote intact, distID 12, Folio, DESC, 0 for
			// @zero, which no input names, then 1, 2, 0 and 1.
			Assert.Equal("1|1|25|2|5|Holder = 'D''Souza'|12|Folio|DESC|0|1|2|0|1", Host.Line(result.Tables[0]));
		}

		/// <summary>
		/// TranDateUpTo is the text Null and ISDPA is null; pairs in more follow, so a test can add
		/// NavDateUpTo or FundCateID.
		/// </summary>
		private static ProcessParameters AumParameters(params object[] more)
		{
			object[] items = { "ISDPA", null, "TempCustomerTable", Host.View(7, 8), "TempFundTable", Host.View(1, 2), "TempSalesChannelTable", Host.View(3, 4),
				"TempBranchTable", Host.View(10, 20), "TempDistributorTable", Host.View(5, 6), "TranDateUpTo", "Null", "CurrentPage", 1, "PageSize", 20, "ISPaging", 1,
				"OrderBy", "Fund", "WhereClause", "Holder = 'D''Souza'" };
			return Host.Params(items.Concat(more).ToArray());
		}

		[Fact]
		public void AUMWithANavDateTakesEachFundsLatestNavUpToThatDate()
		{
			// Fund 1 has NAVs on 28 and 29 March and 2 April. The procedure reads #TempNavUpToData
			// joined to #TempFund and returns rows only when the customer, channel, branch and
			// distributor temp tables hold eight IDs, two each.
			DataLib dataLib = Host.Seeded("CREATE TABLE UXNavMast (FundID INT, NavDate TEXT, Nav REAL); INSERT INTO UXNavMast VALUES "
				+ "(1, '2024-03-28', 10.5), (1, '2024-03-29', 11), (1, '2024-04-02', 12), (2, '2024-03-27', 20), (3, '2024-03-29', 30)",
				"CREATE PROCEDURE spREAUMPaging @page, @pageSize, @paging, @orderBy, @tranDate, @navDate, @where AS "
				+ "SELECT n.FundID, n.NavDate, n.Nav, @page, @pageSize, @paging, @orderBy, @tranDate, @navDate, @where FROM #TempNavUpToData n JOIN #TempFund f ON f.LookUpID = n.FundID "
				+ "WHERE (SELECT COUNT(*) FROM #TempCustomers) + (SELECT COUNT(*) FROM #TempSalesChannel) + (SELECT COUNT(*) FROM #TempBranch) + (SELECT COUNT(*) FROM #TempDistributor) = 8 ORDER BY n.FundID");

			DataSet result = new AumMaster(dataLib).ProcessReportData(AumParameters("NavDateUpTo", "2024-03-31"));

			// Fund 1 gets its 29 March NAV of 11, as 2 April is past the date; fund 3 drops out of
			// the #TempFund join; the Null TranDateUpTo arrives as 1/2/1900.
			Assert.Equal("1|2024-03-29|11|1|20|1|Fund|1/2/1900|2024-03-31|Holder = 'D''Souza'/2|2024-03-27|20|1|20|1|Fund|1/2/1900|2024-03-31|Holder = 'D''Souza'",
				Host.Line(result.Tables["REAUMData"]));
		}

		[Fact]
		public void AUMWithoutANavDateDropsTheNavTableAndSendsTheFundCategory()
		{
			// NavTables counts a temp table named #TempNavUpToData, so 0 shows none exists when no
			// NAV date is given.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spREAUMPaging @page, @pageSize, @paging, @orderBy, @tranDate, @navDate, @fundCategory AS "
				+ "SELECT @tranDate, @navDate, @fundCategory, (SELECT COUNT(*) FROM sqlite_temp_master WHERE name = '#TempNavUpToData') AS NavTables");

			DataSet result = new AumMaster(dataLib).ProcessReportData(AumParameters("NavDateUpTo", null, "TranDateUpTo", "2024-03-31", "FundCateID", 4));

			// TranDateUpTo passes through, the null NavDateUpTo comes out empty, and FundCateID 4
			// arrives as the category.
			Assert.Equal("2024-03-31||4|0", Host.Line(result.Tables["REAUMData"]));
		}

		[Fact]
		public void AUMForDPAPicksTheProcedureByGrouping()
		{
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE SPREDPAAUMPaging @RowFrom, @RowTo AS SELECT 'member' AS Grouping, @RowFrom, @RowTo",
				"CREATE PROCEDURE SPREDPAAUMBYGrouPaging @OrderBy, @GoupBy, @SearchValue AS SELECT 'group' AS Grouping, @OrderBy, @GoupBy, @SearchValue");
			AumMaster report = new AumMaster(dataLib);

			// The two calls differ in GoupBy, MembID here and GrouID below, and each lands on a
			// different procedure.
			DataSet byMember = report.ProcessReportData(Host.Params("ISDPA", 1, "OrderBy", "Null", "GoupBy", "MembID", "RowFrom", 11, "RowTo", null));
			DataSet byGroup = report.ProcessReportData(Host.Params("ISDPA", 1, "OrderBy", "AUM", "GoupBy", "GrouID", "RowFrom", 1, "RowTo", 10, "SearchValue", "Rao"));

			// The null RowTo arrives as 0.
			Assert.Equal("member|11|0", Host.Line(byMember.Tables["REAUMData"]));
			Assert.Equal("group|AUM|GrouID|Rao", Host.Line(byGroup.Tables["REAUMData"]));
		}

		[Fact]
		public void BrokerChangeSendsPagingSortDatesRegistrarAndARN()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spGetBrokChanReport", "currentPage,pageSize,OrderBy,ISExcel,FromDate,ToDate,RegiID,ARN"));

			DataSet result = new BrokerChangeMaster(dataLib).ProcessReportData(Host.Params("currentPage", 1, "pageSize", 20, "SortBy", "Folio", "ISExcel", false,
				"FromDate", "2024-04-01", "ToDate", "2024-04-30", "RegiID", "4", "ARN", "ARN-1"));

			// SortBy arrives as OrderBy and ISExcel false as 0.
			Assert.Equal("1|20|Folio|0|2024-04-01|2024-04-30|4|ARN-1", Host.Line(result.Tables["BrokChanTable"]));
		}

		[Fact]
		public void CRMGroupDataSendsIsCustomerDeskOnlyWhenItIsOne()
		{
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spGroupDataForCRM @RowFrom, @RowTo, @SearchValue, @IsCustomerDesk AS SELECT @RowFrom, @RowTo, @SearchValue,"
				+ " CASE WHEN @IsCustomerDesk = 1 THEN 'desk' ELSE 'all' END");
			WealthMagicCRMMaster report = new WealthMagicCRMMaster(dataLib);

			DataSet desk = report.ProcessReportData(Host.Params("IsCustomerDesk", 1, "RowFrom", 1, "RowTo", 10, "SearchValue", "Rao"));
			DataSet other = report.ProcessReportData(Host.Params("IsCustomerDesk", 0, "RowFrom", 5, "RowTo", null, "SearchValue", null));

			Assert.Equal("1|10|Rao|desk", Host.Line(desk.Tables[0]));
			// IsCustomerDesk 0 yields all; the null RowTo arrives as 0 and the null SearchValue as
			// empty.
			Assert.Equal("5|0||all", Host.Line(other.Tables[0]));
		}
	}
}
