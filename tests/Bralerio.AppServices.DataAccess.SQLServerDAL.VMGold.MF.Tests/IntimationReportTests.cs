/*
 * Checks the intimation and expiry report masters by seeding procedures into a DataLib, running
 * ProcessReportData or ProcessReportDataEx, and comparing the returned DataSet through Host.Line.
 * TransactionIntimationParameters, ExpiryParameters and SIPDueParameters each lay down a base list
 * of name/value pairs and then append the test's extra pairs, so one test can add a switch such as
 * isGridData or IsCRM. Some tests read the ProcessParameters object back after the call, because
 * the masters copy the procedure's output parameters into that same object.
 */
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>Intimation letters and expiry lists.</summary>
	public class IntimationReportTests
	{
		/// <summary>
		/// ParagraphBefore and ParagraphAfter are filled from the period values inside the
		/// procedure, and the procedure returns one row for each customer it finds in
		/// #TempCustomerTable.
		/// </summary>
		private const string IntimationLetter = "CREATE PROCEDURE spRETransactionIntimation @reportType, @periodFrom, @periodTo, @paraBefo, @paraAfte, @isInvestorWise AS "
			+ "SET @paraBefo = 'Transactions from ' || @periodFrom; SET @paraAfte = 'up to ' || @periodTo; "
			+ "SELECT LookUpID AS CustomerID, @reportType AS ReportType, @isInvestorWise AS InvestorWise FROM #TempCustomerTable";

		/// <summary>
		/// ParagraphBefore and ParagraphAfter start empty, so any text found there after the call
		/// came back from the procedure; the pairs in more go after the base pairs.
		/// </summary>
		private static ProcessParameters TransactionIntimationParameters(params object[] more)
		{
			// Host.View(7, 8) supplies customer IDs 7 and 8, which the master loads into
			// #TempCustomerTable for the procedure to read.
			object[] items = { "TempCustomerTable", Host.View(7, 8), "ReportType", 2, "PeriodFrom", "2024-04-01", "PeriodTo", "2024-04-30",
				"isInvestorWise", 1, "ParagraphBefore", "", "ParagraphAfter", "" };
			return Host.Params(items.Concat(more).ToArray());
		}

		[Fact]
		public void TransactionIntimationLetterWritesItsOutputParagraphs()
		{
			ProcessParameters parameters = TransactionIntimationParameters();

			DataSet result = new TransactionIntimationDataMaster(Host.Seeded(IntimationLetter)).ProcessReportData(parameters);

			// There are two rows, one for customer 7 and one for 8, and each repeats ReportType 2
			// and isInvestorWise 1; rows are separated by / and columns by |.
			Assert.Equal("7|2|1/8|2|1", Host.Line(result.Tables["RETransactionIntimationTable"]));
			// This text was not in the input, so its presence shows the master wrote the output
			// parameter back into parameters.
			Assert.Equal("Transactions from 2024-04-01", parameters.Item("ParagraphBefore").Value);
			Assert.Equal("up to 2024-04-30", parameters.Item("ParagraphAfter").Value);
		}

		[Fact]
		public void TransactionIntimationGridUsesTheGridProcedureAndLeavesTheParagraphs()
		{
			// Both the letter procedure and the grid procedure are seeded, so the echoed row
			// proves that isGridData picks spRETransactionIntimationGrid over the letter
			// procedure.
			DataLib dataLib = Host.Seeded(IntimationLetter, Host.Echo("spRETransactionIntimationGrid", "periodFrom,periodTo,isInvestorWise", "TempCustomerTable"));
			ProcessParameters parameters = TransactionIntimationParameters("isGridData", true);

			DataSet result = new TransactionIntimationDataMaster(dataLib).ProcessReportData(parameters);

			// The grid call sends the period bounds and isInvestorWise but not reportType; the
			// customer IDs from the temp table come after them.
			Assert.Equal("2024-04-01|2024-04-30|1|7,8", Host.Line(result.Tables["RETransactionIntimationTable"]));
			// The paragraph stays empty because the grid procedure has no paragraph outputs to
			// write back.
			Assert.Equal("", parameters.Item("ParagraphBefore").Value);
		}

		[Fact]
		public void TransactionIntimationRollsBackWhenTheProcedureFails()
		{
			// The procedure writes a log row and then selects from a table that does not exist, so
			// it fails after its first write.
			DataLib dataLib = Host.Seeded("CREATE TABLE UXIntimationLog (Period TEXT)",
				"CREATE PROCEDURE spRETransactionIntimation @reportType, @periodFrom AS INSERT INTO UXIntimationLog VALUES (@periodFrom); SELECT * FROM UXMissing");

			Assert.ThrowsAny<System.Exception>(() => new TransactionIntimationDataMaster(dataLib).ProcessReportData(TransactionIntimationParameters()));

			// An empty log shows that the master undid the procedure's insert when the call
			// failed.
			Assert.Equal(0, dataLib.GetDataTable("SELECT * FROM UXIntimationLog").Rows.Count);
		}

		/// <summary>
		/// callByMail is the only value that changes between callers, and both the customer view
		/// and the group view are always supplied.
		/// </summary>
		private static ProcessParameters ExpiryParameters(int callByMail, params object[] more)
		{
			object[] items = { "StartDate", "2024-04-01", "EndDate", "2024-04-30", "OrderBy", "Expiry", "TempCustomerTable", Host.View(7, 8),
				"callByMail", callByMail, "executionType", 3, "intimationType", 4, "isInvestorWise", 1, "TempGroupTable", Host.View(5, 6) };
			return Host.Params(items.Concat(more).ToArray());
		}

		[Fact]
		public void SWPExpiryByMailSendsTheGroupCustomerAndSWPTables()
		{
			// The echo expects the temp tables TempGroupTable, TempCustomer and TempSwpTable, so
			// the master loads the TempCustomerTable and TempSwpView inputs under those names.
			DataLib dataLib = Host.Seeded(Host.Echo("spRESWPExpiry", "StartDate,EndDate,OrderBy,IntimationType,CallByMail,ExecutionType,InvestorWise",
				"TempGroupTable", "TempCustomer", "TempSwpTable"));

			DataSet result = new SWPExpiryMaster(dataLib).ProcessReportData(ExpiryParameters(1, "TempSwpView", Host.View(30, 31)));

			Assert.Equal("RESWPExpiryDataSet", result.DataSetName);
			// Values arrive as dates, OrderBy, intimationType 4, callByMail 1, executionType 3 and
			// isInvestorWise 1, followed by the group IDs, the customer IDs and the SWP IDs.
			Assert.Equal("2024-04-01|2024-04-30|Expiry|4|1|3|1|5,6;7,8;30,31", Host.Line(result.Tables["RESWPExpiryTable"]));
		}

		[Fact]
		public void SWPExpiryNotByMailDropsTheGroupTable()
		{
			// The procedure counts temp tables named #TempGroupTable, so it returns 1 only when
			// the master created that table.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spRESWPExpiry @StartDate AS SELECT (SELECT COUNT(*) FROM sqlite_temp_master WHERE name = '#TempGroupTable') AS GroupTables");
			SWPExpiryMaster report = new SWPExpiryMaster(dataLib);

			DataSet byMail = report.ProcessReportData(ExpiryParameters(1, "TempSwpView", null));
			DataSet notByMail = report.ProcessReportData(ExpiryParameters(0, "TempSwpView", null));

			Assert.Equal("1", Host.Line(byMail.Tables[0]));
			// With callByMail 0 the group table is not created, even though the view is supplied;
			// because the by-mail call ran first, this also shows that its temp table did not
			// carry over into the second call.
			Assert.Equal("0", Host.Line(notByMail.Tables[0]));
		}

		[Fact]
		public void SIPExpiryMainReportSendsItsEightParameters()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spRESIPExpiry", "StartDate,EndDate,SortOrder,IntimationType,CallByMail,ExecutionType,InvestorWise,CustType",
				"TempSalesChannelTable", "TempCustomerTable", "TempAgencyTable", "TempBranchTable", "TempSipTable"));
			// The base list holds intimationType 4 and this list adds IntimationType as byte 2;
			// the expected line shows 2, and the Where value is sent as CustType.
			ProcessParameters parameters = ExpiryParameters(1, "IntimationType", (byte)2, "TempSalesChannelTable", Host.View(3, 4), "TempAgencyTable", Host.View(9, 11),
				"TempBranchTable", Host.View(10, 20), "TempSipView", Host.View(40, 41), "Where", "Individual");

			// The method name GetMainReportData selects the main report path of the master.
			DataSet result = new SIPExpiryMaster(dataLib).ProcessReportDataEx(parameters, "GetMainReportData");

			Assert.Equal("RESIPExpiryDataSet", result.DataSetName);
			Assert.Equal("2024-04-01|2024-04-30|Expiry|2|1|3|1|Individual|3,4;7,8;9,11;10,20;40,41", Host.Line(result.Tables["sipExpiryTable"]));
		}

		[Fact]
		public void SIPExpiryRefusesAnUnknownMethod()
		{
			// An unrecognised method name such as GetSummary raises the application's own
			// Exception type and no other.
			Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => new SIPExpiryMaster(Host.Seeded()).ProcessReportDataEx(ExpiryParameters(0), "GetSummary"));
		}

		[Fact]
		public void SIPSTPMainReportSendsDatesAndType()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spGetRESIP", "StartDate,EndDate,Type"));

			DataSet result = new SIPSTPMaster(dataLib).ProcessReportDataEx(Host.Params("StartDate", "2024-04-01", "EndDate", "2024-04-30", "Type", "STP"), "GetMainReportData");

			Assert.Equal("RESIPSTPDataSet", result.DataSetName);
			Assert.Equal("2024-04-01|2024-04-30|STP", Host.Line(result.Tables["sipstpTable"]));
		}

		[Fact]
		public void STPExpirySendsParametersNumbersAndTheQuotedWhere()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spRESTPExpiry", "StartDate,EndDate,OrderBy,CallByMail,ExecutionType,IntimationType,InvestorWise,CustType",
				"TempGroupTable", "TempCustomer", "TempStpTable"));

			// The Where text contains doubled quotes and must arrive unchanged as the CustType
			// value.
			DataSet result = new STPExpiryMaster(dataLib).ProcessReportData(ExpiryParameters(1, "TempStpTable", Host.View(50, 51), "Where", "Holder = 'D''Souza'"));

			// This master gives its DataSet the same name as its table.
			Assert.Equal("RESTPExpiryTable", result.DataSetName);
			// Compared with SWP, callByMail and executionType come before intimationType here.
			Assert.Equal("2024-04-01|2024-04-30|Expiry|1|3|4|1|Holder = 'D''Souza'|5,6;7,8;50,51", Host.Line(result.Tables["RESTPExpiryTable"]));
		}

		private static ProcessParameters SIPDueParameters(params object[] more)
		{
			// Host.View with a leading column name loads SIP IDs 60 and 61 under SIPDetaID;
			// DistID, FromDate, ToDate, ShowPartialFolioNo and whereClauseFilter are used only by
			// the CRM procedures.
			object[] items = { "StartDate", "2024-04-01", "EndDate", "2024-04-30", "ReportType", 2, "TempSipView", Host.View("SIPDetaID", 60, 61),
				"TempCustomerTable", Host.View(7, 8), "isInvestorWise", 1, "DistID", 12, "FromDate", "2024-03-01", "ToDate", "2024-03-31", "ShowPartialFolioNo", 1,
				"whereClauseFilter", "Amount > 0", "ParagraphBefore", "", "ParagraphAfter", "" };
			return Host.Params(items.Concat(more).ToArray());
		}

		[Fact]
		public void SIPDueIntimationWritesBackItsInputOutputParagraphs()
		{
			// The join condition LookUpID = SIPDetaID - 53 pairs SIP 60 with customer 7 and SIP 61
			// with customer 8.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spRESIPDueIntimation @reportType, @periodFrom, @periodTo, @paraBefo, @paraAfte, @isInvestorWise AS "
				+ "SET @paraBefo = 'SIPs due from ' || @periodFrom; SET @paraAfte = 'Type ' || @reportType; "
				+ "SELECT s.SIPDetaID, c.LookUpID AS CustomerID FROM #TempSipTable s, #TempCustomerTable c WHERE c.LookUpID = s.SIPDetaID - 53");
			ProcessParameters parameters = SIPDueParameters();

			DataSet result = new SIPDueIntimationDataMaster(dataLib).ProcessReportData(parameters);

			Assert.Equal("60|7/61|8", Host.Line(result.Tables["RESIPDueIntimationTable"]));
			Assert.Equal("SIPs due from 2024-04-01", parameters.Item("ParagraphBefore").Value);
			// Type 2 is built by joining the text Type with reportType, which shows the output
			// parameter was also fed its input value.
			Assert.Equal("Type 2", parameters.Item("ParagraphAfter").Value);
		}

		[Fact]
		public void SIPDueIntimationForCRMPicksTheProcedureByReportBasis()
		{
			// ReportBasis 1 selects spActiveSIPOnLastMonthTrans and ReportBasis 2 selects
			// spRESIPDueIntimationForCRM.
			DataLib dataLib = Host.Seeded(Host.Echo("spActiveSIPOnLastMonthTrans", "isInvestorWise,DistID,fromDate,toDate,showPartialFolioNo"),
				Host.Echo("spRESIPDueIntimationForCRM", "isInvestorWise,SIP_ID,DistID,fromDate,toDate,showPartialFolioNo,whereClauseFilter,includeSIPWithoutMaster"));
			SIPDueIntimationDataMaster report = new SIPDueIntimationDataMaster(dataLib);

			DataSet lastMonth = report.ProcessReportData(SIPDueParameters("IsCRM", true, "ReportBasis", 1));
			DataSet due = report.ProcessReportData(SIPDueParameters("IsCRM", true, "ReportBasis", 2, "SIP_ID", 70, "IncludeSIPWithoutMaster", true));

			Assert.Equal("1|12|2024-03-01|2024-03-31|1", Host.Line(lastMonth.Tables["RESIPDueIntimationTable"]));
			// SIP_ID 70, the filter, and IncludeSIPWithoutMaster (sent as 1) are sent only by the
			// due procedure.
			Assert.Equal("1|70|12|2024-03-01|2024-03-31|1|Amount > 0|1", Host.Line(due.Tables["RESIPDueIntimationTable"]));
		}
	}
}
