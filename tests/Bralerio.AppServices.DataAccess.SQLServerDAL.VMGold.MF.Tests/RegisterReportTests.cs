/*
 * Checks register reports whose procedures receive the names of the temp tables the master fills,
 * not only their rows. Each test seeds an Echo procedure that returns its parameters followed by
 * the IDs of the listed temp tables. The expected line therefore shows both the '#'-prefixed names
 * that were sent and the IDs loaded from each Host.View. Some masters load a view under a
 * different name, for example TempFundTable becomes #TempSchemeTable. Two further tests fix what
 * happens when a view is empty and when the procedure returns no result set.
 */
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>The register reports that pass their temp tables' names to the procedure.</summary>
	public class RegisterReportTests
	{
		[Fact]
		public void PurchaseRegisterGetsSevenTempTablesDatesOrderAndAmc()
		{
			// Between OrderBy and AMC the procedure has a Blank parameter, which the master sends
			// as empty text.
			DataLib dataLib = Host.Seeded(Host.Echo("spREPurchaseRegister", "Tran,Branch,Channel,Broker,Cust,Agency,Scheme,StartDate,EndDate,OrderBy,Blank,AMC",
				"TempTransactionTable", "TempBranchTable", "TempSalesChannelTable", "TempPrincipalBrokersTable", "TempCustomerTable", "TempAgencyTable", "TempSchemeTable"));

			DataSet result = new PurchaseMaster(dataLib).ProcessReportData(Host.Params("TempTransactionTable", Host.View(1, 2), "TempBranchTable", Host.View(10, 20),
				"TempSalesChannelTable", Host.View(3, 4), "TempPrincipalBrokersTable", Host.View(5, 6), "TempCustomerTable", Host.View(7, 8), "TempAgencyTable", Host.View(9, 11),
				"TempSchemeTable", Host.View(12, 13), "StartDate", "2024-04-01", "EndDate", "2024-04-30", "OrderBy", "Amount", "AMC", "O'Neil"));

			Assert.Equal("REPurchaseDataset", result.DataSetName);
			// Seven temp table names come first, then the dates, OrderBy, the empty Blank and the
			// AMC text with its apostrophe unchanged; after that come the IDs in the order the
			// tables are listed.
			Assert.Equal("#TempTransactionTable|#TempBranchTable|#TempSalesChannelTable|#TempPrincipalBrokersTable|#TempCustomerTable|#TempAgencyTable|#TempSchemeTable"
				+ "|2024-04-01|2024-04-30|Amount||O'Neil|1,2;10,20;3,4;5,6;7,8;9,11;12,13", Host.Line(result.Tables["REPurchaseTable"]));
		}

		[Fact]
		public void AnEmptyViewDropsItsTempTableAndSendsAnEmptyName()
		{
			// The procedure returns the branch table name it was given and whether
			// #TempBranchTable exists.
			DataLib dataLib = Host.Seeded("CREATE PROCEDURE spREPurchaseRegister @Tran, @Branch AS SELECT @Branch AS Branch, (SELECT COUNT(*) FROM sqlite_temp_master WHERE name = '#TempBranchTable') AS Tables");
			PurchaseMaster report = new PurchaseMaster(dataLib);
			// All other tables are null and all text values are empty, so the branch view is the
			// only thing that differs between the two calls.
			object[] others = { "TempTransactionTable", null, "TempSalesChannelTable", null, "TempPrincipalBrokersTable", null, "TempCustomerTable", null,
				"TempAgencyTable", null, "TempSchemeTable", null, "StartDate", "", "EndDate", "", "OrderBy", "", "AMC", "" };

			DataSet first = report.ProcessReportData(Host.Params(others.Concat(new object[] { "TempBranchTable", Host.View(10, 20) }).ToArray()));
			DataSet second = report.ProcessReportData(Host.Params(others.Concat(new object[] { "TempBranchTable", Host.View() }).ToArray()));

			// A view with rows sends the name #TempBranchTable and creates that table.
			Assert.Equal("#TempBranchTable|1", Host.Line(first.Tables[0]));
			// An empty view sends empty text as the name and creates no table.
			Assert.Equal("|0", Host.Line(second.Tables[0]));
		}

		[Fact]
		public void RedemptionRegisterSendsTheFundViewAsTheSchemeTable()
		{
			// The echo lists TempSchemeTable even though the input supplies TempFundTable, so IDs
			// 12 and 13 show the fund view loaded as the scheme table.
			DataLib dataLib = Host.Seeded(Host.Echo("spRERedemption", "Tran,Branch,Channel,Cust,Agency,Scheme,StartDate,EndDate,OrderBy",
				"TempTransactionTable", "TempBranchTable", "TempSalesChannelTable", "TempCustomerTable", "TempAgencyTable", "TempSchemeTable"));

			DataSet result = new RedemptionMaster(dataLib).ProcessReportData(Host.Params("TempTransactionTable", Host.View(1, 2), "TempBranchTable", Host.View(10, 20),
				"TempSalesChannelTable", Host.View(3, 4), "TempAgencyTable", Host.View(9, 11), "TempCustomerTable", Host.View(7, 8), "TempFundTable", Host.View(12, 13),
				"StartDate", "2024-04-01", "EndDate", "2024-04-30", "OrderBy", "Units"));

			Assert.Equal("RERedemptionDataset", result.DataSetName);
			// Customer IDs come before agency IDs here although the input lists agency first, so
			// the order follows the procedure and not the input.
			Assert.Equal("#TempTransactionTable|#TempBranchTable|#TempSalesChannelTable|#TempCustomerTable|#TempAgencyTable|#TempSchemeTable|2024-04-01|2024-04-30|Units"
				+ "|1,2;10,20;3,4;7,8;9,11;12,13", Host.Line(result.Tables["RERedemptionTable"]));
		}

		[Fact]
		public void ProfitLossReportSendsFiveTempTablesAndOrder()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREProfitLoss", "Branch,Channel,Cust,Agency,Scheme,OrderBy",
				"TempBranchTable", "TempSalesChannelTable", "TempCustomerTable", "TempAgencyTable", "TempSchemeTable"));

			// No dates are supplied because the profit and loss procedure takes only table names
			// and OrderBy.
			DataSet result = new ProfitLossMaster(dataLib).ProcessReportData(Host.Params("TempBranchTable", Host.View(10, 20), "TempSalesChannelTable", Host.View(3, 4),
				"TempCustomerTable", Host.View(7, 8), "TempAgencyTable", Host.View(9, 11), "TempFundTable", Host.View(12, 13), "OrderBy", "Gain"));

			Assert.Equal("REProfitLossDataset", result.DataSetName);
			Assert.Equal("#TempBranchTable|#TempSalesChannelTable|#TempCustomerTable|#TempAgencyTable|#TempSchemeTable|Gain|10,20;3,4;7,8;9,11;12,13",
				Host.Line(result.Tables["REProfitLossTable"]));
		}

		[Fact]
		public void SwitchRegisterSendsDatesAndOrderAsParameters()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spRESwitchRegister", "Branch,Channel,Cust,Agency,Scheme,StartDate,EndDate,OrderBy",
				"TempBranchTable", "TempSalesChannelTable", "TempCustomerTable", "TempAgencyTable", "TempSchemeTable"));

			DataSet result = new SwitchMaster(dataLib).ProcessReportData(Host.Params("TempBranchTable", Host.View(10, 20), "TempSalesChannelTable", Host.View(3, 4),
				"TempCustomerTable", Host.View(7, 8), "TempAgencyTable", Host.View(9, 11), "TempFundTable", Host.View(12, 13),
				"StartDate", "2024-04-01", "EndDate", "2024-04-30", "OrderBy", "O'Neil"));

			Assert.Equal("RESwitchDataset", result.DataSetName);
			// The OrderBy value contains an apostrophe and is passed through unchanged.
			Assert.Equal("#TempBranchTable|#TempSalesChannelTable|#TempCustomerTable|#TempAgencyTable|#TempSchemeTable|2024-04-01|2024-04-30|O'Neil|10,20;3,4;7,8;9,11;12,13",
				Host.Line(result.Tables["RESwitchTable"]));
		}

		[Fact]
		public void PortfolioRegisterSendsCustomerAndSubBrokerTables()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREPortfolioRegister", "Cust,SubBroker", "TempCustomerTable", "TempSubBrokerTable"));

			DataSet result = new PortfolioMaster(dataLib).ProcessReportData(Host.Params("TempCustomerTable", Host.View(7, 8), "TempSubBrokerTable", Host.View(5, 6)));

			Assert.Equal("REPortfolioDataset", result.DataSetName);
			Assert.Equal("#TempCustomerTable|#TempSubBrokerTable|7,8;5,6", Host.Line(result.Tables["REPortfolioTable"]));
		}

		[Fact]
		public void PortfolioRegisterReturnsItsEmptyTableWhenTheProcedureReturnsNoResultSet()
		{
			// This procedure only updates a table, so it returns no result set at all.
			DataLib dataLib = Host.Seeded("CREATE TABLE Folio (Units INT)", "CREATE PROCEDURE spREPortfolioRegister AS UPDATE Folio SET Units = Units + 1");

			DataSet result = new PortfolioMaster(dataLib).ProcessReportData(Host.Params("TempCustomerTable", Host.View(1, 2), "TempSubBrokerTable", null));

			// REPortfolioTable still exists and is empty, so the master returns its named table
			// even when the procedure returns no rows.
			Assert.Empty(result.Tables["REPortfolioTable"].Rows);
		}

		[Fact]
		public void ReversalTransactionsSendsPagingFilterAndPeriod()
		{
			DataLib dataLib = Host.Seeded(Host.Echo("spREReversalTransaction", "Page,Size,WhereClause,SortColumn,SortOrder,PeriodFrom,PeriodTo", "TempTranTypeTable"));

			// CurrentPage, PageSize, whereClause, sortColumn and sortOrder become the procedure's
			// paging and sorting parameters.
			DataSet result = new ReversalTransactionDataMaster(dataLib).ProcessReportData(Host.Params("PeriodFrom", "2024-04-01", "PeriodTo", "2024-04-30",
				"TempTranTypeTable", Host.View(1, 4), "CurrentPage", 2, "PageSize", 20, "whereClause", "Status = 'R'", "sortColumn", "TranDate", "sortOrder", " DESC "));

			Assert.Equal("REReversalTransactionTable", result.Tables[0].TableName);
			// The sort order input " DESC " arrives as DESC, so the master trims it before sending
			// it.
			Assert.Equal("2|20|Status = 'R'|TranDate|DESC|2024-04-01|2024-04-30|1,4", Host.Line(result.Tables[0]));
		}

		[Fact]
		public void TransactionHistorySendsFiveTempTablesDatesAndOrder()
		{
			// Six temp tables are loaded but only five names are sent; TempSalesChannelTable is
			// filled but never named.
			DataLib dataLib = Host.Seeded(Host.Echo("spRETransHistory", "Tran,Cust,Agency,Scheme,Branch,StartDate,EndDate,OrderBy",
				"TempTransactionTable", "TempCustomerTable", "TempAgencyTable", "TempSchemeTable", "TempBranchTable", "TempSalesChannelTable"));

			DataSet result = new TransHistoryMaster(dataLib).ProcessReportData(Host.Params("TempBranchTable", Host.View(10, 20), "TempSalesChannelTable", Host.View(3, 4),
				"TempCustomerTable", Host.View(7, 8), "TempAgencyTable", Host.View(9, 11), "TempFundTable", Host.View(12, 13), "TempTransactionTable", Host.View(1, 2),
				"StartDate", "2024-04-01", "EndDate", "2024-04-30", "OrderBy", "TranDate"));

			Assert.Equal("RETransHistoryDataset", result.DataSetName);
			Assert.Equal("#TempTransactionTable|#TempCustomerTable|#TempAgencyTable|#TempSchemeTable|#TempBranchTable|2024-04-01|2024-04-30|TranDate|1,2;7,8;9,11;12,13;10,20;3,4",
				Host.Line(result.Tables["RETransHistoryTable"]));
		}
	}
}
