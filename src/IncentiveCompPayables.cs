/*
 * Builds the incentive compensation payables report. The sales-channel and scheme filter views are
 * loaded into temp tables, or those temp tables are dropped. A stored procedure named from
 * DBSettings is then executed with no arguments, and its first two result tables are named for the
 * report. A second entry point hands one of four named lookups to SQLDALCommon, chosen by method
 * name. Both are reached through IncentiveCompPayablesMaster, which builds a new instance for each
 * call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{

	/// <summary>
	/// Summary description for IncentiveCompPayables.
	/// </summary>
	internal class IncentiveCompPayables
	{
		/// <summary>
		/// Data access object supplied by the master class; every connection and query in this
		/// class goes through it.
		/// </summary>
		private DataLib dataLibrary	=	null;

		internal IncentiveCompPayables(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}

		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataset;
			DataView filterSalesChannel = null, refProgramDetail = null;
			string	strSql	=	"";
			IDbConnection conObj	=	null;

			CommonLib commonLib = null;
			conObj	=	dataLibrary.GetConnection();
			IDbDataParameter[] sqlParameters	=	new IDbDataParameter[2];



			try
			{
				commonLib	                = new CommonLib(dataLibrary);
				dataset						=	new DataSet();

				filterSalesChannel			=	(DataView)processParameters.Item("TempSalesChannel").Value;
				refProgramDetail			=	(DataView)processParameters.Item("TempScheme").Value;

				// A null or empty view takes the DropTempTable branch instead. The string
				// CreateTempTable returns is not kept, because the procedure call below carries no
				// arguments.
				if(filterSalesChannel != null && filterSalesChannel.Count != 0)
				{
					commonLib.CreateTempTable(conObj,"TempSalesChannel",filterSalesChannel,"LookUpID");
								
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempSalesChannel");
				}

				if(refProgramDetail != null && refProgramDetail.Count != 0)
				{
					commonLib.CreateTempTable(conObj,"TempScheme",refProgramDetail,"LookUpID");
								
				}
				else
				{
					commonLib.DropTempTable(conObj,"TempScheme");
				}

				strSql			=	"EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) +"." + DBSettings.DBObjectOwner + ".spREIncentiveCompPayables ";

				dataset = dataLibrary.ExecuteDataset(CommandType.Text, strSql);

				// The procedure must return at least two result sets. With fewer, indexing
				// Tables[1] throws, and the exception reaches the caller through the rethrowing
				// catch blocks.
				dataset.Tables[0].TableName	=	"REInceCompPayaTable";
				dataset.Tables[1].TableName	=	"RESalesChannelTable";
			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				commonLib = null;
				strSql	=	null;

			}

			return dataset;

		}

		internal DataSet ProcessReportDataEx(ProcessParameters processParameters, String methodName)
		{
			SQLDALCommon sqlLib	=	null;
			CommonLib commonLib	=	null;

			try
			{
				commonLib	=	new CommonLib(dataLibrary);


				IDbConnection conObj	=	null;
				conObj			                =	dataLibrary.GetConnection();
				sqlLib							=	new SQLDALCommon(dataLibrary);
				DataSet dataset						=	new DataSet();

				// Matching is exact and case-sensitive. A name outside these four cases returns
				// the empty DataSet created above rather than throwing.
				switch(methodName)
				{
					case "GetRewardDetails":

						dataset			=	sqlLib.GetRewardDetails(processParameters);
						break;

					case "GetBusinessDone":
			
						dataset			=	sqlLib.GetBusinessDone(processParameters);
						break;

					case "GetTelePhoneNumbers":

						dataset			=	sqlLib.GetTelePhoneNumbers(processParameters);
						break;

					case "CheckSalesChannelEligibility":
			
						dataset			=	sqlLib.CheckSalesChannelEligibility(processParameters);
						break;

				}
				return dataset;
			}
			catch
			{
				throw;
			}
			finally
			{
				sqlLib	=	null;
				commonLib	=	null;
			}
		}

	}
}
