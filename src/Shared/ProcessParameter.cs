namespace Bralerio.Shared.Report
{
	/// <summary>
	/// One named value a report host hands to a report; the report may write it back.
	/// </summary>
	public class ProcessParameter
	{
		public object Value { get; set; }
	}
}
