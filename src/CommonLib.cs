using System;
using System.Data;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Temp tables that hand a report's filter lists to its stored procedures.
	/// </summary>
	public class CommonLib
	{
		private DataLib dataLibrary = null;

		public CommonLib(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}

		/// <summary>
		/// Drops #tableName only if it exists, so calling this for a table never created does
		/// nothing.
		/// </summary>
		public void DropTempTable(IDbConnection conObj, string tableName)
		{
			Execute(conObj, "IF OBJECT_ID('tempdb..#" + tableName + "') IS NOT NULL DROP TABLE #" + tableName, null);
		}

		/// <summary>
		/// (Re)creates #tableName with one column holding the view's column of that name, one row a row,
		/// and returns the temp table's name.
		/// </summary>
		public string CreateTempTable(IDbConnection conObj, string tableName, DataView dataView, string columnName)
		{
			Type columnType = dataView.Table.Columns[columnName].DataType;
			// Only these four integer types give an INT column. Every other type, including
			// decimals and dates, gives VARCHAR(8000).
			bool isInteger = columnType == typeof(int) || columnType == typeof(long) || columnType == typeof(short) || columnType == typeof(byte);

			// Dropping first keeps CREATE TABLE from failing when a table of this name is left
			// from an earlier report on the same connection.
			DropTempTable(conObj, tableName);
			Execute(conObj, "CREATE TABLE #" + tableName + " (" + columnName + (isInteger ? " INT)" : " VARCHAR(8000))"), null);
			foreach (DataRowView rowView in dataView)
			{
				// Issues one INSERT per row. A null cell is stored as NULL.
				Execute(conObj, "INSERT INTO #" + tableName + " (" + columnName + ") VALUES (@value)", rowView[columnName]);
			}
			return "#" + tableName;
		}

		private static void Execute(IDbConnection conObj, string sqlText, object value)
		{
			using (IDbCommand command = conObj.CreateCommand())
			{
				command.CommandText = sqlText;
				// Only statements that mention @value get a parameter, so the DROP and CREATE
				// statements run without one.
				if (sqlText.IndexOf("@value") >= 0)
				{
					IDbDataParameter parameter = command.CreateParameter();
					parameter.ParameterName = "@value";
					// A plain null would leave the parameter without a value, so it is replaced by
					// DBNull.
					parameter.Value = value ?? DBNull.Value;
					command.Parameters.Add(parameter);
				}
				command.ExecuteNonQuery();
			}
		}
	}
}
