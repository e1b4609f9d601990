/*
 * Copies tables between two configured databases in either direction, and can create missing
 * target tables and their indexes. A direction method binds the source to db1 and the target to
 * db2. changeData then walks each table: it ensures the target table exists, streams source rows
 * as literal INSERTs, and switches to a generated Oracle procedure after the first failed insert.
 * Progress, errors and timing accumulate in a log string, and callers follow the run through
 * OnStart, OnInserted and OnStop.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

using DataExchanger.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Configuration;

namespace DataExchanger
{
	public class Exchange
	{
		#region private members

		private const string logSplit = "\r\n========================================================\r\n";
		private const string logError = "\r\nEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEE\r\n";
		private StringBuilder logs = new StringBuilder("======================开始导入数据======================");
		public event EventHandler OnStop;  
		public event EventHandler OnStart;
		public event ExchangeEventHandler OnInserted; 
		private string[] leftTables;
		private string[] rightTables;
		/// <summary>
		/// Rows to copy per table: -1 copies all rows, 0 copies none but still checks tables and
		/// indexes, and a positive N caps the count.
		/// </summary>
		private int maxLine=0;
		private Database dbl = DatabaseFactory.CreateDatabase("LeftDatabase");
		private Database dbr = DatabaseFactory.CreateDatabase("RightDatabase");
		/// <summary>
		/// db1 is always the source and db2 the target of the current run; the direction methods
		/// swap which Database each one wraps.
		/// </summary>
		private ExDatabase db1 = new ExDatabase();
		private ExDatabase db2 = new ExDatabase();
		/// <summary>
		/// This is the same array as LeftTables or RightTables, so uppercasing it also changes that
		/// property.
		/// </summary>
		private string[] tables;
		private AppSettings settings;
		private bool isDeleteOldTable = false;
		private bool isStop = false;
		private bool isCreateIndex = false;
		private int tableNum = 0;
		private int nowNum=0;
		private DateTime beginTime = DateTime.Now;
		private Form parentForm=null;
		#endregion

		#region 构造函数

		public Exchange()
		{
			settings=ConfigurationManager.GetConfiguration("SystemConfiguration") as AppSettings;

		}
		#endregion

		#region 属性

		public int MaxLine
		{
			get{return maxLine;}
			set{maxLine=value;}
		}

		public string[] LeftTables
		{
			get{return leftTables;}
			set{leftTables=value;}
		}

		public string[] RightTables
		{
			get{return rightTables;}
			set{rightTables=value;}
		}

		public bool IsDeleteOldTable
		{
			get{return isDeleteOldTable;}
			set{isDeleteOldTable=value;}
		}

		public bool IsCreateIndex
		{
			get{return isCreateIndex;}
			set{isCreateIndex=value;}
		}

		public string Logs
		{
			get{return logs.ToString();}
		}

		public int NumberForTables
		{
			get{return tableNum;}
		}

		public int NumberForNow
		{
			get{return nowNum;}
		}

		public Form ParentForm
		{
			get{return parentForm;}
			set{parentForm=value;}
		}

		/// <summary>
		/// Only sets a flag; the copy loop notices it before the next row or after the current
		/// table.
		/// </summary>
		public void NowStop()
		{
			isStop = true;
		}
		#endregion

		#region 改变数据
		public void LeftToRight()
		{
			db1.DB=dbl;
			db2.DB=dbr;
			tables=leftTables;
			CheckDB2Type();
			changeData();

		}

		public void RightToLeft()
		{
			db1.DB=dbr;
			db2.DB=dbl;
			tables=rightTables;
			CheckDB2Type();
			changeData();

		}
		private void CheckDB2Type()
		{
			tableNum = tables.Length;
			// An Oracle target gets uppercase names, since its dictionary queries compare the
			// exact name and Oracle stores unquoted identifiers in upper case.
			if (db2.DataType == DatabaseType.Oracle)
			{
				for(int i=0;i<tables.Length;i++)
					tables[i]=tables[i].ToUpper();
			}
		}
		private void changeData()
		{
			OnStart(this,EventArgs.Empty);

			beginTime=DateTime.Now;
			nowNum = 0;

			for(int i=0;i < tableNum;i++)
			{
				checkTable(tables[i]);
				nowNum ++;
				// With MaxLine 0 the row copy is skipped, but the table check before it and the
				// index step after it still run.
				if (maxLine != 0)
				{

				string sql = string.Empty;
				
				// For example, MaxLine 100 gives select top 100 * from T for a SQL Server source
				// and select * from T where rownum <= 100 for Oracle.
				if(maxLine==-1)
					sql = string.Format("select * from {0}",tables[i]);
				else if (db1.DataType == DatabaseType.SqlServer)
					sql = string.Format("select top {0} * from {1}",maxLine.ToString(),tables[i]);
				else
					sql = string.Format("select * from {1} where rownum <= {0}",maxLine.ToString(),tables[i]);
				using(IDataReader dr = db1.DB.ExecuteReader(CommandType.Text,sql))
				{
					bool isCheckStore=false;

					// The schema supplies column names and .NET types in reader column order. Its
					// TableName is replaced so the builders can use it as the target table name.
					DataTable schemaTable = dr.GetSchemaTable();
					//为表名重新写值
					schemaTable.TableName = tables[i];

					//导入数量
					int num=0;
					
					while(dr.Read())
					{

						// Stopping mid-table returns at once, so this table's indexes are not
						// created and no elapsed time is logged.
						if(isStop)
						{
							isStop=false;
							logs.Append(logSplit);
							logs.AppendFormat("手动中止。");
						    OnStop(this,EventArgs.Empty);
							return;
						}

						// After the first failed insert into an Oracle target, every later row of
						// this table goes through the stored procedure and plain inserts are no
						// longer tried. A row that fails on either path is not counted.
						if(!isCheckStore)
						{
							try
							{
								db2.DB.ExecuteNonQuery(insertSQLBuilder(dr,schemaTable));
							}
							catch(Exception e)
							{
								logs.Append(logError);
								logs.AppendFormat("导入数据出错[{0}]：{1}",tables[i],e.Message);
								// Only an Oracle target has the stored procedure; on any other the
								// row is left out and the next one is tried with an insert again.
								if(db2.DataType != DatabaseType.Oracle)
									continue;
								logs.Append("  转入用存储过程的形式导入数据");
								//如果错误进入存储过程形式的导入数据
								//而且以后不再试图用insert语句的形式
								//在存储过程中存在错误处理
								db2.DB.ExecuteNonQuery(CommandType.Text,BuildStore(schemaTable));
							    
								//如果创建存储过程不能运行 就要叫人解决
								CheckStore();
								// Cached parameter lists could describe a procedure built for an
								// earlier table, so they are dropped before this table's first
								// procedure call.
								db2.DB.ClearParameterCache();
								isCheckStore = true;
								//每一步要进行子过程调用
								if(!insertStoreBuilderRun(dr,schemaTable))
									continue;

							}
						}
						else if(!insertStoreBuilderRun(dr,schemaTable))
							continue;

						num ++;

						OnInserted(this,new ExchangeEventArgs(num));

						//如果达到要求行数则退出
						if (maxLine != -1 && maxLine <= num)
						{
							//释放资源
							dr.Close();
							break;
						}
					}
					if (num != 0)
					{
						logs.Append(logSplit);
						logs.AppendFormat("成功向表[{0}]插入[{1}]条记录。",schemaTable.TableName,num.ToString());
					}
				
				}
				}
				checkIndex(tables[i]);
				

				if (isStop)
				{
					isStop=false;
					break;
				}
			}
			TimeSpan ts = DateTime.Now.Subtract(beginTime);
			logs.Append(logSplit);
			logs.AppendFormat("用时：{0}毫秒",ts.TotalMilliseconds);
			
			//通知其他类已经停止
			OnStop(this,EventArgs.Empty);
		}
		
		#region 检查存储过程是否正确编译 
		/// <summary>
		/// Reads the procedure's status from the Oracle obj view. While it is INVALID, it shows a
		/// modal box on ParentForm and asks again, so the run blocks until the procedure is
		/// compiled by hand.
		/// </summary>
		private void CheckStore()
		{
			string storeStatus="INVALID";
			storeStatus = db2.DB.ExecuteScalar(CommandType.Text,"select STATUS from obj where object_name='BRIDEVEL_CYVOLIO_CONVERT'").ToString();
			while(storeStatus.Equals("INVALID"))
			{
				logs.Append(logSplit);
				logs.AppendFormat("由于字符串不兼容的原因，需要使用PL/Sql Developer手动编译存储过程");

				MessageBox.Show(parentForm,"过程已经更新，但状态为无效，请手动编译[BRIDEVEL_CYVOLIO_CONVERT]存储过程，再点击确定。");
				storeStatus = db2.DB.ExecuteScalar(CommandType.Text,"select STATUS from obj where object_name='BRIDEVEL_CYVOLIO_CONVERT'").ToString();
			}

				logs.Append(logSplit);
				logs.AppendFormat("存储过程验证成功");
			
		}
		#endregion

		#region 构建insert语句
		/// <summary>
		/// Builds one literal INSERT, pairing schema row i with reader field i. For example, Id 7
		/// and Name O'Neil give insert into T (Id,Name) values ('7','O''Neil').
		/// </summary>
		private DBCommandWrapper insertSQLBuilder(IDataReader dr,DataTable schemaTable)
		{

			StringBuilder columnsName = new StringBuilder();
			StringBuilder values = new StringBuilder();
			int fieldsNum = dr.FieldCount;

			for(int i=0;i<fieldsNum;i++)
			{

				columnsName.Append(schemaTable.Rows[i]["ColumnName"]);
				columnsName.Append(',');

				values.Append(switchDbType(schemaTable.Rows[i]["DataType"].ToString(),dr[i]));
				values.Append(',');
				
			}
			//删除末尾的逗号
			string sql = string.Format("insert into {0} ({1}) values ({2})",schemaTable.TableName,columnsName.ToString(0,columnsName.Length-1),values.ToString(0,values.Length-1));

			return db2.DB.GetSqlStringCommandWrapper(sql);
		}
		#endregion

		#region 构建存储过程形式的导入数据

		/// <summary>
		/// Passes the row to the procedure by position, so the values must follow the schema's
		/// column order, which also sets the procedure's parameter order. Returns false when the
		/// procedure failed for the row.
		/// </summary>
		private bool insertStoreBuilderRun(IDataReader dr,DataTable schemaTable)
		{

			int fieldsNum = schemaTable.Rows.Count;

			object[] values = new object[fieldsNum];

			for(int i=0;i<fieldsNum;i++)
			{
				// Empty strings are sent as DBNull; other values pass through unchanged.
				if(dr[i].GetType()==typeof(string))
				{
					string value = (string)dr[i];
					if(value.Length == 0)
						values[i] = DBNull.Value;
					else
						values[i] = value;
				}else
                    values[i] = dr[i];
				
			}

				try
					{
							db2.DB.ExecuteNonQuery("BRIDEVEL_CYVOLIO_CONVERT",values);
					}
					catch(Exception e)
					{
						logs.Append(logError);
						logs.AppendFormat("通过存储过程转换错误一条语句：{0} \r\nINFO：{1}",e.Message,values[0].ToString());
						return false;
					}
					return true;

		}
		/// <summary>
		/// Generates an Oracle CREATE OR REPLACE PROCEDURE whose parameters take each column's
		/// %TYPE and whose body inserts them and commits. For any other target it returns an empty
		/// string.
		/// </summary>
		private string BuildStore(DataTable schemaTable)
		{

			string template = @"CREATE OR REPLACE  PROCEDURE BRIDEVEL_CYVOLIO_CONVERT
(
{0}
)
AS
BEGIN
{1}
COMMIT;
END BRIDEVEL_CYVOLIO_CONVERT;
";

			string insertFormat="INSERT INTO " + schemaTable.TableName + " ({0}) VALUES ({1});";

			if(db2.DataType != DatabaseType.Oracle)
				return "";

			StringBuilder parameters = new StringBuilder();
			StringBuilder columnsName = new StringBuilder();
			StringBuilder arguments = new StringBuilder();

			int fieldsNum = schemaTable.Rows.Count;
			for(int i=0;i<fieldsNum;i++)
			{		
				parameters.AppendFormat("{0} IN {1}.{0}%TYPE , \n",schemaTable.Rows[i]["ColumnName"],schemaTable.TableName);
				columnsName.AppendFormat("{0}, ",schemaTable.Rows[i]["ColumnName"]);
				// Arguments are qualified with the procedure name so PL/SQL resolves them to the
				// parameters rather than to the same-named columns.
				arguments.AppendFormat("BRIDEVEL_CYVOLIO_CONVERT.{0}, ",schemaTable.Rows[i]["ColumnName"]);
			}
			// Trimming 2 characters drops the last ", ". The parameter list is trimmed by 3, which
			// removes its final comma, space and newline.
			insertFormat=string.Format(insertFormat,columnsName.ToString(0,columnsName.Length-2),arguments.ToString(0,arguments.Length-2));
			template = string.Format(template,parameters.ToString(0,parameters.Length-3),insertFormat);
			
			return template.Replace("\r","");
		}


		#endregion

		#region 转换数据类型
		/// <summary>
		/// Turns a value into a SQL literal for the target. DBNull becomes NULL before any type
		/// check, and non-special values are single-quoted with embedded quotes doubled.
		/// </summary>
		private string switchDbType(string type,object inValue)
		{
			if(inValue==DBNull.Value)
				return " NULL ";
			if(db2.DataType == DatabaseType.Oracle)
			{
				switch(type)
				{
					case "System.DateTime":
						if(inValue==null || inValue.Equals(DBNull.Value))
							return "null";
						else
							return string.Format("to_date('{0}','yyyy-MM-dd HH24:mi:ss')",((DateTime)inValue).ToString("yyyy-MM-dd HH:mm:ss"));
					case "System.Guid":
						return "'" + inValue.ToString().ToUpper() + "'"; 
					case "System.Byte[]":
						return "'" + Convert.ToBase64String((byte[])inValue) + "'";
					case "System.Boolean":
						return (bool)inValue?"1":"0";
					default:
						return "'" + inValue.ToString().Replace("'","''") + "'";
				}
			}
			else if(type == "System.Byte[]")
				// Binary data goes to SQL Server as a 0x hexadecimal literal.
				return "0x" + BitConverter.ToString((byte[])inValue).Replace("-","");
			else
				return "'" + inValue.ToString().Replace("'","''") + "'"; 
		}
		        

		#endregion

		#region create table
		private void checkTable(string tableName)
		{
			string retCode ;
			// A scalar of "0" means the target table is absent; any other result counts as
			// present.
			retCode = db2.DB.ExecuteScalar(CommandType.Text,string.Format(db2.SqlCheckTable,tableName)).ToString();
			if (retCode.Equals("0"))
			{
				createTable(tableName);

				logs.Append(logSplit);
				logs.AppendFormat("建立表[{0}]",tableName);
			}
			else
			{
				// An existing table is kept and appended to unless IsDeleteOldTable is set.
				if(isDeleteOldTable)
				{
					try
					{
					db2.DB.ExecuteNonQuery(CommandType.Text,string.Format("drop table {0}",tableName));
					}
					catch(Exception e)
					{
						logs.Append(logError);
						logs.AppendFormat("删除数据表[{0}]出错并停止建立此表：[{1}]",tableName,e.Message);
						// When the drop fails, the table is not recreated, and the row copy still
						// runs against the old table.
						return ; 
					}

					createTable(tableName);

					logs.Append(logSplit);
					logs.AppendFormat("删除旧表并建立新表：[{0}]",tableName);
				}
			}
		}

		/// <summary>
		/// 建立数据表
		/// </summary>
		/// <param name="tableName"></param>
		private void createTable(string tableName)
		{
			IColumnTypeCollection columnTypes;
			// The mapping table is chosen by source type, and its entries are keyed by the source
			// type name.
			if(db1.DataType == DatabaseType.SqlServer)
				columnTypes = settings.T2PLTypes;
			else
				columnTypes = settings.PL2TTypes;


			DataSet ds = db1.DB.ExecuteDataSet(CommandType.Text,string.Format(db1.SqlGetColumn,tableName));

			StringBuilder createTableTsql = new StringBuilder();
			createTableTsql.AppendFormat("CREATE TABLE {0}\r\n(",tableName);
			ColumnType columnType;
			string dbType="" ;
			string dbLength="";
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				// Unknown source types fall back to the varchar or varchar2 entry of the chosen
				// table.
				columnType = columnTypes[(string)dr[1]];
				// Setting the target type on the shared mapping entry makes Defalult return the
				// target's type name.
				columnType.DataType = db2.DataType;
				dbType = columnType.Defalult;
				dbLength = columnType.GetLengthString(dr[2].ToString());
				// A VARCHAR2 wider than 4000 becomes CLOB with no length, so a source length of
				// 8000 yields CLOB.
				if(dbType.ToUpper().Equals("VARCHAR2"))
					if( int.Parse(dr[2].ToString()) > 4000)
					{
						dbType = "CLOB";
						dbLength="";
					}

				createTableTsql.AppendFormat("\r\n\t{0} {1} {2} {3} ,",dr[0],dbType,dbLength,columnType.GetIsNullString(dr[3].ToString()));
				
			}
			createTableTsql.Remove(createTableTsql.Length-1,1);
			createTableTsql.Append("\r\n)");

			// A failed CREATE is only logged, so the copy goes on and each row insert into the
			// missing table then fails.
			try
			{
			    db2.DB.ExecuteNonQuery(CommandType.Text,createTableTsql.ToString());
			}
			catch(Exception e)
			{
				logs.Append(logError);
			    logs.AppendFormat("创建数据表[{0}]出错：{1}\r\n",tableName,e.Message);
				logs.AppendFormat("创建sql语句：\r\n{0}",createTableTsql.ToString());
			}
		}
		#endregion

		#region 创建索引

		private void checkIndex(string tableName)
		{
			string retCode ;
			retCode = db2.DB.ExecuteScalar(CommandType.Text,string.Format(db2.SqlCheckIndex,tableName)).ToString();
			// Indexes are copied only when IsCreateIndex is set and the target table has none.
			if(retCode.Equals("0") && IsCreateIndex)
				createIndex(tableName);
		}
		private void createIndex(string tableName)
		{
			DataSet ds = db1.DB.ExecuteDataSet(CommandType.Text,string.Format(db1.SqlGetIndex,tableName));

			StringBuilder createIndex = null;

			Hashtable columnnames = new Hashtable();

			//提取字段名
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				// Collects each index's columns into a comma list: rows (1,A), (1,B), (2,C) give
				// A,B for index 1 and C for index 2.
				if(columnnames.Contains(dr["indid"]))
					columnnames[dr["indid"]] = columnnames[dr["indid"]].ToString() + "," + dr["ColumnName"].ToString();
				else
					columnnames.Add(dr["indid"],dr["ColumnName"]);
			}

			//提取索引名
			
			ArrayList indexExist = new ArrayList();
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				if(indexExist.Contains(dr["indid"]))
					continue;
				else
				{
					indexExist.Add(dr["indid"] );
					createIndex = new StringBuilder();

					createIndex.Append("CREATE ");

					// A source indid of 1, SQL Server's clustered index, is created CLUSTERED only
					// on a SQL Server target.
					if(dr["indid"].ToString().Equals("1") && db2.DataType == DatabaseType.SqlServer)
						createIndex.Append("CLUSTERED ");
					
					createIndex.Append("INDEX ");
					
					string indexName = dr["IndexName"].ToString();
					if(indexName.Length>=30)
						indexName = indexName.Substring(0,30);


					createIndex.Append(indexName);
					createIndex.AppendFormat(" ON {0} ({1})",dr["TableName"].ToString(),columnnames[dr["indid"]].ToString() );

					try
					{
						db2.DB.ExecuteNonQuery(CommandType.Text,createIndex.ToString());
					}
					catch(Exception e)
					{
						logs.Append(logError);
						logs.AppendFormat("\r\n创建表[{0}]的索引[{1}]出错：{2}",tableName,indexName,e.Message);
						// The first failed CREATE ends index copying for this table, so later
						// indexes are skipped.
						break;
					}

					logs.AppendFormat("\r\n成功创建表[{0}]的索引[{1}]",tableName,indexName);
				}
			}
			

		}

		#endregion
		#endregion
	}
}
