// Stand-in for an Oracle server, which can't be had here: a SQLite file with Oracle's catalog (obj,
// col, user_indexes, user_ind_columns) holding names in upper case, as Oracle's does, and with the
// PL/SQL that SQLite lacks put into SQLite's: rownum conditions, the ideographic space U+3000 as
// white space, to_date(text, format), and CREATE OR REPLACE PROCEDURE. A procedure is kept in the
// database's table stub_procedure, listed in obj as a PROCEDURE, and run by name with its values.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
	public class OracleDatabase : Database
	{
		private const string Views = @"
CREATE TABLE IF NOT EXISTS main.stub_procedure (name TEXT PRIMARY KEY, parameters TEXT, body TEXT, status TEXT);
CREATE TEMP VIEW obj AS
  SELECT upper(name) AS object_name, 'TABLE' AS object_type, 'VALID' AS status FROM stub_tables
  UNION ALL SELECT name, 'PROCEDURE', status FROM main.stub_procedure;
CREATE TEMP VIEW col AS
  SELECT upper(tname) AS tname, upper(cname) AS cname, upper(base) AS coltype,
    coalesce(size, CASE base WHEN 'date' THEN 7 WHEN 'clob' THEN 4000 WHEN 'blob' THEN 4000 ELSE 22 END) AS width,
    CASE ""notnull"" WHEN 1 THEN 'NOT NULL' ELSE 'NULL' END AS nulls
  FROM stub_columns;
CREATE TEMP VIEW user_indexes AS
  SELECT DISTINCT upper(iname) AS index_name, upper(tname) AS table_name,
    CASE ""unique"" WHEN 1 THEN 'UNIQUE' ELSE 'NONUNIQUE' END AS uniqueness
  FROM stub_index_columns;
CREATE TEMP VIEW user_ind_columns AS
  SELECT upper(iname) AS index_name, upper(tname) AS table_name, upper(cname) AS column_name, seqno + 1 AS column_position
  FROM stub_index_columns;
";

		private static readonly Regex Rownum = new Regex(@"\brownum\s*(<=?)\s*(\d+)", RegexOptions.IgnoreCase);
		private static readonly Regex CreateProcedure = new Regex(@"^\s*create\s+or\s+replace\s+procedure\s+(\w+)\s*\((.*?)\)\s*as\s+begin\b(.*)\bend\s+\1\s*;\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		/// <summary>
		/// Procedures read from the database so far, by name.
		/// </summary>
		private readonly Dictionary<string, Procedure> parameterCache = new Dictionary<string, Procedure>();

		public OracleDatabase(string connectionString) : base(connectionString)
		{
		}

		/// <summary>
		/// Any connection other than a SqlConnection tells Oracle: here SQLite's own.
		/// </summary>
		public override IDbConnection GetConnection()
		{
			return new SqliteConnection(ConnectionString);
		}

		protected override string CatalogViews
		{
			get { return Views; }
		}

		/// <summary>
		/// A condition "rownum &lt;= N" or "rownum &lt; N" becomes a LIMIT on the statement.
		/// </summary>
		protected override string Rewrite(string commandText)
		{
			string sql = commandText.Replace('\u3000', ' ');
			Match rownum = Rownum.Match(sql);
			if (!rownum.Success)
				return sql;
			int limit = int.Parse(rownum.Groups[2].Value) - (rownum.Groups[1].Value == "<" ? 1 : 0);
			return sql.Substring(0, rownum.Index) + "1 = 1" + sql.Substring(rownum.Index + rownum.Length) + " LIMIT " + limit;
		}

		public override int ExecuteNonQuery(CommandType commandType, string commandText)
		{
			Match create = CreateProcedure.Match(commandText);
			if (!create.Success)
				return base.ExecuteNonQuery(commandType, commandText);

			List<string> parameters = new List<string>();
			foreach (string declaration in create.Groups[2].Value.Split(','))
				parameters.Add(declaration.Trim().Split(' ', '\t', '\n')[0]);
			Procedure procedure = new Procedure(create.Groups[1].Value.ToUpperInvariant(), parameters.ToArray(), create.Groups[3].Value);

			using (SqliteConnection connection = Open())
			{
				// Like Oracle, the procedure is kept even when it does not compile, marked INVALID.
				string status = "VALID";
				foreach (string statement in procedure.Statements)
					try
					{
						using (SqliteCommand check = procedure.Command("EXPLAIN " + statement, connection, new object[parameters.Count]))
							check.ExecuteNonQuery();
					}
					catch (SqliteException)
					{
						status = "INVALID";
					}
				using (SqliteCommand store = new SqliteCommand("INSERT OR REPLACE INTO stub_procedure (name, parameters, body, status) VALUES (@name, @parameters, @body, @status)", connection))
				{
					store.Parameters.AddWithValue("@name", procedure.Name);
					store.Parameters.AddWithValue("@parameters", string.Join(",", procedure.Parameters));
					store.Parameters.AddWithValue("@body", create.Groups[3].Value);
					store.Parameters.AddWithValue("@status", status);
					store.ExecuteNonQuery();
				}
			}
			return 0;
		}

		public override int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
		{
			string name = storedProcedureName.ToUpperInvariant();
			using (SqliteConnection connection = Open())
			{
				Procedure procedure;
				if (!parameterCache.TryGetValue(name, out procedure))
				{
					using (SqliteCommand read = new SqliteCommand("SELECT parameters, body FROM stub_procedure WHERE name = @name", connection))
					{
						read.Parameters.AddWithValue("@name", name);
						using (IDataReader reader = read.ExecuteReader())
						{
							if (!reader.Read())
								throw new SqliteException("PLS-00201: identifier '" + name + "' must be declared");
							procedure = new Procedure(name, reader.GetString(0).Split(','), reader.GetString(1));
						}
					}
					parameterCache[name] = procedure;
				}
				int rows = 0;
				foreach (string statement in procedure.Statements)
					using (SqliteCommand command = procedure.Command(statement, connection, parameterValues))
						rows += command.ExecuteNonQuery();
				return rows;
			}
		}

		public override void ClearParameterCache()
		{
			parameterCache.Clear();
		}

		/// <summary>
		/// A procedure's parameter names and the statements of its body, in which "name.parameter"
		/// stands for the parameter's value. Each statement commits on its own, so COMMIT is left out.
		/// </summary>
		private class Procedure
		{
			public readonly string Name;
			public readonly string[] Parameters;
			public readonly List<string> Statements = new List<string>();

			public Procedure(string name, string[] parameters, string body)
			{
				Name = name;
				Parameters = parameters;
				Regex reference = new Regex(@"\b" + name + @"\.(\w+)", RegexOptions.IgnoreCase);
				foreach (string part in body.Split(';'))
				{
					string statement = reference.Replace(part, "@$1").Trim();
					if (statement.Length > 0 && !statement.Equals("COMMIT", StringComparison.OrdinalIgnoreCase))
						Statements.Add(statement);
				}
			}

			public SqliteCommand Command(string statement, SqliteConnection connection, object[] values)
			{
				SqliteCommand command = new SqliteCommand(statement, connection);
				for (int i = 0; i < Parameters.Length; i++)
					command.Parameters.AddWithValue("@" + Parameters[i], values[i] ?? DBNull.Value);
				return command;
			}
		}
	}

	/// <summary>
	/// to_date(text, format): the text read by the Oracle date format (yyyy, mm, dd, hh24, mi, ss),
	/// given back as "yyyy-MM-dd HH:mm:ss", the form a DATE column is read back from.
	/// </summary>
	[SqliteFunction(Name = "to_date", Arguments = 2, FuncType = FunctionType.Scalar)]
	public class OracleToDate : SqliteFunction
	{
		private static readonly Dictionary<string, string> Formats = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "yyyy", "yyyy" }, { "mm", "MM" }, { "dd", "dd" }, { "hh24", "HH" }, { "mi", "mm" }, { "ss", "ss" },
		};

		public override object Invoke(object[] args)
		{
			if (args[0] == null || args[0] is DBNull)
				return DBNull.Value;
			string format = Regex.Replace(Convert.ToString(args[1], CultureInfo.InvariantCulture), "yyyy|mm|dd|hh24|mi|ss",
				token => Formats[token.Value], RegexOptions.IgnoreCase);
			return DateTime.ParseExact(Convert.ToString(args[0], CultureInfo.InvariantCulture), format, CultureInfo.InvariantCulture)
				.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
