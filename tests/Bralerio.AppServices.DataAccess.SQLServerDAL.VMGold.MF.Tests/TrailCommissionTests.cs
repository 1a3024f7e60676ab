/*
 * Checks the trail commission, trail earnings and trail payable masters. These tests cover the
 * main report of each master and the extra methods reached through ProcessReportDataEx by name:
 * GetDailyNAV, GetInwardOutwardData and GetCommissionRate. The commission and payable masters
 * share method names but call different procedures. Seeded SQL fragments such as Units are
 * appended to procedure names so that both masters are checked against the same body.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>Trail commission, its earnings and the trail payable statement.</summary>
	public class TrailCommissionTests
	{
		[Fact]
		public void TrailCommissionSendsTheDatesStraightAfterTheName()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spRETrailCommission", "StartDate,EndDate", "TempDistributor", "TempBranches", "TempSalesChannel", "TempPrincipalBroker", "TempScheme"));

			DataSet result = new TrailCommissionMaster(dataLib).ProcessReportData(Host.Params("startDate", "2024-04-01", "endDate", "2024-04-30", "orderBy", "Fund",
				"TempDistributor", Host.View(1, 2), "TempBranches", Host.View(10, 20), "TempSalesChannel", Host.View(3, 4), "TempPrincipalBroker", Host.View(5, 6), "TempScheme", Host.View(12, 13)));

			Assert.Equal("RETrailCommissionDataset", result.DataSetName);
			// Only the dates are sent; orderBy is dropped, and after the dates come the IDs of the
			// five temp tables.
			Assert.Equal("2024-04-01|2024-04-30|1,2;10,20;3,4;5,6;12,13", Host.Line(result.Tables["RETrailCommissionTable"]));
		}

		[Fact]
		public void DailyNavsOfAFundForTrailCommissionAndTrailPayable()
		{
			// One NAV row falls before the range and another belongs to fund 2, so both should be
			// filtered out.
			DataLib dataLib = Host.Seeded("CREATE TABLE UXNavMast (FundID INT, NavDate TEXT, Nav REAL); INSERT INTO UXNavMast VALUES (1, '2024-03-31', 9), (1, '2024-04-02', 10), (2, '2024-04-02', 20), (1, '2024-04-03', 11)",
				"CREATE PROCEDURE spGetDailyNAV @fundID, @startDate, @endDate AS SELECT NavDate, Nav FROM UXNavMast WHERE FundID = @fundID AND NavDate BETWEEN @startDate AND @endDate ORDER BY NavDate");
			ProcessParameters parameters = Host.Params("startDate", "2024-04-01", "endDate", "2024-04-30", "fundID", "1");

			// Both masters call spGetDailyNAV with the same parameters.
			DataSet commission = new TrailCommissionMaster(dataLib).ProcessReportDataEx(parameters, "GetDailyNAV");
			DataSet payable = new TrailPayableStatementMaster(dataLib).ProcessReportDataEx(parameters, "GetDailyNAV");

			Assert.Equal("dailyNAVData", commission.DataSetName);
			// Only fund 1 rows inside the range remain, in date order: NAV 10 and then NAV 11.
			Assert.Equal("2024-04-02|10/2024-04-03|11", Host.Line(commission.Tables["dailyNAV1Table"]));
			Assert.Equal("2024-04-02|10/2024-04-03|11", Host.Line(payable.Tables["dailyNAV1Table"]));
		}

		/// <summary>
		/// This object is shared by two tests and is only read.
		/// </summary>
		private static readonly ProcessParameters InwardOutward = Host.Params("startDate", "2024-04-01", "endDate", "2024-04-30", "fundId", "12", "foliId", "F-9", "amcId", "30");

		/// <summary>
		/// This procedure body is appended to a procedure name; its first result set is the inward
		/// units and its second is the outward units.
		/// </summary>
		private const string Units = " @folio, @amc, @fund, @startDate, @endDate AS SELECT @folio AS Folio, @amc AS AMC, @fund AS Fund, 'in' AS Way; SELECT @startDate, @endDate, 'out' AS Way";

		[Fact]
		public void TrailCommissionInwardOutwardUnitsComeAsTwoTables()
		{
			DataSet result = new TrailCommissionMaster(Host.Seeded("CREATE PROCEDURE spRETrailInwardOutwardUnits" + Units)).ProcessReportDataEx(InwardOutward, "GetInwardOutwardData");

			// The first set becomes InwardUnitsTable and the second becomes OutwardUnitsTable.
			Assert.Equal("F-9|30|12|in", Host.Line(result.Tables["InwardUnitsTable"]));
			Assert.Equal("2024-04-01|2024-04-30|out", Host.Line(result.Tables["OutwardUnitsTable"]));
		}

		[Fact]
		public void TrailPayableInwardOutwardUnitsComeAsTwoTables()
		{
			DataSet result = new TrailPayableStatementMaster(Host.Seeded("CREATE PROCEDURE spRETrailPayableInwardOutwardUnits" + Units)).ProcessReportDataEx(InwardOutward, "GetInwardOutwardData");

			Assert.Equal("F-9|30|12|in", Host.Line(result.Tables["InwardUnitsTable"]));
			Assert.Equal("2024-04-01|2024-04-30|out", Host.Line(result.Tables["OutwardUnitsTable"]));
		}

		[Fact]
		public void TrailCommissionRateSendsFundOfferSalesChannelTypeDaysAndDate()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spGetTrailCommissionRate", "fundID,offerID,saleChanID,tranTypeID,unitDays,tranDate"));

			// The offerer value 3 is sent as saleChanID and offeID 8 is sent as offerID.
			DataSet result = new TrailCommissionMaster(dataLib).ProcessReportDataEx(Host.Params("fundId", 12, "offerer", 3, "offeID", 8, "tranTypeID", 1, "unitDays", 365,
				"tranDate", "2024-04-05"), "GetCommissionRate");

			// The order is fund, offer, sales channel, transaction type, days and date.
			Assert.Equal("12|8|3|1|365|2024-04-05", Host.Line(result.Tables[0]));
		}

		[Fact]
		public void TrailPayableRateSendsFundSalesChannelTypeDaysAndDate()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spGetTrailPayableRate", "fundID,saleChanID,tranTypeID,unitDays,tranDate"));

			DataSet result = new TrailPayableStatementMaster(dataLib).ProcessReportDataEx(Host.Params("fundId", 12, "saleChanID", 3, "tranTypeID", 1, "unitDays", 365,
				"tranDate", "2024-04-05"), "GetCommissionRate");

			// The payable rate has no offer parameter, so only five values are sent.
			Assert.Equal("12|3|1|365|2024-04-05", Host.Line(result.Tables[0]));
		}

		[Fact]
		public void TrailEarningsSendsThirteenParametersAndNamesTheSummary()
		{
			// The procedure echoes its thirteen parameters and then returns the customer IDs it
			// finds in #TempCustomer as a second result set.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spRETrailCommissonEarnings @getSummaryAlso, @feePaidFromDate, @feePaidToDate, @fromMonth, @fromYear, @toMonth, @toYear, @orderBy, "
				+ "@pageSize, @currentPage, @IsExcle, @filtCondition, @OnBasis AS SELECT @getSummaryAlso, @feePaidFromDate, @feePaidToDate, @fromMonth, @fromYear, @toMonth, @toYear, @orderBy, "
				+ "@pageSize, @currentPage, @IsExcle, @filtCondition, @OnBasis; SELECT group_concat(LookUpID) AS Customers FROM #TempCustomer");

			// getSummary is sent as getSummaryAlso, and an empty feePaidFromDate is sent as empty
			// text.
			DataSet result = new TrailCommissionEarningsMaster(dataLib).ProcessReportData(Host.Params("orderBy", "Fund", "TempDistributor", Host.View(1, 2), "TempSalesChannel", Host.View(3, 4),
				"TempFundClass", Host.View(12, 13), "TempScheme", Host.View(14, 15), "TempCustomer", Host.View(7, 8), "getSummary", 1, "OnBasis", 1, "filtCondition", "Amount > 0",
				"feePaidFromDate", "", "feePaidToDate", "2024-04-30", "fromMonth", "4", "fromYear", "2024", "toMonth", "5", "toYear", "2024", "pageSize", 20, "currentPage", 1, "IsExcle", 0));

			Assert.Equal("1||2024-04-30|4|2024|5|2024|Fund|20|1|0|Amount > 0|1", Host.Line(result.Tables["RETrailCommissionEarningsTable"]));
			// The second set is named RETrailCommissionEarningsSummaryTable and holds customers 7
			// and 8.
			Assert.Equal("7,8", Host.Line(result.Tables["RETrailCommissionEarningsSummaryTable"]));
		}

		[Fact]
		public void TrailPayableStatementSendsEndDateAndOrder()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spRETrailPayableStatement", "EndDate,OrderBy", "TempSalesChannel", "TempAMC", "TempFund"));

			DataSet result = new TrailPayableStatementMaster(dataLib).ProcessReportData(Host.Params("startDate", "2024-04-01", "endDate", "2024-04-30", "orderBy", "AMC",
				"TempSalesChannel", Host.View(3, 4), "TempAMC", Host.View(30, 31), "TempFund", Host.View(12, 13)));

			Assert.Equal("RETrailPayableSet", result.DataSetName);
			// startDate is supplied but not sent; only the end date and OrderBy are sent, followed
			// by the sales channel, AMC and fund IDs.
			Assert.Equal("2024-04-30|AMC|3,4;30,31;12,13", Host.Line(result.Tables["RETrailPayableTable"]));
		}
	}
}
