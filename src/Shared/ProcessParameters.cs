/*
 * Holds one report call's parameters by name; Add replaces any entry with the same name by a new
 * ProcessParameter, and Item gives null for an unknown name.
 */
using System.Collections.Generic;

namespace Bralerio.Shared.Report
{
	/// <summary>
	/// The named parameters of one report call.
	/// </summary>
	public class ProcessParameters
	{
		private Dictionary<string, ProcessParameter> items = new Dictionary<string, ProcessParameter>();

		public void Add(string name, object value)
		{
			items[name] = new ProcessParameter { Value = value };
		}

		public ProcessParameter Item(string name)
		{
			ProcessParameter parameter;
			return items.TryGetValue(name, out parameter) ? parameter : null;
		}
	}
}
