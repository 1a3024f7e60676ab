// The report host's part: a DataLib on the SQL Server stand-in, the seed script, the report class by name,
// its ProcessParameters, the call, and what came back.
// dotnet run --project example -- <seed.sql> <ReportClass> [<methodName>] [Name=Value ...]
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using SqlServerStandIn;

internal static class Program
{
	private static int Main(string[] args)
	{
		try
		{
			// An in-memory SQLite database lasts only while its connection is open; DataLib keeps
			// reusing one connection, so the tables and procedures the seed script makes are still
			// there when the report runs.
			DataLib dataLib = new DataLib(StandInFactory.Instance, "Data Source=:memory:");
			dataLib.ExecuteNonQuery(CommandType.Text, File.ReadAllText(args[0]));

			// Single throws unless exactly one exported type with that name implements either
			// report interface; like every failure here, that prints the message and returns 1.
			Type reportType = typeof(PurchaseMaster).Assembly.GetExportedTypes().Single(t => t.Name == args[1]
				&& (typeof(IProcessReportData).IsAssignableFrom(t) || typeof(IProcessReportDataEx).IsAssignableFrom(t)));
			object report = Activator.CreateInstance(reportType, dataLib);

			int next = 2;
			// A third argument without '=' is the method name and selects ProcessReportDataEx:
			// "Sales Monthly A=1" gives method Monthly and parameter A, while "Sales A=1" calls
			// ProcessReportData.
			string methodName = args.Length > 2 && !args[2].Contains('=') ? args[next++] : null;
			ProcessParameters parameters = new ProcessParameters();
			Dictionary<string, object> given = new Dictionary<string, object>();
			foreach (string arg in args.Skip(next))
			{
				// An argument without '=' makes Substring throw; a repeated name keeps its last
				// value.
				string name = arg.Substring(0, arg.IndexOf('='));
				given[name] = Parse(arg.Substring(arg.IndexOf('=') + 1));
				parameters.Add(name, given[name]);
			}

			DataSet result = methodName == null
				? ((IProcessReportData)report).ProcessReportData(parameters)
				: ((IProcessReportDataEx)report).ProcessReportDataEx(parameters, methodName);

			Print(result);
			// Prints only parameters the report changed: Equals compares numbers and strings by
			// value, so a byte 1 replaced by an int 1 is printed, as the types differ.
			foreach (KeyValuePair<string, object> item in given.Where(g => !Equals(parameters.Item(g.Key).Value, g.Value)))
				Console.WriteLine("{0} = {1}", item.Key, parameters.Item(item.Key).Value);
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
			return 1;
		}
	}

	/// <summary>Col:1,2,3 a DataView, null a null value, (byte)1 a byte, anything else the text.</summary>
	private static object Parse(string value)
	{
		// Any word, a colon and the rest becomes a one-column view: "Id:1,-2" gives int rows 1 and
		// -2, "Id:a,1" string rows, and "Id:" an int column with no rows.
		Match view = Regex.Match(value, @"^(\w+):(.*)$");
		if (view.Success)
		{
			string[] rows = view.Groups[2].Value.Split(',', StringSplitOptions.RemoveEmptyEntries);
			bool whole = rows.All(r => Regex.IsMatch(r, @"^-?\d+$"));
			DataTable table = new DataTable();
			table.Columns.Add(view.Groups[1].Value, whole ? typeof(int) : typeof(string));
			foreach (string row in rows)
				table.Rows.Add(whole ? (object)int.Parse(row) : row);
			return table.DefaultView;
		}
		if (value == "null")
			return null;
		if (value.StartsWith("(byte)"))
			return byte.Parse(value.Substring(6));
		return value;
	}

	private static void Print(DataSet result)
	{
		if (result == null)
		{
			Console.WriteLine("(no DataSet)");
			return;
		}
		Console.WriteLine("DataSet {0}", result.DataSetName);
		foreach (DataTable table in result.Tables)
		{
			Console.WriteLine("Table {0}", table.TableName);
			Console.WriteLine("  " + string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
			foreach (DataRow row in table.Rows)
				Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
		}
	}
}
