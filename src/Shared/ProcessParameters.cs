using System.Collections.Generic;

namespace Bralerio.Shared.Report
{
	/// <summary>
	/// One named value a report host hands to a report; the report may write it back.
	/// </summary>
	public class ProcessParameter
	{
		public ProcessParameter(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }

		public object Value { get; set; }
	}

	/// <summary>
	/// The named parameters of one report call.
	/// </summary>
	public class ProcessParameters
	{
		private Dictionary<string, ProcessParameter> items = new Dictionary<string, ProcessParameter>();

		public void Add(string name, object value)
		{
			items[name] = new ProcessParameter(name, value);
		}

		public ProcessParameter Item(string name)
		{
			ProcessParameter parameter;
			return items.TryGetValue(name, out parameter) ? parameter : null;
		}
	}
}
