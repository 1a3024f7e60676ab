/*
 * Lets a report build its DataSet from named call parameters.
 */
using System.Data;

namespace Bralerio.Shared.Report
{
	public interface IProcessReportData
	{
		DataSet ProcessReportData(ProcessParameters processParameters);
	}
}
