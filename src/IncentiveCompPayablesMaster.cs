/*
 * Public report entry point for incentive compensation payables. Each call to either interface
 * method creates a fresh IncentiveCompPayables with the current DataLib and returns its DataSet,
 * letting exceptions pass through unchanged.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for IncentiveCompPayablesMaster.
	/// </summary>
	public class IncentiveCompPayablesMaster : IProcessReportData, IProcessReportDataEx
	{
		private DataLib dataLibrary	=	null;

		public IncentiveCompPayablesMaster(DataLib dataLib)
		{
			dataLibrary	=	dataLib;
		}

		/// <summary>
		/// Replacing the DataLib here affects the next report call, since each call builds its
		/// worker from this field.
		/// </summary>
		public DataLib DataLibrary
		{
			get
			{return dataLibrary;}
			set
			{dataLibrary=value;}
		}

		public	DataSet ProcessReportData(ProcessParameters processParameters)
		{

			IncentiveCompPayables dalObject	=	null;

			try
			{
				dalObject	=	new IncentiveCompPayables(dataLibrary);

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

		public DataSet ProcessReportDataEx(ProcessParameters processParameters, String methodName)
		{
			IncentiveCompPayables dalObject	=	null;

			try
			{
				dalObject	=	new IncentiveCompPayables(dataLibrary);

				return dalObject.ProcessReportDataEx(processParameters,methodName);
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
