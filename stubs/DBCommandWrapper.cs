// Stand-in for Enterprise Library 1.x's Microsoft.Practices.EnterpriseLibrary.Data.DBCommandWrapper,
// which no registry serves: a SQL statement that Database.GetSqlStringCommandWrapper made, for
// Database.ExecuteNonQuery(DBCommandWrapper) to run.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
	public class DBCommandWrapper
	{
		private readonly string commandText;

		internal DBCommandWrapper(string commandText)
		{
			this.commandText = commandText;
		}

		public string CommandText
		{
			get { return commandText; }
		}
	}
}
