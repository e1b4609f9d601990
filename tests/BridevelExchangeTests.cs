/*
 * Runs the BRIDEVEL library's Exchange on the databases that StandInDatabases provides, once
 * toward Oracle with LeftToRight and twice toward SQL Server with RightToLeft. Each test sets its
 * tables, MaxLine and flags, gives every event a handler, makes the one copy call and then checks
 * the target's columns and rows, the Logs text and the event counts.
 */
using DataExchanger.Tests;
using Xunit;

namespace DataExchange.Tests
{
	/// <summary>
	/// The BRIDEVEL library's copy engine, as its example calls it.
	/// </summary>
	public class BridevelExchangeTests : StandInDatabases
	{
		public BridevelExchangeTests() : base("BRIDEVEL.config")
		{
		}

		[Fact]
		public void LeftToRightCopiesTablesAndIndexesAndLogsEachStep()
		{
			int inserted = 0, stopped = 0;
			Exchange exchange = new Exchange();
			exchange.LeftTables = new string[] { "Customers" };
			// -1 puts no limit on the rows, so all three Customers rows are expected on the
			// target.
			exchange.MaxLine = -1;
			exchange.IsCreateIndex = true;
			exchange.OnStart += delegate { };
			// Only the last e.Num is kept; after the three rows it is expected to be 3.
			exchange.OnInserted += delegate(object sender, ExchangeEventArgs e) { inserted = e.Num; };
			exchange.OnStop += delegate { stopped++; };

			exchange.LeftToRight();

			Assert.Equal("Id,NUMBER,1 / Name,VARCHAR2 (50),1 / City,NVARCHAR2 (40),0 / Joined,DATE,0", Columns(Oracle, "CUSTOMERS"));
			Assert.Equal("1,Zhang,Beijing,2005-10-27 09:30:00 / 2,O'Brien,, / 3,Li,Shanghai,2007-03-04 05:06:07", Rows(Oracle, "SELECT * FROM CUSTOMERS"));
			Assert.Contains("成功向表[CUSTOMERS]插入[3]条记录。", exchange.Logs);
			Assert.Contains("成功创建表[CUSTOMERS]的索引[IX_Customers_Name]", exchange.Logs);
			Assert.Equal(3, inserted);
			Assert.Equal(1, stopped);
		}

		[Fact]
		public void ASqlServerTargetGetsTheEnginesOwnValueFormat()
		{
			Exchange exchange = new Exchange();
			exchange.RightTables = new string[] { "EMP" };
			exchange.MaxLine = -1;
			exchange.OnStart += delegate { };
			exchange.OnInserted += delegate { };
			exchange.OnStop += delegate { };

			exchange.RightToLeft();

			Assert.Equal("7369,SMITH,1980-12-17 00:00:00 / 7499,O|CNEIL|^X,1981-02-20 10:15:00", Rows(SqlServer, "SELECT * FROM EMP"));
		}

		[Fact]
		public void ASqlServerTargetGetsBinaryDataAsBytesAndAFailedInsertLeavesOutOnlyThatRow()
		{
			// The source has a row with a NULL ID, but the SQL Server target declares ID NOT NULL.
			// Only that row is expected to fail, which leaves IDs 1 and 3 with their exact bytes,
			// an error line, a count of 2 and one OnStop.
			Execute(Oracle, "CREATE TABLE DOCS (ID NUMBER, BODY BLOB); INSERT INTO DOCS VALUES (1, X'00FF41'), (NULL, X'01'), (3, X'02')");
			Execute(SqlServer, "CREATE TABLE DOCS (ID float NOT NULL, BODY image)");
			int stopped = 0;
			Exchange exchange = new Exchange();
			exchange.RightTables = new string[] { "DOCS" };
			exchange.MaxLine = -1;
			exchange.OnStart += delegate { };
			exchange.OnInserted += delegate { };
			exchange.OnStop += delegate { stopped++; };

			exchange.RightToLeft();

			Assert.Equal("1,00FF41 / 3,02", Rows(SqlServer, "SELECT ID, hex(BODY) FROM DOCS"));
			Assert.Contains("导入数据出错[DOCS]", exchange.Logs);
			Assert.Contains("成功向表[DOCS]插入[2]条记录。", exchange.Logs);
			Assert.Equal(1, stopped);
		}
	}
}
