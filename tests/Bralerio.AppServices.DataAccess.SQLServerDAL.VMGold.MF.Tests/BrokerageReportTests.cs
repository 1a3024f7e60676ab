/*
 * Runs the upfront brokerage and commission payable reports against a seeded in-memory database
 * and checks what reaches their procedures and what comes back. Each test seeds procedures, often
 * Host.Echo ones whose single row repeats the arguments and then the IDs held in the named temp
 * tables. It then calls ProcessReportData with name/value pairs and compares the Host.Line text of
 * the named result tables. Filter lists go in as DataViews of LookUpID, so the trailing Temp
 * column shows each view became a temp table of the expected name.
 */
using System.Data;
using System.Globalization;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>Upfront brokerage earnings, outstanding, payable and receivable; the commission payable statement.</summary>
	public class BrokerageReportTests
	{
		/// <summary>
		/// Pairs in more follow the shared ones, so a test adds ReportType without repeating the
		/// rest; each view holds a distinct ID pair for the echo's Temp column.
		/// </summary>
		private static ProcessParameters EarningsParameters(params object[] more)
		{
			object[] items = { "startDate", "2024-04-01", "endDate", "2024-04-30", "orderBy", "A", "TempDistributor", Host.View(1, 2),
				"TempBranches", Host.View(10, 20), "TempSalesChannel", Host.View(3, 4), "TempPrincipalBroker", Host.View(5, 6), "TempFundClass", Host.View(12, 13),
				"TempScheme", Host.View(14, 15), "TempCustomer", Host.View(7, 8), "getSummary", 1, "ARNNumb", "ARN-1", "OnBasis", 0, "currentPage", 2, "pageSize", 25,
				"filtCondition", "x > 1" };
			return Host.Params(items.Concat(more).ToArray());
		}

		[Fact]
		public void UpfrontEarningsCallsItsProcedureWithNamedParameters()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREUBEarnings", "getSummaryAlso,startDate,endDate,orderBy,ARN,filtCondition,currentPage,pageSize,OnBasis",
				"TempDistributor", "TempBranches", "TempSalesChannel", "TempPrincipalBroker", "TempFundClass", "TempScheme", "TempCustomer"));

			DataSet result = new UBEarningsMaster(dataLib).ProcessReportData(EarningsParameters());

			Assert.Single(result.Tables);
			// Traced: getSummary 1 arrives as getSummaryAlso and ARNNumb's ARN-1 as ARN, then
			// filtCondition, paging and OnBasis 0; the Temp part lists the seven views' IDs in the
			// echo's table order, so each view filled a temp table of its own parameter name.
			Assert.Equal("1|2024-04-01|2024-04-30|A|ARN-1|x > 1|2|25|0|1,2;10,20;3,4;5,6;12,13;14,15;7,8", Host.Line(result.Tables["REUBEarningsTable"]));
		}

		[Fact]
		public void UpfrontEarningsForExcelUsesTheExcelProcedureAndNamesTheSummary()
		{
			// Only the Excel procedure is seeded, and it returns two result sets, so the test sees
			// both which procedure is called and how each set is named.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spREUBEarningsExcel @startDate, @endDate AS SELECT @startDate AS Detail; SELECT @endDate AS Summary");

			DataSet result = new UBEarningsMaster(dataLib).ProcessReportData(EarningsParameters("ReportType", "Excel"));

			Assert.Equal("2024-04-01", Host.Line(result.Tables["REUBEarningsTable"]));
			Assert.Equal("2024-04-30", Host.Line(result.Tables["REUBEarningsSummaryTable"]));
		}

		[Fact]
		public void UpfrontOutstandingNamesTheCountAndThePage()
		{
			// The procedure reads #TempAMC and #TempPrincipalBroker though the parameters are
			// TempAMCTable and TempPrincipalBrokerTable, so the report's temp names are checked
			// too; the cross join gives one row per AMC with broker 5.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spREUBOutstandingpaging @startDate, @endDate, @outSourceType, @distID, @offerer, @PageNumber, @PageSize, @IsTotalRecord, @ISPaging AS "
				+ "SELECT COUNT(*) AS Total FROM #TempAMC; "
				+ "SELECT a.LookUpID AS AMC, b.LookUpID AS Broker, @startDate, @endDate, @outSourceType, @distID, @offerer, @PageNumber, @PageSize, @IsTotalRecord, @ISPaging "
				+ "FROM #TempAMC a, #TempPrincipalBroker b ORDER BY a.LookUpID");

			DataSet result = new UBOutstandingMaster(dataLib).ProcessReportData(Host.Params("StartDate", "2024-04-01", "EndDate", "2024-04-30", "outSourcingType", "I",
				"offerer", 9, "distID", 12, "PageNumber", 1, "PageSize", 50, "IsTotalRecord", 1, "ISPaging", 1, "TempAMCTable", Host.View(30, 31), "TempPrincipalBrokerTable", Host.View(5)));

			Assert.Equal("2", Host.Line(result.Tables["REOutstandingTableCount"]));
			// Rows for AMC 30 and 31; I, 12 and 9 appear in the procedure's order @outSourceType,
			// @distID, @offerer, not in the order the parameters were given.
			Assert.Equal("30|5|2024-04-01|2024-04-30|I|12|9|1|50|1|1/31|5|2024-04-01|2024-04-30|I|12|9|1|50|1|1", Host.Line(result.Tables["UBOutstandingDataSet"]));
		}

		[Fact]
		public void UpfrontBrokeragePayableMakesATempTableForAnEmptyView()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREUpfrontBrokeragePayable", "Branch,Agency,Scheme,StartDate,EndDate,OrderBy", "TempBranchTable", "TempAgencyTable", "TempSchemeTable"));

			DataSet result = new UpfrontBrokeragePayableMaster(dataLib).ProcessReportData(Host.Params("StartDate", "2024-04-01", "EndDate", "2024-04-30",
				"TempBranchTable", Host.View(10, 20), "TempAgencyTable", Host.View(), "TempSchemeTable", Host.View(12, 13), "OrderBy", "Amount"));

			Assert.Equal("REUpfrontBrokeragePayableDataset", result.DataSetName);
			// The first three values are the temp names with '#'; the empty middle of 10,20;;12,13
			// is COALESCE over the empty #TempAgencyTable, which must still exist for the echo's
			// SELECT to run.
			Assert.Equal("#TempBranchTable|#TempAgencyTable|#TempSchemeTable|2024-04-01|2024-04-30|Amount|10,20;;12,13", Host.Line(result.Tables["REUpfrontBrokeragePayableTable"]));
		}

		[Fact]
		public void UpfrontBrokerageReceivableSendsTempTablesAndDates()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREUpfrontBrokerageReceivable", "Branch,Agency,Scheme,StartDate,EndDate", "TempBranchTable", "TempAgencyTable", "TempSchemeTable"));

			DataSet result = new UpfrontBrokerageReceivableMaster(dataLib).ProcessReportData(Host.Params("StartDate", "2024-04-01", "EndDate", "2024-04-30",
				"TempBranchTable", Host.View(10, 20), "TempAgencyTable", Host.View(9, 11), "TempSchemeTable", Host.View(12, 13)));

			Assert.Equal("REUpfrontBrokerageReceivableDataset", result.DataSetName);
			Assert.Equal("#TempBranchTable|#TempAgencyTable|#TempSchemeTable|2024-04-01|2024-04-30|10,20;9,11;12,13", Host.Line(result.Tables["REUpfrontBrokerageReceivableTable"]));
		}

		private const string PayableStatement = "CREATE TABLE UXUpfrontStmt (TranID INT, FundID INT, SaleChanID INT, TranTypeID INT, TranDate TEXT, AmountInvested REAL, TranLoadAmou REAL, SpecBrokPerc REAL, SpecBrokAmou REAL);"
			+ "CREATE TABLE UXUpfrontRate (FundID INT, TranTypeID INT, CalcOn INT, BrokRate REAL)\nGO\n"
			+ "CREATE PROCEDURE spREUpfrontPayableStatement @startDate, @endDate, @orderBy, @sql AS "
			+ "SELECT TranID, FundID, SaleChanID, TranTypeID, TranDate, AmountInvested, TranLoadAmou, SpecBrokPerc, SpecBrokAmou, 0.0 AS BrokRate, 0.0 AS BrokAmount FROM UXUpfrontStmt "
			+ "WHERE TranDate BETWEEN @startDate AND @endDate AND SaleChanID IN (SELECT LookUpID FROM #TempSalesChannel) AND FundID IN (SELECT LookUpID FROM #TempFund) ORDER BY TranID\nGO\n"
			+ "CREATE PROCEDURE spGetUpfrontPayableRate @FundID, @SaleChanID, @TranTypeID, @TranDate, @Amount, @Load, @Level AS "
			+ "SELECT FundID, TranTypeID, CalcOn, BrokRate FROM UXUpfrontRate WHERE FundID IN (@FundID, 0) AND @Level = 0 ORDER BY rowid";

		private static DataTable PayableStatementFor(string rows, string rates)
		{
			DataLib dataLib = Host.Seeded(PayableStatement, "INSERT INTO UXUpfrontStmt VALUES " + rows + "; INSERT INTO UXUpfrontRate VALUES " + rates);
			return new UpfrontPayableStatementMaster(dataLib).ProcessReportData(Host.Params("ShowSpecBrokRecords", false, "StartDate", "2024-04-01", "EndDate", "2024-04-30",
				"TempSalesChannel", Host.View(3), "TempAMC", Host.View(30), "TempFund", Host.View(1, 2), "OrderBy", "TranID")).Tables["UBPayableStmt"];
		}

		[Fact]
		public void UpfrontPayableStatementKeepsSpecialRatesAndComputesTheOthers()
		{
			// Row 1 has a special rate of 1.5 and amount 15, row 2 none, and row 3 is on channel
			// 4; the one rule gives fund 1, type 1 a rate of 2.0.
			DataTable statement = PayableStatementFor("(1, 1, 3, 1, '2024-04-05', 1000, 50, 1.5, 15), (2, 1, 3, 1, '2024-04-06', 2000, 0, 0, 0), (3, 1, 4, 1, '2024-04-07', 9, 0, 0, 0)",
				"(1, 1, 1, 2.0)");

			// Row 1 keeps its special 1.5 and 15.0; row 2 gets 2.0 and 2000 × 2.0 / 100 = 40.0;
			// row 3 falls outside #TempSalesChannel.
			Assert.Equal(new object[] { 1.5, 15.0, 2.0, 40.0 }, new[] { statement.Rows[0]["BrokRate"], statement.Rows[0]["BrokAmount"], statement.Rows[1]["BrokRate"], statement.Rows[1]["BrokAmount"] });
			Assert.Equal(2, statement.Rows.Count);

			CultureInfo culture = CultureInfo.CurrentCulture;
			// Repeats the computation under en-ZA, restoring the caller's culture in finally so
			// later code on the thread is unaffected; 1000.5 × 2.0 / 100 = 20.01.
			CultureInfo.CurrentCulture = new CultureInfo("en-ZA");
			try
			{
				Assert.Equal(20.01, PayableStatementFor("(1, 1, 3, 1, '2024-04-05', 1000.5, 50, 0, 0)", "(1, 1, 1, 2.0)").Rows[0]["BrokAmount"]);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void UpfrontPayableStatementPrefersTheFundRuleAndNetsTheLoadWhenCalcOnIsTwo()
		{
			// Fund 1 has rules for types 2, 1 and 5 in that order, then a fund 0 rule for type 1
			// with CalcOn 2; fund 2 has only that fund 0 rule.
			DataTable statement = PayableStatementFor("(1, 1, 3, 1, '2024-04-05', 1000, 50, 0, 0), (2, 2, 3, 1, '2024-04-06', 1000, 50, 0, 0)",
				"(1, 2, 1, 3.0), (1, 1, 1, 2.0), (1, 5, 1, 4.0), (0, 1, 2, 1.0)");

			// Transaction 1 takes its fund's type 1 rule over the earlier type 2 row and the fund
			// 0 rule: 2.0 on 1000 gives 20.
			Assert.Equal("2|20|1000", string.Join("|", statement.Rows[0]["BrokRate"], statement.Rows[0]["BrokAmount"], statement.Rows[0]["AmountInvested"]));
			// CalcOn 2 nets the load: 1000 − 50 = 950 replaces AmountInvested, and 1.0 on 950
			// gives 9.5.
			Assert.Equal("1|9.5|950", string.Join("|", statement.Rows[1]["BrokRate"], statement.Rows[1]["BrokAmount"], statement.Rows[1]["AmountInvested"]));
		}

		/// <summary>
		/// Rows come back only when the three temp tables hold six IDs, two each as passed here,
		/// and with no ORDER BY they keep insertion order.
		/// </summary>
		private const string CommissionStatement = "CREATE TABLE UXCommission (CommDate TEXT, Amount REAL); INSERT INTO UXCommission VALUES ('2024-04-20', 10), ('2024-04-05', 20), ('2024-05-02', 30)\nGO\n"
			+ "CREATE PROCEDURE spRECommissionPayableStatement @fromDate, @toDate AS SELECT CommDate, Amount FROM UXCommission WHERE CommDate BETWEEN @fromDate AND @toDate "
			+ "AND (SELECT COUNT(*) FROM #TempSalesChannel) + (SELECT COUNT(*) FROM #TempInsurer) + (SELECT COUNT(*) FROM #TempProduct) = 6";

		private static DataSet CommissionStatementFor(DataLib dataLib, string fromDate, string toDate)
		{
			return new CommissionPayableStmtMasterMI(dataLib).ProcessReportData(Host.Params("FromDate", fromDate, "ToDate", toDate,
				"TempSalesChannel", Host.View(3, 4), "TempInsurer", Host.View(40, 41), "TempProduct", Host.View(80, 81)));
		}

		[Fact]
		public void CommissionPayableStatementAddsTheDirectRatesOfItsDateRange()
		{
			DataSet result = CommissionStatementFor(Host.Seeded(CommissionStatement, Host.Echo("spGetCommissionDirectRates", "MinDate,MaxDate")), "2024-04-01", "2024-04-30");

			Assert.Equal("2024-04-20|10/2024-04-05|20", Host.Line(result.Tables["CommPayaStmt"]));
			// The rates call got the statement's earliest and latest CommDate, 5 and 20 April, not
			// the requested range of 1 to 30 April.
			Assert.Equal("05/04/2024|20/04/2024", Host.Line(result.Tables[1]));
		}

		[Fact]
		public void AnEmptyCommissionPayableStatementAsksNoRates()
		{
			// January 2025 has no rows and no rates procedure is seeded; one empty table shows no
			// rates were asked for.
			DataSet result = CommissionStatementFor(Host.Seeded(CommissionStatement), "2025-01-01", "2025-01-31");

			Assert.Equal(0, ((DataTable)Assert.Single(result.Tables)).Rows.Count);
		}
	}
}
