/*
 * Runs SQL text and stored procedures for reports over one connection made by the given provider
 * factory. Overloads without a connection go through GetConnection, which creates the connection
 * once and reopens it whenever it is not open, so every call shares one session and its temporary
 * tables. Queries pass through CreateCommand and Fill, which uses the factory's data adapter;
 * GetDataTable then detaches the first table of the result. After each run the command's
 * parameters are cleared, so the caller's parameter objects are free to be added to another
 * command.
 */
using System.Data;
using System.Data.Common;

namespace Bralerio.Shared.DataAccess
{
	/// <summary>
	/// Provider-neutral data access for the reports: one connection per DataLib, opened on first use
	/// and handed out again, so the #temp tables a report makes are seen by its procedure.
	/// </summary>
	public class DataLib
	{
		private DbProviderFactory factory = null;
		private string connectionString = null;
		private DbConnection connection = null;

		public DataLib(DbProviderFactory factory, string connectionString)
		{
			this.factory = factory;
			this.connectionString = connectionString;
		}

		public string DBInUse
		{
			// Reading this opens the connection if it is not already open.
			get { return ((DbConnection)GetConnection()).Database; }
		}

		public IDbConnection GetConnection()
		{
			if (connection == null)
			{
				connection = factory.CreateConnection();
				connection.ConnectionString = connectionString;
			}
			if (connection.State != ConnectionState.Open)
				connection.Open();
			return connection;
		}

		public DataSet ExecuteDataset(CommandType commandType, string commandText)
		{
			return ExecuteDataset(GetConnection(), commandType, commandText, null);
		}

		public DataSet ExecuteDataset(CommandType commandType, string commandText, IDbDataParameter[] parameters)
		{
			return ExecuteDataset(GetConnection(), commandType, commandText, parameters);
		}

		public DataSet ExecuteDataset(IDbConnection conn, CommandType commandType, string commandText)
		{
			return ExecuteDataset(conn, commandType, commandText, null);
		}

		/// <summary>
		/// Runs on the given connection, not the shared one, and with no transaction.
		/// </summary>
		public DataSet ExecuteDataset(IDbConnection conn, CommandType commandType, string commandText, IDbDataParameter[] parameters)
		{
			return Fill(CreateCommand(conn, null, commandType, commandText, parameters));
		}

		public DataSet ExecuteDataset(IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] parameters)
		{
			// The command runs on the transaction's own connection, as a command in a transaction
			// must.
			return Fill(CreateCommand(transaction.Connection, transaction, commandType, commandText, parameters));
		}

		public DataTable GetDataTable(string commandText)
		{
			return GetDataTable(commandText, CommandType.Text);
		}

		public DataTable GetDataTable(string commandText, CommandType commandType)
		{
			return TakeFirstTable(ExecuteDataset(commandType, commandText), null);
		}

		public DataTable GetDataTable(IDbConnection conn, string commandText, string tableName)
		{
			return TakeFirstTable(ExecuteDataset(conn, CommandType.Text, commandText), tableName);
		}

		public int ExecuteNonQuery(CommandType commandType, string commandText)
		{
			return ExecuteNonQuery(GetConnection(), commandType, commandText, null);
		}

		public int ExecuteNonQuery(CommandType commandType, string commandText, IDbDataParameter[] parameters)
		{
			return ExecuteNonQuery(GetConnection(), commandType, commandText, parameters);
		}

		public int ExecuteNonQuery(IDbConnection conn, CommandType commandType, string commandText, IDbDataParameter[] parameters)
		{
			DbCommand command = CreateCommand(conn, null, commandType, commandText, parameters);
			try
			{
				return command.ExecuteNonQuery();
			}
			finally
			{
				command.Parameters.Clear();
			}
		}

		private DbCommand CreateCommand(IDbConnection conn, IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] parameters)
		{
			DbCommand command = (DbCommand)conn.CreateCommand();
			command.CommandType = commandType;
			command.CommandText = commandText;
			command.Transaction = (DbTransaction)transaction;
			if (parameters != null)
			{
				foreach (IDbDataParameter parameter in parameters)
				{
					// Null entries are skipped, so an array may leave optional parameters null.
					if (parameter != null)
						command.Parameters.Add(parameter);
				}
			}
			return command;
		}

		private DataSet Fill(DbCommand command)
		{
			DbDataAdapter adapter = factory.CreateDataAdapter();
			DataSet dataSet = new DataSet();
			try
			{
				adapter.SelectCommand = command;
				// Each result set becomes its own table, named Table, Table1 and so on; a closed
				// connection is opened for the fill and closed after.
				adapter.Fill(dataSet);
			}
			finally
			{
				command.Parameters.Clear();
			}
			return dataSet;
		}

		private static DataTable TakeFirstTable(DataSet dataSet, string tableName)
		{
			// A query with no result set yields a new empty table; the first table is removed from
			// its DataSet so it can be added to another, since a table belongs to at most one
			// DataSet.
			DataTable dataTable = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();
			if (dataTable.DataSet == dataSet)
				dataSet.Tables.Remove(dataTable);
			if (tableName != null)
				dataTable.TableName = tableName;
			return dataTable;
		}
	}
}
