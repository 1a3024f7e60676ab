/*
 * Public entry point for the scheme success and failure report: both interface methods create a
 * new SchemeSuccessNFailure with the stored DataLib, forward the call, and let any exception pass
 * through unchanged.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for SchemeSuccessNFailureMaster.
	/// </summary>
	public class SchemeSuccessNFailureMaster: IProcessReportData, IProcessReportDataEx
	{
		private DataLib dataLibrary	=	null;

		public SchemeSuccessNFailureMaster(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}

		public	DataSet ProcessReportData(ProcessParameters processParameters)
		{

			SchemeSuccessNFailure dalObject	=	null;

			try
			{
				dalObject	=	new SchemeSuccessNFailure(dataLibrary);

				return dalObject.ProcessReportData(processParameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				dalObject	=	null;
			}
		}

		/// <summary>
		/// methodName is passed through untouched; a name the worker does not recognise yields an
		/// empty DataSet.
		/// </summary>
		public DataSet ProcessReportDataEx(ProcessParameters processParameters, String methodName)
		{
			SchemeSuccessNFailure dalObject	=	null;

			try
			{
				dalObject	=	new SchemeSuccessNFailure(dataLibrary);

				return dalObject.ProcessReportDataEx(processParameters, methodName);
			}
			catch
			{
				throw;
			}
			finally
			{
				dalObject	=	null;
			}
		}
	}
}
