// Stand-in for SQL Server: the provider factory a DataLib is given on machines without SQL Server.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public sealed class StandInFactory : DbProviderFactory
	{
		public static readonly StandInFactory Instance = new StandInFactory();

		public override DbConnection CreateConnection()
		{
			return new StandInConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new StandInCommand();
		}

		public override DbParameter CreateParameter()
		{
			return new SqliteParameter();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new StandInDataAdapter();
		}
	}

	public sealed class StandInDataAdapter : DbDataAdapter
	{
	}
}
