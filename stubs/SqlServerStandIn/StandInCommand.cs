// Stand-in for SQL Server: a command that runs the few T-SQL shapes the report DAL sends on SQLite.
// GO batches; CREATE PROCEDURE (stored in the database, body = statements split by ';');
// EXEC/EXECUTE and StoredProcedure calls; three-part names; #temp tables; CommonLib's OBJECT_ID drop.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public sealed class StandInCommand : DbCommand
	{
		private static readonly string[] SqlWords = { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "IF", "WITH", "ALTER", "SET", "BEGIN", "COMMIT", "ROLLBACK", "PRAGMA", "REPLACE", "VALUES" };
		private readonly StandInParameterCollection parameters = new StandInParameterCollection();

		public override string CommandText { get; set; }

		/// <summary>
		/// Never read, and 0 by default; SqlCommand defaults to 30 seconds and stops a command that
		/// runs longer.
		/// </summary>
		public override int CommandTimeout { get; set; }

		public override CommandType CommandType { get; set; } = CommandType.Text;

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbConnection DbConnection { get; set; }

		protected override DbParameterCollection DbParameterCollection => parameters;

		protected override DbTransaction DbTransaction { get; set; }

		private StandInConnection StandInConnection => (StandInConnection)DbConnection;

		public override void Cancel()
		{
		}

		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return new SqliteParameter();
		}

		public override int ExecuteNonQuery()
		{
			Run();
			// Always -1, where SqlCommand returns the rows affected by INSERT, UPDATE and DELETE.
			return -1;
		}

		public override object ExecuteScalar()
		{
			// Throws, where SqlCommand returns the first column of the first row.
			throw new NotSupportedException();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			List<DataTable> results = Run();
			return new DataTableReader(results.Count > 0 ? results.ToArray() : new[] { new DataTable() });
		}

		private List<DataTable> Run()
		{
			List<DataTable> results = new List<DataTable>();
			if (CommandType == CommandType.StoredProcedure)
			{
				Call(CommandText.Trim(), null, results);
				return results;
			}
			// GO is split off here; SQL Server rejects GO sent through SqlCommand, since only
			// client tools treat it as a batch separator.
			foreach (string batch in Regex.Split(CommandText, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
			{
				RunBatch(Regex.Replace(batch, @"^\s*--.*$", "", RegexOptions.Multiline).Trim(), results);
			}
			return results;
		}

		private void RunBatch(string batch, List<DataTable> results)
		{
			if (batch.Length == 0)
				return;
			Match create = Regex.Match(batch, @"^CREATE\s+PROC(?:EDURE)?\s+([\w.\[\]]+)\s*\(?\s*((?:@.*?)?)\)?\s+AS\s+(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			if (create.Success)
			{
				string names = string.Join(",", create.Groups[2].Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
					.Select(p => p.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)[0]));
				Sql("INSERT OR REPLACE INTO StandInProcedures (Name, Parameters, Body) VALUES (@n, @p, @b)",
					new Dictionary<string, object> { { "@n", ObjectName(create.Groups[1].Value) }, { "@p", names }, { "@b", create.Groups[3].Value } }, null);
				return;
			}
			Match call = Regex.Match(batch, @"^(EXEC(?:UTE)?\s+)?([\w.\[\]]+)(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			if (call.Groups[1].Success || !SqlWords.Contains(call.Groups[2].Value.ToUpperInvariant()))
			{
				Call(call.Groups[2].Value, Arguments(call.Groups[3].Value), results);
				return;
			}
			Sql(batch, parameters.Cast<DbParameter>().ToDictionary(p => "@" + p.ParameterName.TrimStart('@'), p => p.Value), results);
		}

		/// <summary>Runs a stored procedure: positional arguments, or (arguments null) the command's parameters by name.</summary>
		private void Call(string name, List<object> arguments, List<DataTable> results)
		{
			List<DataTable> found = new List<DataTable>();
			Sql("SELECT Parameters, Body FROM StandInProcedures WHERE Name = @n", new Dictionary<string, object> { { "@n", ObjectName(name) } }, found);
			if (found[0].Rows.Count == 0)
				throw new SqliteException("Could not find stored procedure '" + ObjectName(name) + "'.", 2812);

			string[] declared = ((string)found[0].Rows[0]["Parameters"]).Split(',', StringSplitOptions.RemoveEmptyEntries);
			Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < declared.Length; i++)
			{
				int index = parameters.IndexOf(declared[i]);
				// A missing positional argument becomes null, and parameter defaults were dropped
				// when the procedure was stored; SQL Server uses the default or reports the
				// missing parameter.
				if (arguments != null)
					values[declared[i]] = i < arguments.Count ? arguments[i] : null;
				else
					values[declared[i]] = index >= 0 && parameters[index].Direction != ParameterDirection.Output ? Value(parameters[index]) : null;
			}

			foreach (string statement in SplitOutsideLiterals((string)found[0].Rows[0]["Body"], ';'))
			{
				Match set = Regex.Match(statement.Trim(), @"^SET\s+(@\w+)\s*=\s*(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
				if (set.Success)
				{
					List<DataTable> value = new List<DataTable>();
					Sql("SELECT " + set.Groups[2].Value, values, value);
					values[set.Groups[1].Value] = value[0].Rows.Count > 0 ? value[0].Rows[0][0] : null;
				}
				else if (statement.Trim().Length > 0)
				{
					Sql(statement, values, results);
				}
			}

			// Output parameters get values back only for CommandType.StoredProcedure calls; an
			// EXEC in the text leaves them unset, whereas SQL Server fills OUTPUT arguments.
			if (arguments == null)
			{
				foreach (DbParameter parameter in parameters)
				{
					string key = "@" + parameter.ParameterName.TrimStart('@');
					if (parameter.Direction != ParameterDirection.Input && values.ContainsKey(key))
						parameter.Value = values[key] ?? DBNull.Value;
				}
			}
		}

		/// <summary>Runs T-SQL text on SQLite; each statement that yields columns adds a result set.</summary>
		private void Sql(string text, IDictionary<string, object> values, List<DataTable> results)
		{
			using (SqliteCommand command = StandInConnection.Inner.CreateCommand())
			{
				command.Transaction = StandInConnection.Transaction?.Inner;
				command.CommandText = Translate(text);
				foreach (KeyValuePair<string, object> value in values)
				{
					// Decimal values go to SQLite as double, losing the exact decimal precision
					// SQL Server keeps.
					command.Parameters.AddWithValue(value.Key, value.Value is decimal ? Convert.ToDouble(value.Value) : value.Value ?? DBNull.Value);
				}
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					do
					{
						if (reader.FieldCount > 0 && results != null)
							results.Add(Read(reader));
					} while (reader.NextResult());
				}
			}
		}

		private static DataTable Read(SqliteDataReader reader)
		{
			List<object[]> rows = new List<object[]>();
			while (reader.Read())
			{
				object[] row = new object[reader.FieldCount];
				reader.GetValues(row);
				rows.Add(row);
			}
			DataTable table = new DataTable();
			for (int i = 0; i < reader.FieldCount; i++)
			{
				// Column types come from the values read: none gives string, long mixed with
				// double gives double; SqlClient uses the result's declared column types.
				Type[] types = rows.Select(r => r[i]).Where(v => v != DBNull.Value).Select(v => v.GetType()).Distinct().ToArray();
				Type type = types.Length == 1 ? types[0]
					: types.Length == 0 ? typeof(string)
					: types.All(t => t == typeof(long) || t == typeof(double)) ? typeof(double) : typeof(object);
				string name = reader.GetName(i);
				table.Columns.Add(table.Columns.Contains(name) ? name + i : name, type);
			}
			foreach (object[] row in rows)
				table.Rows.Add(row);
			return table;
		}

		/// <summary>T-SQL to SQLite: the OBJECT_ID drop, three-part names, CREATE TABLE #X, SELECT ... INTO #X, #X.</summary>
		private static string Translate(string text)
		{
			text = Regex.Replace(text, @"IF\s+OBJECT_ID\s*\(\s*'tempdb\.\.(#\w+)'\s*\)\s+IS\s+NOT\s+NULL\s+DROP\s+TABLE\s+#\w+", "DROP TABLE IF EXISTS $1", RegexOptions.IgnoreCase);
			StringBuilder sql = new StringBuilder();
			string[] parts = Regex.Split(text, @"('(?:[^']|'')*')");
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				if (i % 2 == 0)
				{
					// The database and owner parts of a three-part name are dropped, so every such
					// name resolves in the one SQLite database, whatever database it names.
					part = Regex.Replace(part, @"[\w\[\]]+\.[\w\[\]]*\.([\w\[\]]+)", "$1");
					part = Regex.Replace(part, @"CREATE\s+TABLE\s+#", "CREATE TEMP TABLE #", RegexOptions.IgnoreCase);
					part = Regex.Replace(part, @"SELECT\s+([^;]*?)\s+INTO\s+(#\w+)\s+FROM\b", "CREATE TEMP TABLE $2 AS SELECT $1 FROM", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					part = Regex.Replace(part, @"#(\w+)", "\"#$1\"");
				}
				sql.Append(part);
			}
			return sql.ToString();
		}

		/// <summary>EXEC arguments: 'text', numbers, NULL, bare words, @parameters of this command.</summary>
		private List<object> Arguments(string text)
		{
			List<object> arguments = new List<object>();
			foreach (string raw in SplitOutsideLiterals(text, ','))
			{
				string argument = raw.Trim();
				if (argument.Length == 0 && arguments.Count == 0 && text.Trim().Length == 0)
					break;
				if (argument.StartsWith("'") || argument.StartsWith("N'"))
					arguments.Add(argument.Substring(argument.IndexOf('\'') + 1, argument.Length - argument.IndexOf('\'') - 2).Replace("''", "'"));
				else if (argument.StartsWith("@"))
					arguments.Add(parameters.IndexOf(argument) >= 0 && parameters[argument].Value != DBNull.Value ? Value(parameters[argument]) : null);
				else if (argument.Equals("NULL", StringComparison.OrdinalIgnoreCase))
					arguments.Add(null);
				else if (Regex.IsMatch(argument, @"^-?\d+$"))
					arguments.Add(long.Parse(argument, CultureInfo.InvariantCulture));
				else if (Regex.IsMatch(argument, @"^-?\d*\.\d+$"))
					arguments.Add(double.Parse(argument, CultureInfo.InvariantCulture));
				else
					arguments.Add(argument);
			}
			return arguments;
		}

		/// <summary>A parameter's value as SqlClient sends it: text in a number or bit parameter becomes that number.</summary>
		private static object Value(DbParameter parameter)
		{
			if (!(parameter.Value is string text))
				return parameter.Value;
			switch (parameter.DbType)
			{
				case DbType.Boolean:
					return text.Trim() == "1" || text.Trim() != "0" && bool.Parse(text) ? 1L : 0L;
				case DbType.Byte: case DbType.SByte: case DbType.Int16: case DbType.Int32: case DbType.Int64:
					return long.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Decimal: case DbType.Double: case DbType.Single: case DbType.Currency:
					return double.Parse(text, CultureInfo.InvariantCulture);
				default:
					return text;
			}
		}

		private static List<string> SplitOutsideLiterals(string text, char separator)
		{
			List<string> pieces = new List<string>();
			StringBuilder piece = new StringBuilder();
			bool inLiteral = false;
			foreach (char c in text)
			{
				if (c == '\'')
					inLiteral = !inLiteral;
				if (c == separator && !inLiteral)
				{
					pieces.Add(piece.ToString());
					piece.Clear();
				}
				else
				{
					piece.Append(c);
				}
			}
			pieces.Add(piece.ToString());
			return pieces;
		}

		private static string ObjectName(string name)
		{
			return name.Trim().Split('.').Last().Trim('[', ']');
		}
	}
}
