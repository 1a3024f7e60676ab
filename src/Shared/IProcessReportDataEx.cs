/*
 * Like ProcessReportData, but the caller also names the method to run.
 */
using System;
using System.Data;

namespace Bralerio.Shared.Report
{
	public interface IProcessReportDataEx
	{
		DataSet ProcessReportDataEx(ProcessParameters processParameters, String methodName);
	}
}
