/*
 * Checks the SEBI compliance, exception, FD/RD maturity, business growth and RD instalment
 * masters. For each one it shows which procedure is called, how null or boolean inputs are
 * converted, and how the result sets are named. The SEBI tests show that a single master chooses
 * among several procedures depending on ChkTranLoad and on which items are present.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>SEBI compliance, exceptions, FD/RD maturities, business growth and RD instalments.</summary>
	public class ServiceReportTests
	{
		[Fact]
		public void SEBIComplianceReportForADistributor()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("sp_GetSEBIComplianceReport", "DistID,ConsiderUpto"));

			// A null DistID is sent as 0.
			DataSet result = new SEBIComplianceMaster(dataLib).ProcessReportData(Host.Params("DistID", null, "ConsiderUpto", "2024-03-31"));

			Assert.Equal("0|2024-03-31", Host.Line(result.Tables["AUMTable"]));
		}

		[Fact]
		public void SEBIGainsAddTheTurnOverRatioOnlyWhenItHasRows()
		{
			// The turnover procedure returns a row only when distID is above zero.
			DataLib dataLib = Host.Seeded(Host.Echo("spRESEBIShortLongTermGains", "DistID,financialStartDate,financialEndDate"),
				"CREATE PROCEDURE spSEBITurnOverRatio @FromDate, @ToDate, @distID AS SELECT @FromDate, @ToDate, 1.5 AS Ratio WHERE @distID > 0");
			SEBIComplianceMaster report = new SEBIComplianceMaster(dataLib);

			// ChkTranLoad 1 runs the gains procedure and then the turnover ratio procedure.
			DataSet withRatio = report.ProcessReportData(Host.Params("ChkTranLoad", 1, "DistID", 12, "StartDate", "2024-04-01", "EndDate", "2025-03-31"));
			DataSet withoutRatio = report.ProcessReportData(Host.Params("ChkTranLoad", 1, "DistID", 0, "StartDate", "2024-04-01", "EndDate", "2025-03-31"));

			Assert.Equal("12|2024-04-01|2025-03-31", Host.Line(withRatio.Tables["AUMTable"]));
			Assert.Equal("2024-04-01|2025-03-31|1.5", Host.Line(withRatio.Tables["TurnOverRatio"]));
			// With DistID 0 the ratio has no rows, so the master leaves out the TurnOverRatio
			// table and only AUMTable remains.
			Assert.Single(withoutRatio.Tables);
		}

		[Fact]
		public void SEBIOtherCallsPickInwardsExitLoadOrTransactionsByTheItemsGiven()
		{
			// With ChkTranLoad 0, FolioID selects the inwards procedure, DayDiff selects the exit
			// load procedure, and DistID selects the transaction procedure.
			DataLib dataLib = Host.Seeded(Host.Echo("spREShortLongTermInwards", "foliID"), Host.Echo("spGetExitLoadPerc", "fundID,dayDiff,redeemDate,purcDate,oldFundID,purcOldFundID"),
				Host.Echo("sp_GetTransactionwithExitLoad", "DistID,StartDate,EndDate"));
			SEBIComplianceMaster report = new SEBIComplianceMaster(dataLib);

			DataSet inwards = report.ProcessReportData(Host.Params("ChkTranLoad", 0, "FolioID", 9));
			DataSet exitLoad = report.ProcessReportData(Host.Params("ChkTranLoad", 0, "DayDiff", 30, "FundID", 12, "RedeemDate", "2024-04-30", "PurcDate", "2024-04-01",
				"OldFundID", null, "PurcOldFundID", 11));
			DataSet transactions = report.ProcessReportData(Host.Params("ChkTranLoad", 0, "DistID", 12, "StartDate", "2024-04-01", "EndDate", null));

			Assert.Equal("9", Host.Line(inwards.Tables["AUMTable"]));
			// A null OldFundID is sent as 0.
			Assert.Equal("12|30|2024-04-30|2024-04-01|0|11", Host.Line(exitLoad.Tables["AUMTable"]));
			// A null EndDate is sent as empty text.
			Assert.Equal("12|2024-04-01|", Host.Line(transactions.Tables["AUMTable"]));
		}

		[Fact]
		public void ExceptionReportIsUnitsWiseOrAFolioSearch()
		{
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE GetExceptionReport @sumUnits, @folio, @fund, @from, @to AS SELECT @sumUnits, @folio, @fund, @from, @to");
			ExceptionReportMaster report = new ExceptionReportMaster(dataLib);

			DataSet unitsWise = report.ProcessReportData(Host.Params("SumUnits", 1, "FoliID", 9, "FundID", 12, "recordfrom", 1, "recordto", 50));
			DataSet folio = report.ProcessReportData(Host.Params("SumUnits", 0, "FoliID", 9, "FundID", 12, "recordfrom", 1, "recordto", 50));

			// SumUnits 1 sends the record range and leaves the folio and fund empty; the result is
			// named ExceptionUnitswise.
			Assert.Equal("1|||1|50", Host.Line(unitsWise.Tables["ExceptionUnitswise"]));
			// SumUnits 0 sends the folio and fund and leaves the range empty; the result is named
			// ExceptionzFolioSearch.
			Assert.Equal("0|9|12||", Host.Line(folio.Tables["ExceptionzFolioSearch"]));
		}

		[Fact]
		public void FDRDMaturitiesSendDatesAsParametersAndThePage()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spGetFDRDData", "startDate,endDate,page,size"));

			DataSet result = new FDRDMathuritisMaster(dataLib).ProcessReportData(Host.Params("startDate", "2024-04-01", "endDate", "2024-04-30", "orderBy", "Maturity",
				"CurrentPage", 2, "PageSize", 25));

			// The orderBy input is supplied but not sent.
			Assert.Equal("2024-04-01|2024-04-30|2|25", Host.Line(result.Tables["FDRDMathuritis"]));
		}

		[Fact]
		public void GrowYourBusinessSendsTypeAndPaging()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("sp_GetGrowBusinCustDetails", "Type,currentPage,pageSize,IsExcel"));

			DataSet result = new GrowYourBusinessMaster(dataLib).ProcessReportData(Host.Params("Type", 3, "currentPage", 1, "pageSize", 20, "IsExcel", true));

			// Only the first table is read, by index, because its name is not checked.
			Assert.Equal("3|1|20|1", Host.Line(result.Tables[0]));
		}

		[Fact]
		public void RDInstallmentsDueSendPagingAndMaturityDates()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spRDInstallmentDue_New", "page,size,fromDate,toDate"));

			DataSet result = new RDInstallmentDueMaster(dataLib).ProcessReportData(Host.Params("currentPage", 1, "pageSize", 20, "StartMatuDate", "2024-04-01", "EndMatuDate", "2024-04-30"));

			// The result table is named spRDInstallmentDue, without the _New suffix of the
			// procedure.
			Assert.Equal("1|20|2024-04-01|2024-04-30", Host.Line(result.Tables["spRDInstallmentDue"]));
		}
	}
}
