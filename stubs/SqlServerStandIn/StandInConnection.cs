// Stand-in for SQL Server: a connection over one SQLite connection (its connection string is SQLite's).
// SQLite's TEMP tables belong to the connection, as SQL Server's #temp tables belong to the session.
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public sealed class StandInConnection : DbConnection
	{
		internal readonly SqliteConnection Inner = new SqliteConnection();
		internal StandInTransaction Transaction;

		public override string ConnectionString
		{
			get { return Inner.ConnectionString; }
			set { Inner.ConnectionString = value; }
		}

		public override string Database => Inner.Database;

		public override string DataSource => Inner.DataSource;

		public override string ServerVersion => Inner.ServerVersion;

		public override ConnectionState State => Inner.State;

		/// <summary>
		/// Open also creates the StandInProcedures table that holds stored procedures;
		/// SqlConnection.Open only opens the session.
		/// </summary>
		public override void Open()
		{
			Inner.Open();
			using (SqliteCommand command = Inner.CreateCommand())
			{
				command.CommandText = "CREATE TABLE IF NOT EXISTS StandInProcedures (Name TEXT PRIMARY KEY COLLATE NOCASE, Parameters TEXT, Body TEXT)";
				command.ExecuteNonQuery();
			}
		}

		public override void Close()
		{
			Inner.Close();
		}

		public override void ChangeDatabase(string databaseName)
		{
			// Throws, where SqlConnection switches the current database.
			throw new NotSupportedException();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			// The isolation level is ignored; SqlConnection passes it to the server.
			Transaction = new StandInTransaction(this, Inner.BeginTransaction());
			return Transaction;
		}

		protected override DbCommand CreateDbCommand()
		{
			return new StandInCommand { Connection = this };
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Inner.Dispose();
			base.Dispose(disposing);
		}
	}

	public sealed class StandInTransaction : DbTransaction
	{
		private readonly StandInConnection connection;
		internal readonly SqliteTransaction Inner;

		internal StandInTransaction(StandInConnection connection, SqliteTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		protected override DbConnection DbConnection => connection;

		public override IsolationLevel IsolationLevel => Inner.IsolationLevel;

		public override void Commit()
		{
			Inner.Commit();
			connection.Transaction = null;
		}

		public override void Rollback()
		{
			Inner.Rollback();
			connection.Transaction = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && connection.Transaction == this)
				connection.Transaction = null;
			if (disposing)
				Inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
