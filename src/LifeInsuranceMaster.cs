/*
 * Exposes the life insurance summary through IProcessReportData. Each call creates a LifeInsurance
 * around the same DataLib and returns its data set unchanged, and exceptions pass through as
 * thrown.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	#region Summary
	/// <summary>
	/// Summary description for LifeInsuranceMaster.
	/// </summary>
	#endregion Summary
    public class LifeInsuranceMaster : IProcessReportData
    {
        #region Private Variable(s)
        DataLib dataLibrary = null;
        #endregion Private Variable(s)

        #region Public Constructor(s)
        public LifeInsuranceMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion Public Constructor(s)
        #region Public Method(s) 

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            LifeInsurance lifeInsurance = null;
            try
            {

                // A new worker for every call means no state carries over between report runs, and
                // the reference is cleared in finally.
                lifeInsurance = new LifeInsurance(dataLibrary);
                return lifeInsurance.ProcessReportData(processParameters);

            }
            catch
            {
                throw;
            }
            finally
            {
                lifeInsurance = null;
            }
        }
        #endregion Public Method(s)
    }
}
