// Stand-in for Enterprise Library 1.x's Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory,
// which no registry serves. It reads the named entry of the program's connectionStrings: provider
// System.Data.SqlClient gives the SQL Server stand-in, System.Data.OracleClient the Oracle one.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
	public static class DatabaseFactory
	{
		public static Database CreateDatabase(string name)
		{
			ConnectionStringSettings entry = System.Configuration.ConfigurationManager.ConnectionStrings[name];
			if (entry == null)
				throw new ConfigurationErrorsException("The program's configuration has no connection string named '" + name + "'.");
			switch (entry.ProviderName)
			{
				case "System.Data.SqlClient":
					return new SqlServerDatabase(entry.ConnectionString);
				case "System.Data.OracleClient":
					return new OracleDatabase(entry.ConnectionString);
				default:
					throw new ConfigurationErrorsException("Connection string '" + name + "' names the unknown provider '" + entry.ProviderName + "'.");
			}
		}
	}
}
