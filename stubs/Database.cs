// Stand-in for Enterprise Library 1.x's Microsoft.Practices.EnterpriseLibrary.Data.Database, which
// no registry serves, with only the members that the two parts call. Each database is a SQLite file
// ("Data Source=<file>") run through Mono.Data.Sqlite. SqlServerDatabase and OracleDatabase stand in
// for the two servers: each connection gets that server's catalog as TEMP views computed from
// SQLite's own schema, and each statement is rewritten where it uses dialect that SQLite lacks.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
	public abstract class Database
	{
		/// <summary>
		/// The user tables with their columns and indexes, which both catalogs are built on. A
		/// declared type such as "varchar(50)" gives the base type "varchar" and the size 50.
		/// </summary>
		private const string SchemaViews = @"
CREATE TEMP VIEW stub_tables AS SELECT name FROM main.sqlite_master
  WHERE type = 'table' AND name NOT LIKE 'sqlite\_%' ESCAPE '\' AND name <> 'stub_procedure';
CREATE TEMP VIEW stub_columns AS
  SELECT t.name AS tname, c.cid, c.name AS cname, c.""notnull"",
    lower(trim(CASE WHEN instr(c.type, '(') THEN substr(c.type, 1, instr(c.type, '(') - 1) ELSE c.type END)) AS base,
    CASE WHEN instr(c.type, '(') THEN CAST(substr(c.type, instr(c.type, '(') + 1) AS INTEGER) END AS size
  FROM stub_tables t, pragma_table_info(t.name) c;
CREATE TEMP VIEW stub_index_columns AS
  SELECT t.name AS tname, i.seq, i.name AS iname, i.""unique"", k.cid, k.name AS cname, k.seqno
  FROM stub_tables t, pragma_index_list(t.name) i, pragma_index_info(i.name) k WHERE i.origin = 'c';
";

		private readonly string connectionString;

		static Database()
		{
			SqliteFunction.RegisterFunction(typeof(OracleToDate));
			SqliteFunction.RegisterFunction(typeof(SqlServerDateTime));
		}

		protected Database(string connectionString)
		{
			this.connectionString = connectionString;
		}

		protected string ConnectionString
		{
			get { return connectionString; }
		}

		/// <summary>
		/// An unopened connection of the type that the server's own provider gives.
		/// </summary>
		public abstract IDbConnection GetConnection();

		/// <summary>
		/// The server's catalog as TEMP views over the stub_ views.
		/// </summary>
		protected abstract string CatalogViews { get; }

		/// <summary>
		/// The statement with the server's dialect that SQLite lacks put into SQLite's.
		/// </summary>
		protected abstract string Rewrite(string commandText);

		protected SqliteConnection Open()
		{
			SqliteConnection connection = new SqliteConnection(connectionString);
			connection.Open();
			using (SqliteCommand views = new SqliteCommand(SchemaViews + CatalogViews, connection))
				views.ExecuteNonQuery();
			return connection;
		}

		private SqliteCommand Command(SqliteConnection connection, string commandText)
		{
			return new SqliteCommand(Rewrite(commandText), connection);
		}

		public DataSet ExecuteDataSet(CommandType commandType, string commandText)
		{
			DataSet dataSet = new DataSet();
			using (SqliteConnection connection = Open())
			using (SqliteDataAdapter adapter = new SqliteDataAdapter(Command(connection, commandText)))
				adapter.Fill(dataSet);
			return dataSet;
		}

		/// <summary>
		/// The connection stays open until the reader is closed.
		/// </summary>
		public IDataReader ExecuteReader(CommandType commandType, string commandText)
		{
			SqliteConnection connection = Open();
			try
			{
				return Command(connection, commandText).ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				connection.Dispose();
				throw;
			}
		}

		public object ExecuteScalar(CommandType commandType, string commandText)
		{
			using (SqliteConnection connection = Open())
			using (SqliteCommand command = Command(connection, commandText))
				return command.ExecuteScalar();
		}

		public virtual int ExecuteNonQuery(CommandType commandType, string commandText)
		{
			using (SqliteConnection connection = Open())
			using (SqliteCommand command = Command(connection, commandText))
				return command.ExecuteNonQuery();
		}

		public int ExecuteNonQuery(DBCommandWrapper command)
		{
			return ExecuteNonQuery(CommandType.Text, command.CommandText);
		}

		public DBCommandWrapper GetSqlStringCommandWrapper(string query)
		{
			return new DBCommandWrapper(query);
		}

		/// <summary>
		/// Runs a stored procedure of the database with the values bound to its parameters in order.
		/// </summary>
		public abstract int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues);

		/// <summary>
		/// Forgets the procedure parameters read so far, so that a changed procedure is read again.
		/// </summary>
		public abstract void ClearParameterCache();
	}
}
