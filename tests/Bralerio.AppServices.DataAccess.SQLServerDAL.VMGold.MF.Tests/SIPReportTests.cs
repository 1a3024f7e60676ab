/*
 * Checks the SIP and STP report masters: which procedure each one calls, how its inputs are
 * renamed, converted and ordered, and which names its result sets receive in the returned DataSet.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>SIP outstanding, business, reconciliation, transactions and active STPs.</summary>
	public class SIPReportTests
	{
		[Fact]
		public void SIPOutstandingSendsTypeCeaseDateAndPaging()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREGetSIPCeasedOutstandingData", "SIPType,CeaseDate,currentPage,pageSize,usePaging", "TempCustomerTable", "TempFundTable"));

			// Frequency, CallByMail and OutstandingDate are supplied but not sent; ISPaging is
			// sent as usePaging.
			DataSet result = new SIPOutstandingMaster(dataLib).ProcessReportData(Host.Params("CeaseDate", "2024-03-31", "TempCustomerTable", Host.View(7, 8),
				"TempFundTable", Host.View(12, 13), "Frequency", "M", "CallByMail", 0, "SIPType", "2", "CurrentPage", 3, "PageSize", 10, "ISPaging", 1, "OutstandingDate", "2024-04-30"));

			// The cease date comes back with a midnight time, which shows it is sent as a
			// DateTime, while SIPType stays the text 2.
			Assert.Equal("2|2024-03-31 00:00:00|3|10|1|7,8;12,13", Host.Line(result.Tables["RESIPOutstandingTable"]));
		}

		[Fact]
		public void SIPBusinessSendsPagingDatesAndBasis()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spGetSIPBusinessNew", "currentPage,pageSize,isExcel,fromDate,toDate,basis"));

			DataSet result = new SIPBusinessMaster(dataLib).ProcessReportData(Host.Params("currentPage", 1, "pageSize", 20, "IsExcel", true,
				"FromDate", "2024-04-01", "ToDate", "2024-04-30", "GroupBy", 2));

			// IsExcel true arrives as 1, both dates are sent as DateTime values, and GroupBy is
			// sent as basis.
			Assert.Equal("1|20|1|2024-04-01 00:00:00|2024-04-30 00:00:00|2", Host.Line(result.Tables["RESIPBusinessTable"]));
		}

		[Fact]
		public void SIPReconciliationNamesItsFourTablesAndSendsEmptyTextForNulls()
		{
			// The procedure returns four result sets, so the master's naming of each one can be
			// checked.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE GetSIPReconciliationByGroupwise @GroupBy, @StartDate, @EndDate, @ARNCODE, @Amcid, @RegiID, @currentPage, @pageSize, @IsExcel AS "
				+ "SELECT @GroupBy AS GroupBy, @ARNCODE AS ARN, @Amcid AS AMC, @RegiID AS Regi, @currentPage, @pageSize, @IsExcel; SELECT @StartDate AS Start; SELECT @EndDate AS MinSIP; SELECT 'x' AS MinTran");

			DataSet result = new SIPReconciliationMaster(dataLib).ProcessReportData(Host.Params("GroupBy", 1, "StartDate", "2024-04-01", "EndDate", null,
				"ARNCODE", null, "Amcid", 30, "RegiID", 4, "currentPage", 1, "pageSize", 20, "IsExcel", false));

			// A null ARNCODE is sent as empty text, and IsExcel false is sent as 0.
			Assert.Equal("1||30|4|1|20|0", Host.Line(result.Tables["SIPTable"]));
			// The four sets are named SIPTable, TranTable, MinSIPdate and MinTrandate, in that
			// order.
			Assert.Equal("2024-04-01", Host.Line(result.Tables["TranTable"]));
			// A null EndDate is sent as empty text as well.
			Assert.Equal("", Host.Line(result.Tables["MinSIPdate"]));
			Assert.Equal("x", Host.Line(result.Tables["MinTrandate"]));
		}

		[Fact]
		public void SIPReconciliationDetailSendsItsNineParameters()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("GetSIPReconciliatioDetails", "FundID,AMCID,GrouID,MembID,StartDate,EndDate,ARNCODE,RegiID,AMCWISEID"));

			DataSet result = new SIPReconciliationDetailPageMaster(dataLib).ProcessReportData(Host.Params("FundID", 12, "AMCID", 30, "GrouID", 5, "MembID", 6,
				"StartDate", "2024-04-01", "EndDate", "2024-04-30", "ARNCODE", "ARN-1", "RegiID", 4, "AMCWISEID", 1));

			Assert.Equal("12|30|5|6|2024-04-01|2024-04-30|ARN-1|4|1", Host.Line(result.Tables["SIPTable"]));
		}

		[Fact]
		public void SIPTransactionsNameTheReversalsWhenTheyCome()
		{
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spSIPTransactionList @where, @tranTypeID AS SELECT @where AS Filter; SELECT @tranTypeID AS Reversed");

			DataSet result = new SIPTransactionMaster(dataLib).ProcessReportData(Host.Params("WhereClause", "SIPID = 4", "TranTypeID", 7));

			Assert.Equal("SIPID = 4", Host.Line(result.Tables["SIPTable"]));
			// The second result set is named ReversalTable.
			Assert.Equal("7", Host.Line(result.Tables["ReversalTable"]));
		}

		[Fact]
		public void ActiveSTPsSendTypeDatesAndFilterWithTheCustomers()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spGetActiveSTPData", "type,fromDate,toDate,whereClauseFilter", "TempCustomers"));

			DataSet result = new ActiveSTPDataMaster(dataLib).ProcessReportData(Host.Params("FromDate", "2024-04-01", "ToDate", "", "ReportType", 2,
				"TempCustomers", Host.View(7, 8), "whereClauseFilter", "Amount > 0"));

			Assert.Equal("ActiveSTPDataSet", result.DataSetName);
			// An empty ToDate is sent as empty text, ReportType is sent as type, and the customers
			// are loaded into TempCustomers.
			Assert.Equal("2|2024-04-01||Amount > 0|7,8", Host.Line(result.Tables["ActiveSTPTable"]));
		}
	}
}
