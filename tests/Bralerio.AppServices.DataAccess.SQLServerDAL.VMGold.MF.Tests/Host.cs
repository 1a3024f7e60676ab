using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using SqlServerStandIn;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.Tests
{
	/// <summary>
	/// Runs reports as a report host does: a DataLib on the SQL Server stand-in, seeded with the
	/// database content (tables, procedures) that the test needs.
	/// </summary>
	internal static class Host
	{
		internal static DataLib Seeded(params string[] batches)
		{
			DataLib dataLib = new DataLib(StandInFactory.Instance, "Data Source=:memory:");
			// Batches are joined by GO lines, so each CREATE PROCEDURE starts a batch of its own.
			dataLib.ExecuteNonQuery(CommandType.Text, string.Join("\nGO\n", batches));
			return dataLib;
		}

		/// <summary>A procedure whose one row is its arguments, then (as column Temp) the IDs in the temp tables named, 'Table' or 'Table.Column'.</summary>
		internal static string Echo(string name, string parameters, params string[] tempTables)
		{
			string[] names = parameters.Split(',');
			// Echo("p", "a", "T", "G.GrouID") yields "@a AS a, COALESCE(group_concat(LookUpID) of
			// #T, '') || ';' || COALESCE(group_concat(GrouID) of #G, '') AS Temp". An empty table
			// gives '', so the slots stay aligned.
			string ids = string.Join(" || ';' || ", tempTables.Select(t => t.Split('.')).Select(t => "COALESCE((SELECT group_concat(" + (t.Length > 1 ? t[1] : "LookUpID") + ") FROM #" + t[0] + "), '')"));
			return "CREATE PROCEDURE " + name + " " + string.Join(", ", names.Select(n => "@" + n)) + " AS SELECT "
				+ string.Join(", ", names.Select(n => "@" + n + " AS " + n)) + (ids.Length > 0 ? ", " + ids + " AS Temp" : "");
		}

		internal static DataView View(params int[] ids)
		{
			return View("LookUpID", ids);
		}

		internal static DataView View(string column, params int[] ids)
		{
			DataTable table = new DataTable();
			table.Columns.Add(column, typeof(int));
			foreach (int id in ids)
				table.Rows.Add(id);
			return table.DefaultView;
		}

		internal static ProcessParameters Params(params object[] namesAndValues)
		{
			ProcessParameters parameters = new ProcessParameters();
			// Names and values alternate; an odd count throws at the missing value.
			for (int i = 0; i < namesAndValues.Length; i += 2)
				parameters.Add((string)namesAndValues[i], namesAndValues[i + 1]);
			return parameters;
		}

		/// <summary>A table's rows as text: values split by '|', rows by '/'.</summary>
		internal static string Line(DataTable table)
		{
			// Invariant culture keeps '.' in numbers, and DBNull prints as empty.
			return string.Join("/", table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))));
		}
	}
}
