/*
 * Drives the program's Exchange through one helper, Copy, which counts the three events, fills the
 * table list for one direction and runs LeftToRight or RightToLeft. Each test then reads the
 * target back with the base class's Columns, Rows and Indexes. Some tests first create or fill
 * tables with Execute, or rewrite the SystemConfiguration section, to reach existing targets,
 * failed inserts, unknown types and binary data.
 */
using System;
using System.Data;
using DataExchanger.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace DataExchanger.Tests
{
	/// <summary>
	/// The program's copy engine, set up as FrmMain.beginData sets it up, on the stand-in databases.
	/// </summary>
	public class ExchangeTests : StandInDatabases
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so these counts start at zero in every case.
		/// </summary>
		private int starts, inserts, stops;

		public ExchangeTests() : base("DataExchanger.config")
		{
		}

		/// <summary>
		/// Only the chosen direction's list holds the table; the other list is empty. afterInsert
		/// runs inside OnInserted after the count goes up, so a test can act on the Exchange
		/// between rows.
		/// </summary>
		private Exchange Copy(bool leftToRight, string table, int maxLine = -1, bool deleteOldTable = true, bool createIndex = true, Action<Exchange> afterInsert = null)
		{
			Exchange exchange = new Exchange();
			exchange.OnStart += delegate { starts++; };
			exchange.OnStop += delegate { stops++; };
			exchange.OnInserted += delegate { inserts++; if (afterInsert != null) afterInsert(exchange); };
			exchange.MaxLine = maxLine;
			exchange.LeftTables = leftToRight ? new string[] { table } : new string[0];
			exchange.RightTables = leftToRight ? new string[0] : new string[] { table };
			exchange.IsDeleteOldTable = deleteOldTable;
			exchange.IsCreateIndex = createIndex;
			if (leftToRight)
				exchange.LeftToRight();
			else
				exchange.RightToLeft();
			return exchange;
		}

		[Fact]
		public void LeftToRightCreatesTheOracleTableWithMappedTypesAndCopiesRowsAndIndex()
		{
			Exchange exchange = Copy(true, "Customers");

			Assert.Equal("Id,NUMBER,1 / Name,VARCHAR2 (50),1 / City,NVARCHAR2 (40),0 / Joined,DATE,0", Columns(Oracle, "CUSTOMERS"));
			Assert.Equal("1,Zhang,Beijing,2005-10-27 09:30:00 / 2,O'Brien,, / 3,Li,Shanghai,2007-03-04 05:06:07", Rows(Oracle, "SELECT * FROM CUSTOMERS"));
			Assert.Equal("IX_Customers_Name", Indexes(Oracle, "CUSTOMERS"));
			Assert.Contains("建立表[CUSTOMERS]", exchange.Logs);
			Assert.Contains("成功向表[CUSTOMERS]插入[3]条记录。", exchange.Logs);
			// There is one OnStart and one OnStop per copy and one OnInserted per row, so three
			// rows give 1, 3, 1.
			Assert.Equal(new int[] { 1, 3, 1 }, new int[] { starts, inserts, stops });
			Assert.Equal(1, exchange.NumberForNow);
		}

		[Fact]
		public void RightToLeftCreatesTheSqlServerTableWithTSqlTypesAndCopiesRowsAndIndex()
		{
			Exchange exchange = Copy(false, "EMP");

			Assert.Equal("EMPNO,float,1 / ENAME,varchar (10),1 / HIREDATE,datetime,0", Columns(SqlServer, "EMP"));
			Assert.Equal("7369,SMITH,1980-12-17 00:00:00 / 7499,O'NEIL|X,1981-02-20 10:15:00", Rows(SqlServer, "SELECT * FROM EMP"));
			Assert.Equal("IX_EMP_ENAME", Indexes(SqlServer, "EMP"));
			Assert.Contains("成功向表[EMP]插入[2]条记录。", exchange.Logs);
		}

		[Fact]
		public void NowStopEndsTheCopyAtTheNextRow()
		{
			// NowStop is called from the first OnInserted, so only row 1 arrives, and OnStop still
			// fires once.
			Exchange exchange = Copy(true, "Customers", afterInsert: e => e.NowStop());

			Assert.Equal("1", Rows(Oracle, "SELECT Id FROM CUSTOMERS"));
			Assert.EndsWith("手动中止。", exchange.Logs);
			Assert.Equal(1, stops);
		}

		[Fact]
		public void ResetSettingsWritesTheSectionThatTheNextExchangeReads()
		{
			// The lines of FrmMain.btnWriteConfig_Click that follow its confirmation box.
			AppSettings appsetting = new AppSettings();
			// Only varchar is mapped, yet every column is expected as varchar2, each with the size
			// the source catalog reports.
			appsetting.PL2TTypes.Add(new ColumnType("varchar", "varchar2", true));
			appsetting.T2PLTypes.Add(new ColumnType("varchar", "varchar2", true));
			appsetting.SysConfigs.Add(new SysConfig("data", "dada"));
			ConfigurationManager.WriteConfiguration("SystemConfiguration", appsetting);

			Copy(true, "Customers");

			Assert.Equal("Id,varchar2 (4),1 / Name,varchar2 (50),1 / City,varchar2 (40),0 / Joined,varchar2 (8),0", Columns(Oracle, "CUSTOMERS"));
		}

		[Fact]
		public void UnknownTypesFallBackToVarcharAndLongVarchar2BecomesClob()
		{
			// xml is missing from the size list in syscolumns, so its length falls to 1 and gives
			// VARCHAR2 (1). varchar(8000) becomes CLOB, while varchar(4000) stays VARCHAR2.
			Execute(SqlServer, "CREATE TABLE Wide (Doc xml, Body varchar(8000), Line varchar(4000))");
			// SDO_GEOMETRY has no size, so the col view's default width of 22 gives varchar (22).
			Execute(Oracle, "CREATE TABLE GEO (SHAPE SDO_GEOMETRY)");

			Copy(true, "Wide");
			Copy(false, "GEO");

			Assert.Equal("Doc,VARCHAR2 (1),0 / Body,CLOB,0 / Line,VARCHAR2 (4000),0", Columns(Oracle, "WIDE"));
			Assert.Equal("SHAPE,varchar (22),0", Columns(SqlServer, "GEO"));
		}

		[Theory]
		[InlineData(true, -1, 3)]
		[InlineData(true, 0, 0)]
		[InlineData(true, 2, 2)]
		[InlineData(false, 1, 1)]
		public void MaxLineLimitsTheRowsCopied(bool leftToRight, int maxLine, int rows)
		{
			// Customers has three rows and EMP has two. A MaxLine of -1 copies all rows, 0 copies
			// none, and 2 or 1 copies that many.
			Copy(leftToRight, leftToRight ? "Customers" : "EMP", maxLine);

			Assert.Equal(rows.ToString(), Rows(leftToRight ? Oracle : SqlServer, "SELECT count(*) FROM " + (leftToRight ? "CUSTOMERS" : "EMP")));
		}

		[Theory]
		[InlineData(true, "1 / 2 / 3")]
		[InlineData(false, "99 / 1 / 2 / 3")]
		public void AnExistingTableIsRebuiltOnlyWhenDeleteOldTableIsSet(bool deleteOldTable, string ids)
		{
			// This existing table already holds row 99 and has an extra column. With
			// deleteOldTable the table is rebuilt and holds only 1 / 2 / 3; without it the rows
			// are appended after 99.
			Execute(Oracle, "CREATE TABLE CUSTOMERS (ID NUMBER, NAME VARCHAR2(50), CITY NVARCHAR2(40), JOINED DATE, EXTRA CHAR(1)); INSERT INTO CUSTOMERS (ID, NAME) VALUES (99, 'Old')");

			Exchange exchange = Copy(true, "Customers", deleteOldTable: deleteOldTable);

			Assert.Equal(ids, Rows(Oracle, "SELECT ID FROM CUSTOMERS"));
			Assert.Equal(deleteOldTable, exchange.Logs.Contains("删除旧表并建立新表：[CUSTOMERS]"));
		}

		[Theory]
		[InlineData(true, true, "IX_OWN")]
		[InlineData(false, false, "")]
		public void IndexesAreCopiedOnlyWhenAskedAndOntoATableWithoutAny(bool targetHasIndex, bool createIndex, string indexes)
		{
			// A target that already has an index keeps only IX_OWN, even with createIndex set.
			Execute(Oracle, "CREATE TABLE CUSTOMERS (ID NUMBER, NAME VARCHAR2(50), CITY NVARCHAR2(40), JOINED DATE)");
			if (targetHasIndex)
				Execute(Oracle, "CREATE INDEX IX_OWN ON CUSTOMERS (CITY)");

			Copy(true, "Customers", deleteOldTable: false, createIndex: createIndex);

			Assert.Equal(indexes, Indexes(Oracle, "CUSTOMERS"));
		}

		[Fact]
		public void AFailedInsertOnASqlServerTargetLeavesOutThatRowAndTheCopyGoesOn()
		{
			// The NOT NULL HIREDATE and the source row 7839 with a NULL date make that one insert
			// fail. The SQL Server target skips the row without a stored-procedure fallback.
			Execute(SqlServer, "CREATE TABLE EMP (EMPNO float, ENAME varchar(10), HIREDATE datetime NOT NULL)");
			Execute(Oracle, "INSERT INTO EMP VALUES (7839, 'KING', NULL)");

			Exchange exchange = Copy(false, "EMP", deleteOldTable: false);

			Assert.Equal("7369 / 7499", Rows(SqlServer, "SELECT EMPNO FROM EMP"));
			Assert.Contains("导入数据出错[EMP]", exchange.Logs);
			Assert.DoesNotContain("转入用存储过程的形式导入数据", exchange.Logs);
			Assert.Contains("成功向表[EMP]插入[2]条记录。", exchange.Logs);
			Assert.Equal(1, stops);
		}

		[Fact]
		public void BinaryDataReachesASqlServerTargetAsItsBytes()
		{
			Execute(Oracle, "CREATE TABLE DOCS (ID NUMBER, BODY BLOB); INSERT INTO DOCS VALUES (1, X'00FF41')");

			Copy(false, "DOCS");

			Assert.Equal("1,00FF41", Rows(SqlServer, "SELECT ID, hex(BODY) FROM DOCS"));
		}

		[Fact]
		public void AFailedOracleInsertSwitchesTheTableToTheStoredProcedure()
		{
			// The NOT NULL CITY makes row 2, which has no City, fail. That switches the table to
			// the stored procedure, which must leave rows 1 and 3.
			Execute(Oracle, "CREATE TABLE CUSTOMERS (ID NUMBER, NAME VARCHAR2(50), CITY NVARCHAR2(40) NOT NULL, JOINED DATE)");

			Exchange exchange = Copy(true, "Customers", deleteOldTable: false);

			Assert.Contains("导入数据出错[CUSTOMERS]", exchange.Logs);
			Assert.Contains("转入用存储过程的形式导入数据", exchange.Logs);
			Assert.Contains("存储过程验证成功", exchange.Logs);
			Assert.Contains("INFO：2", exchange.Logs);
			Assert.Equal("1,Zhang,Beijing,2005-10-27 09:30:00 / 3,Li,Shanghai,2007-03-04 05:06:07", Rows(Oracle, "SELECT * FROM CUSTOMERS"));
			// obj reads the procedure's status from stub_procedure. VALID means each statement
			// passed the EXPLAIN check when the procedure was created.
			Assert.Equal("VALID", DatabaseFactory.CreateDatabase("RightDatabase").ExecuteScalar(CommandType.Text, "select STATUS from obj where object_name='BRIDEVEL_CYVOLIO_CONVERT'"));
		}
	}
}
