/*
 * Checks the incentive compensation payables and scheme success or failure reports, whose main
 * call reads the scheme and sales channel temp tables, and the extra calls reached through
 * ProcessReportDataEx by a call name. The extra calls run Host.Echo procedures, so each result row
 * lists the arguments the procedure received.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Xunit;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>Incentive compensation payables, scheme success or failure, and the SQLDALCommon calls behind them.</summary>
	public class IncentiveReportTests
	{
		/// <summary>
		/// Two result sets, the IDs in #TempScheme and then in #TempSalesChannel, so the tests see
		/// which name each set gets.
		/// </summary>
		private const string Payables = "CREATE PROCEDURE spREIncentiveCompPayables AS SELECT group_concat(LookUpID) AS Schemes FROM #TempScheme; SELECT group_concat(LookUpID) AS Channels FROM #TempSalesChannel";

		[Fact]
		public void IncentivePayablesReadTheSchemeAndSalesChannelTempTables()
		{
			DataSet result = new IncentiveCompPayablesMaster(Host.Seeded(Payables)).ProcessReportData(Host.Params("TempSalesChannel", Host.View(3, 4), "TempScheme", Host.View(12, 13)));

			Assert.Equal("12,13", Host.Line(result.Tables["REInceCompPayaTable"]));
			Assert.Equal("3,4", Host.Line(result.Tables["RESalesChannelTable"]));
		}

		[Fact]
		public void SchemeSuccessOrFailureNamesTheSameProceduresTables()
		{
			DataSet result = new SchemeSuccessNFailureMaster(Host.Seeded(Payables)).ProcessReportData(Host.Params("TempSalesChannel", Host.View(3, 4), "TempScheme", Host.View(12, 13)));

			// Given the same procedure, the first set is named for scheme success or failure here,
			// and the second keeps RESalesChannelTable.
			Assert.Equal("12,13", Host.Line(result.Tables["RESchemeSuccessNFailureTable"]));
			Assert.Equal("3,4", Host.Line(result.Tables["RESalesChannelTable"]));
		}

		[Fact]
		public void RewardDetailsOfAnIncentive()
		{
			// The second argument names which extra call to make.
			DataSet result = new IncentiveCompPayablesMaster(Host.Seeded(Host.Echo("spREInceCompPayaRewardDetails", "IncePayaID")))
				.ProcessReportDataEx(Host.Params("IncePayaID", 6), "GetRewardDetails");

			Assert.Equal("RewardData", result.DataSetName);
			Assert.Equal("6", Host.Line(result.Tables["RewardTable"]));
		}

		[Fact]
		public void BusinessDoneSendsTheDatesAsParameters()
		{
			DataSet result = new IncentiveCompPayablesMaster(Host.Seeded(Host.Echo("spREInceCompPayaBusinessDone", "IncePayaID,FromDate,ToDate,MinApplSize,SaleChanID")))
				.ProcessReportDataEx(Host.Params("IncePayaID", 6, "FromDate", "2024-04-01", "ToDate", "2024-04-30", "MinApplSize", 5000, "SaleChanID", 3), "GetBusinessDone");

			Assert.Equal("6|2024-04-01|2024-04-30|5000|3", Host.Line(result.Tables[0]));
		}

		[Fact]
		public void TelephoneNumbersOfAnAddress()
		{
			DataSet result = new IncentiveCompPayablesMaster(Host.Seeded(Host.Echo("spGetTelephoneNos", "AddrID,Kind")))
				.ProcessReportDataEx(Host.Params("AddrID", 44), "GetTelePhoneNumbers");

			// Kind is not among the inputs and arrives as 0.
			Assert.Equal("44|0", Host.Line(result.Tables[0]));
		}

		[Fact]
		public void SalesChannelEligibilityForAnIncentive()
		{
			DataSet result = new IncentiveCompPayablesMaster(Host.Seeded(Host.Echo("spREInceCompPayaCheckValidSalesChannel", "IncePayaID,SaleChanID")))
				.ProcessReportDataEx(Host.Params("IncePayaID", 6, "SaleChanID", 3), "CheckSalesChannelEligibility");

			Assert.Equal("6|3", Host.Line(result.Tables[0]));
		}

		[Fact]
		public void SchemeSuccessOrFailureOffersTheSameAdvancedCalls()
		{
			// The other report answers the same call name with the same procedure.
			DataSet result = new SchemeSuccessNFailureMaster(Host.Seeded(Host.Echo("spREInceCompPayaCheckValidSalesChannel", "IncePayaID,SaleChanID")))
				.ProcessReportDataEx(Host.Params("IncePayaID", 6, "SaleChanID", 3), "CheckSalesChannelEligibility");

			Assert.Equal("6|3", Host.Line(result.Tables[0]));
		}
	}
}
