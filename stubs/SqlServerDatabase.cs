// Stand-in for a SQL Server server, which can't be had here: a SQLite file with SQL Server's catalog
// (sysobjects, syscolumns, systypes, sysindexes, sysindexkeys) whose names compare without case, as
// SQL Server's default collation does, and with the T-SQL that SQLite lacks rewritten: select top N,
// if(exists(...)) select 1; else select 0;, CREATE CLUSTERED INDEX, 0x binary literals. Like SQL
// Server, it turns text inserted into a datetime column into a date.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
	public class SqlServerDatabase : Database
	{
		/// <summary>
		/// A declared type without a size gets the byte length SQL Server gives it. SQLite's indexes
		/// are all nonclustered, so their ids start at 2 as SQL Server's nonclustered ones do.
		/// </summary>
		private const string Views = @"
CREATE TEMP VIEW sysobjects AS
  SELECT name COLLATE NOCASE AS id, name COLLATE NOCASE AS name, 'U' AS type, 'U' AS xtype FROM stub_tables;
CREATE TEMP VIEW syscolumns AS
  SELECT tname COLLATE NOCASE AS id, cname COLLATE NOCASE AS name, base AS xtype,
    coalesce(size, CASE WHEN base IN ('bigint', 'datetime', 'float', 'money') THEN 8
      WHEN base IN ('int', 'real', 'smalldatetime') THEN 4 WHEN base = 'smallint' THEN 2
      WHEN base IN ('text', 'ntext', 'image', 'uniqueidentifier') THEN 16
      WHEN base IN ('decimal', 'numeric') THEN 9 ELSE 1 END) AS length,
    1 - ""notnull"" AS isnullable, cid + 1 AS colorder, cid + 1 AS colid
  FROM stub_columns;
CREATE TEMP VIEW systypes AS SELECT DISTINCT xtype AS name, xtype FROM syscolumns;
CREATE TEMP VIEW sysindexes AS
  SELECT DISTINCT tname COLLATE NOCASE AS id, seq + 2 AS indid, iname COLLATE NOCASE AS name FROM stub_index_columns;
CREATE TEMP VIEW sysindexkeys AS
  SELECT tname COLLATE NOCASE AS id, seq + 2 AS indid, cid + 1 AS colid FROM stub_index_columns;
";

		private static readonly Regex Top = new Regex(@"^\s*select\s+top\s+(\d+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex IfExists = new Regex(@"^\s*if\s*\(\s*exists\s*(\(.*\))\s*\)\s*select\s+(\w+)\s*;\s*else\s+select\s+(\w+)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex Clustered = new Regex(@"\bcreate\s+clustered\s+index\b", RegexOptions.IgnoreCase);
		/// <summary>
		/// A quoted string, left as it is, or a 0x binary literal, which becomes SQLite's X'..'.
		/// </summary>
		private static readonly Regex BinaryLiteral = new Regex(@"'(?:[^']|'')*'|\b0x([0-9A-Fa-f]*)");
		private static readonly Regex CreateTable = new Regex(@"^\s*create\s+table\s+(\w+)", RegexOptions.IgnoreCase);

		public SqlServerDatabase(string connectionString) : base(connectionString)
		{
		}

		/// <summary>
		/// A SqlConnection on the configured string, which is how callers tell SQL Server.
		/// </summary>
		public override IDbConnection GetConnection()
		{
			return new SqlConnection(ConnectionString);
		}

		protected override string CatalogViews
		{
			get { return Views; }
		}

		protected override string Rewrite(string commandText)
		{
			string sql = Top.Replace(commandText, "select $2 LIMIT $1");
			sql = IfExists.Replace(sql, "select case when exists $1 then $2 else $3 end");
			sql = BinaryLiteral.Replace(sql, literal => literal.Groups[1].Success ? "X'" + literal.Groups[1].Value + "'" : literal.Value);
			return Clustered.Replace(sql, "CREATE INDEX");
		}

		public override int ExecuteNonQuery(CommandType commandType, string commandText)
		{
			int result = base.ExecuteNonQuery(commandType, commandText);
			Match table = CreateTable.Match(commandText);
			if (table.Success)
				ConvertDateText(table.Groups[1].Value);
			return result;
		}

		/// <summary>
		/// SQLite keeps text inserted into a datetime column as it is; a trigger on the new table
		/// turns it into a date, as SQL Server does on insert.
		/// </summary>
		private void ConvertDateText(string table)
		{
			using (SqliteConnection connection = Open())
			{
				List<string> conversions = new List<string>();
				using (SqliteCommand columns = new SqliteCommand("SELECT cname FROM stub_columns WHERE tname = @table AND base IN ('datetime', 'smalldatetime')", connection))
				{
					columns.Parameters.AddWithValue("@table", table);
					using (IDataReader reader = columns.ExecuteReader())
						while (reader.Read())
							conversions.Add(string.Format("[{0}] = sqlserver_datetime([{0}])", reader.GetString(0)));
				}
				if (conversions.Count == 0)
					return;
				string trigger = string.Format("CREATE TRIGGER [{0}_datetime] AFTER INSERT ON [{0}] BEGIN UPDATE [{0}] SET {1} WHERE rowid = NEW.rowid; END",
					table, string.Join(", ", conversions.ToArray()));
				using (SqliteCommand create = new SqliteCommand(trigger, connection))
					create.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// This server holds no stored procedures.
		/// </summary>
		public override int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
		{
			throw new SqliteException("Could not find stored procedure '" + storedProcedureName + "'.");
		}

		public override void ClearParameterCache()
		{
		}
	}

	/// <summary>
	/// sqlserver_datetime(value): text that reads as a date and time in the current culture, as
	/// "yyyy-MM-dd HH:mm:ss"; anything else unchanged.
	/// </summary>
	[SqliteFunction(Name = "sqlserver_datetime", Arguments = 1, FuncType = FunctionType.Scalar)]
	public class SqlServerDateTime : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			System.DateTime value;
			string text = args[0] as string;
			if (text != null && System.DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
				return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			return args[0];
		}
	}
}
