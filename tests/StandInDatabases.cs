using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

// The tests share the working folder and the settings file in the test's own folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataExchanger.Tests
{
	/// <summary>
	/// Runs each test in a new folder holding the tests' two databases, left.db (SQL Server) and
	/// right.db (Oracle), seeded as below, with one part's SystemConfiguration.config in place.
	/// </summary>
	public abstract class StandInDatabases : IDisposable
	{
		protected const string SqlServer = "left.db";
		protected const string Oracle = "right.db";

		private readonly string previousFolder = Environment.CurrentDirectory;
		private readonly string folder = Path.Combine(Path.GetTempPath(), "dataexchanger-" + Guid.NewGuid().ToString("N"));

		protected StandInDatabases(string settings)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy(Path.Combine(bin, "settings", settings), Path.Combine(bin, "SystemConfiguration.config"), true);
			Directory.CreateDirectory(folder);
			Environment.CurrentDirectory = folder;
			Execute(SqlServer, @"CREATE TABLE Customers (Id int NOT NULL, Name varchar(50) NOT NULL, City nvarchar(40) NULL, Joined datetime NULL);
				CREATE INDEX IX_Customers_Name ON Customers (Name, City);
				INSERT INTO Customers VALUES (1, 'Zhang', 'Beijing', '2005-10-27 09:30:00'), (2, 'O''Brien', NULL, NULL), (3, 'Li', 'Shanghai', '2007-03-04 05:06:07');");
			Execute(Oracle, @"CREATE TABLE EMP (EMPNO NUMBER(4) NOT NULL, ENAME VARCHAR2(10) NOT NULL, HIREDATE DATE);
				CREATE INDEX IX_EMP_ENAME ON EMP (ENAME);
				INSERT INTO EMP VALUES (7369, 'SMITH', '1980-12-17 00:00:00'), (7499, 'O''NEIL|X', '1981-02-20 10:15:00');");
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = previousFolder;
			Directory.Delete(folder, true);
		}

		protected static void Execute(string database, string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(sql, connection))
					command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The rows of a query read straight from the SQLite file, as "a,b / c,d"; a date is shown as
		/// yyyy-MM-dd HH:mm:ss and NULL as nothing.
		/// </summary>
		protected static string Rows(string database, string sql)
		{
			List<string> rows = new List<string>();
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(sql, connection))
				using (SqliteDataReader reader = command.ExecuteReader())
					while (reader.Read())
					{
						string[] cells = new string[reader.FieldCount];
						for (int i = 0; i < cells.Length; i++)
						{
							object value = reader.GetValue(i);
							cells[i] = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, CultureInfo.InvariantCulture);
						}
						rows.Add(string.Join(",", cells));
					}
			}
			return string.Join(" / ", rows.ToArray());
		}

		protected static string Columns(string database, string table)
		{
			return Rows(database, "SELECT name, type, \"notnull\" FROM pragma_table_info('" + table + "')");
		}

		protected static string Indexes(string database, string table)
		{
			return Rows(database, "SELECT name FROM sqlite_master WHERE type = 'index' AND tbl_name = '" + table + "' COLLATE NOCASE ORDER BY name");
		}
	}
}
