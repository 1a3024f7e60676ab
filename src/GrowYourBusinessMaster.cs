/*
 * Exposes the grow-your-business report through IProcessReportData. Each call creates a
 * GrowYourBusiness around the same DataLib and returns its data set unchanged.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class GrowYourBusinessMaster : IProcessReportData
    {
        Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public GrowYourBusinessMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataSet ProcessReportData(ProcessParameters processParameters)
		{
			GrowYourBusiness growYourBusiness = null;

			try
			{
				// A fresh worker is created on each call and released in finally.
				growYourBusiness = new GrowYourBusiness(dataLibrary);
				return growYourBusiness.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				growYourBusiness = null;
			}
		}
    }
}
