/*
 * Fetches one page of FDRD data between two dates by running spGetFDRDData as a text command, then
 * names the first result table FDRDMathuritis. The dates go in as bound VarChar parameters, while
 * the page number and page size are written into the command text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for FDRDMathuritis.
	/// </summary>
	internal class FDRDMathuritis
	{
		#region Private Variable(s)

		DataLib dataLibrary = null;
		#endregion Private Variable(s)

		#region Constructor(s)

		internal FDRDMathuritis(DataLib DataLib)
		{
			dataLibrary = DataLib;
		}
		#endregion Constructor(s)

		#region Method(s)
		/// <summary>
		/// ProcessReportData
		/// </summary>
		/// <param name="processParameters"></param>
		/// <returns>DataSet</returns>
		internal DataSet ProcessReportData(ProcessParameters processParameters)
		{
			DataSet dataset = null;
			CommonLib commonLibSQLDAL = null;
			IDbConnection connPaymaster = null;
			IDbDataParameter[] sqlParam = null;
			string startDate;
			string endDate;
			string orderBy;
			int currentPage;
			int pagesize;
			string strSQL = null;
			// All parameters are read before the try block. CurrentPage and PageSize must be
			// integer strings, or Convert.ToInt32 throws FormatException outside the handler.
			startDate = processParameters.Item("startDate").Value.ToString();
			endDate = processParameters.Item("endDate").Value.ToString();
			orderBy = processParameters.Item("orderBy").Value.ToString();
			currentPage = Convert.ToInt32(processParameters.Item("CurrentPage").Value.ToString());
			pagesize = Convert.ToInt32(processParameters.Item("PageSize").Value.ToString());

			try
			{
				commonLibSQLDAL = new CommonLib(dataLibrary);
				connPaymaster = dataLibrary.GetConnection();

				sqlParam = new IDbDataParameter[2];
				sqlParam[0] = new SqlParameter("@startDate", SqlDbType.VarChar);
				sqlParam[1] = new SqlParameter("@endDate", SqlDbType.VarChar);
				sqlParam[0].Value = startDate;
				sqlParam[1].Value = endDate;

				// @startDate and @endDate are bound from sqlParam, and the paging values follow
				// them by position. For CurrentPage 2 and PageSize 25, the text ends with
				// @startDate,@endDate,2,25.
				strSQL = "Exec "+ DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetFDRDData @startDate,@endDate,"+currentPage+","+pagesize;
				dataset = dataLibrary.ExecuteDataset(connPaymaster, CommandType.Text, strSQL, sqlParam);
				// Callers find the rows in table 0 under the name FDRDMathuritis.
				dataset.Tables[0].TableName = "FDRDMathuritis";
			} 
			catch(System.Exception)
			{
				throw;
			}
			finally
			{
			}
			return dataset;
		}
		#endregion Method(s)
	}
}
