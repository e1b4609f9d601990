/*
 * Copies tables between the databases configured as LeftDatabase and RightDatabase, in either
 * direction. LeftToRight or RightToLeft binds source and target to two ExDatabase wrappers, whose
 * DB setter detects SQL Server or Oracle and selects matching catalogue queries; changeData then
 * walks the chosen table list. For each table it creates or recreates the target from source
 * column metadata and the AppSettings type mappings, then streams rows in with literal INSERT
 * statements. After an insert fails on an Oracle target it switches to a generated stored
 * procedure, and it finally copies indexes. Progress goes out through OnStart, OnInserted, OnStop
 * and the counters, and all messages collect in Logs.
 */
using System;
using System.Windows.Forms;
using System.Data ;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Configuration;
using BRIDEVEL.Model ;
using BRIDEVEL.Model.Configuration;
using System.Collections;

namespace DataExchange
{
	/// <summary>
	/// 数据转换类
	/// Usage:
	/// 1.设置 LeftTables 和 RightTables 及相反的 IsDeleteOldTable 属性                  
	/// 2.调用 实例化对象的LeftToRight() 或 RightToLeft() 方法             
    /// 3.监听引擎事件 OnInserted OnStop 和 OnStart 并做相应处理
	/// 4.监听 Exchange 对象的公开属性 NumberForTables , NumberForNow 并在OnInserted事件处理函数内进行进度条处理
	/// </summary>
	public class Exchange
	{
		#region private srting formats
		/// <summary>
		/// Written before each normal or error log entry, so every message starts on its own line
		/// and errors stand out.
		/// </summary>
		private const string logSplit="\r\n========================================================\r\n";
		private const string logError="\r\nEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEE\r\n";
		#endregion


		/// <summary>
		/// 构造函数
		/// </summary>
		public Exchange()
		{
			// The as-cast leaves settings null when the section is not an AppSettings, and
			// createTable reads its mapping lists from it.
			settings=ConfigurationManager.GetConfiguration("SystemConfiguration") as AppSettings;
		}
		#region  Properties

        /// <summary>
        /// 左边数据表到右边数据表的比较项
        /// </summary>
		public string[] LeftTables
		{
			get {return leftTables;}
			set {leftTables=value;}
		}
		/// <summary>
		/// 右边数据表到左边数据表的比较项
		/// </summary>
		public string[] RightTables
		{
			get {return rightTables ;}
			set {rightTables=value;}
		}

		/// <summary>
		/// 如果目标数据库中已经存在此数据表则决定删除它，重新创建后导入数据
		/// 状态值来自界面上的checkbox选项
		/// </summary>
		public bool IsDeleteOldTable
		{
			get {return isDeleteOldTable;}
			set {isDeleteOldTable=value;}
		}


		/// <summary>
		/// 创建新表或删除旧表再创建的时候，是否同时创建旧表中的索引，如果为ture则创建索引   
		/// 状态值来自界面上的checkbox选项
		/// </summary>
		public bool IsCreateIndex
		{
			get {return isCreateIndex;}
			set {isCreateIndex=value;}
		}
        /// <summary>
        /// 最大导入量 -1 全部导入
        /// </summary>
        public int MaxLine
        {

            // 0 skips copying rows entirely, though tables and indexes are still handled. -1
            // copies every row, and a positive n copies at most n rows per table.
            get { return maxLine; }
            set { maxLine = value; }

        }


        /// <summary>
        /// 日志档内容
        /// </summary>
        public string Logs
        {
            get { return logs.ToString(); }
        }

        int maxLine = 0;
		/// <summary>
		/// 转换数据的总表个数
		/// </summary>
		public int NumberForTables
		{
			// Set by CheckDB2Type to the length of the table list at the start of a run.
			get {return tableNum ;}
		}


		/// <summary>
		/// 转换数据个数
		/// </summary>
		public int NumberForNow
		{
			// Incremented right after each table's existence check, so during OnInserted it is the
			// 1-based position of the current table.
			get {return nowNum;}
		}
		/// <summary>
		/// windows窗体,消息框用
		/// </summary>
		public Form ParentForm
		{
			get {return parentForm;}
			set {parentForm=value;}
		}
		#endregion
		#region Methods
		/// <summary>
		/// 立即停止转换引起OnStop事件。
		/// </summary>
		public void NowStop()
		{
			// Only sets a flag. changeData checks it before each row and after each table, and
			// clears it when it acts on it.
			isStop=true;
		}

		/// <summary>
		/// 从左边到右边的转换
		/// </summary>
		public void LeftToRight()
		{			
			// Assigning DB first sets each wrapper's DataType and SQL templates, which
			// CheckDB2Type and changeData read. Here the left database is the source.
			db1.DB=dbl;
			db2.DB=dbr;

			// tables refers to the same array as leftTables, so the upper-casing in CheckDB2Type
			// changes the caller's names too.
			tables=leftTables;

			CheckDB2Type();
			changeData();
		}

		/// <summary>
		/// 从右到左的转换
		/// </summary>
		public void RightToLeft()
		{
			// Here the right database is the source and the left one the target.
			db1.DB=dbr;
			db2.DB=dbl;

			tables=rightTables;

			CheckDB2Type();
			changeData();
		}

		#endregion
		#region  Private Fimembers
		//日志纪录对象
		private StringBuilder logs = new StringBuilder("======================开始导入数据======================");
	
		//左边算据表集合
		private string[] leftTables;
		//右边数据表集合
		private string[] rightTables;

		//左边数据库数据集
		private Database dbl=DatabaseFactory.CreateDatabase("LeftDatabase");

		//右边数据库数据集
		private Database dbr=DatabaseFactory.CreateDatabase("RightDatabase");


		//数据库1数据访问层
		private ExDatabase db1=new ExDatabase();
		//数据库2数据访问层
		private ExDatabase db2=new ExDatabase();

		/// <summary>
		/// The table list of the current run, shared with leftTables or rightTables rather than
		/// copied.
		/// </summary>
		private string[] tables;
		private AppSettings settings;

		//如果数据表已经存在则决定删除它 
		private bool isDeleteOldTable=false;

		//立即停止
		private bool isStop=false;

		//创建表的时候是否创建索引标记
		private bool isCreateIndex=false;

		private int tableNum=0;
		private int nowNum=0;

		/// <summary>
		/// 开始时间点
		/// </summary>
		private DateTime beginTime=DateTime.Now;
		//消息框用parent form

		private Form parentForm=null;

		#endregion
		#region Event processing
		/// <summary>
		/// 停止导入时触发
		/// </summary>
		public event EventHandler OnStop;  
		/// <summary>
		/// 开始导入时触发
		/// </summary>
		public event EventHandler OnStart;
		/// <summary>
		/// 向目标数据表插入一行后的处理事件
		/// </summary>
		public event ExchangeEventHandler OnInserted;
		#endregion

	    #region Private methods

		/// <summary>
		/// A null table list throws here, before OnStart is raised.
		/// </summary>
		private void CheckDB2Type()
		{
			tableNum = tables.Length ;

			//在oracle模式下大小写敏感，str->STR
            if (db2.DataType == DatabaseType.Oracle)
            {
                // Oracle keeps unquoted names in upper case, so "orders" becomes "ORDERS" to match
                // the exact comparisons in the catalogue queries.
                for (int i = 0; i < tables.Length; i++)
                    tables[i] = tables[i].ToUpper();
            }
		}

		/// <summary>
		/// 算法实现的核心
		/// </summary>
		private void changeData()
		{
			// Handlers must be attached to OnStart, OnInserted and OnStop before a run, because
			// they are invoked directly.
			OnStart(this,EventArgs.Empty);
			beginTime=DateTime.Now;
			nowNum=0;

			int num=tables.Length ;
			for(int i=0;i<num;i++)
			{
				// The target table is ensured before any rows are read, so the inserts have
				// somewhere to go.
				checkTable(tables[i]);
				nowNum ++;

				if(maxLine !=0)
				{
					string selectcmd = string.Empty;
					// With MaxLine 100 a SQL Server source gives "select top 100 * from T" and an
					// Oracle source gives "select * from T where rownum <= 100"; -1 selects all
					// rows.
					if(this.maxLine == -1)
						selectcmd = string.Format("select * from {0}", tables[i]);
					else
						if (db1.DataType == DatabaseType.SqlServer)
							selectcmd = string.Format("select top {0} * from {1}", this.maxLine.ToString(), tables[i]);
						else
							selectcmd = string.Format("select * from {1} where rownum <= {0}", this.maxLine.ToString(), tables[i]);

					using(IDataReader dr=db1.DB.ExecuteReader(CommandType.Text,selectcmd))
					{
						// Declared per table, so each table starts in literal-insert mode and
						// switches to procedure mode only after its own first failure on an Oracle
						// target.
						bool isFind =false;
						DataTable schemaTable = dr.GetSchemaTable();
						// insertSQLBuilder and BuildStore take the target table name from
						// TableName, and the column names and types from this table's rows, in
						// result order.
						schemaTable.TableName = tables[i] ;
						int rowCount = 0;
						while(dr.Read())
						{
							// A stop here returns at once, skipping the row summary, this table's
							// indexes and the elapsed-time entry, but it still raises OnStop.
							if(isStop)
							{
								isStop=false;
								logs.Append(logSplit);
								logs.AppendFormat("手动中止。");
								OnStop(this,EventArgs.Empty);
								return;
							}
							if(isFind==false)
							{
								try
								{
									db2.DB.ExecuteNonQuery(insertSQLBuilder(dr,schemaTable));
								}
								catch(Exception e)
								{
									// For a non-Oracle target the failed row is dropped and the
									// next row tries a literal insert again.
									logs.Append(logError);
									logs.AppendFormat("导入数据出错[{0}]：{1}",tables[i],e.Message);
									//只有oracle有存储过程,其他数据库跳过这一行,下一行仍用insert语句
									if(db2.DataType != DatabaseType.Oracle)
										continue;
									logs.Append("  转入用存储过程的形式导入数据");

									// Creates the procedure for this table's columns, and
									// CheckStore blocks until it is valid. The cached parameter
									// sets are then cleared so calls by procedure name discover
									// the new signature. The failed row is retried through the
									// procedure and skipped if that also fails.
									db2.DB.ExecuteNonQuery(CommandType.Text,BuildStore(schemaTable));
									CheckStore();
									db2.DB.ClearParameterCache();

									isFind=true;
									if(!insertStoreBuilderRun(dr,schemaTable))
										continue;
								}
							}
							else if(!insertStoreBuilderRun(dr,schemaTable))
							{
								continue;
							}
							// Only rows that reached the target are counted, and this per-table
							// count is what OnInserted reports.
							rowCount++;

							OnInserted(this,new ExchangeEventArgs(rowCount));

							//规定导入条数 maxLine > 0
							if(maxLine!=-1 && maxLine <=  rowCount)
							{
								dr.Close();
								break ;
							}
						}

						// A table with no successful rows gets no summary line.
						if(rowCount!=0)
						{
							logs.Append(logSplit);
							logs.AppendFormat("成功向表[{0}]插入[{1}]条记录。",schemaTable.TableName,rowCount.ToString());
						}
					}
				}
				// Indexes are copied after the rows, and also when MaxLine is 0.
				checkIndex(tables[i]);

				// Catches a stop requested outside the row loop; breaking still logs the elapsed
				// time and raises OnStop.
				if(isStop)
				{
					isStop=false;
					break;
				}
			}
			TimeSpan ss=DateTime.Now.Subtract(this.beginTime);
			logs.Append(logSplit);
            logs.AppendFormat("用时：{0}毫秒", ss.TotalMilliseconds);

			OnStop(this,EventArgs.Empty);
		}

		//检测存储过程是否编译错
		private void CheckStore()
		{
			// Reads the procedure's status from Oracle's obj view. While it is INVALID, a modal
			// message is shown over ParentForm and the status is queried again after the user
			// confirms, so the run waits here.
			string state="INVALID";
			state=db2.DB.ExecuteScalar(CommandType.Text,"select STATUS from obj where object_name='BRIDEVEL_CYVOLIO_CONVERT'").ToString();
			while(state.Equals("INVALID"))
			{
				logs.AppendFormat("由于字符串不兼容的原因，需要使用PL/Sql Developer手动编译存储过程");
				MessageBox.Show(parentForm,"过程已经更新，但状态为无效，请手动编译[BRIDEVEL_CYVOLIO_CONVERT]存储过程，再点击确定。");
				state=db2.DB.ExecuteScalar(CommandType.Text,"select STATUS from obj where object_name='BRIDEVEL_CYVOLIO_CONVERT'").ToString();
				logs.Append(logSplit);
			}
			logs.Append(logSplit);
			logs.AppendFormat("存储过程验证成功");
		}


		//Insert Sql语句
		private DBCommandWrapper insertSQLBuilder(IDataReader dr,DataTable schemaTable)
		{

			// Column names come from the schema rows and values from switchDbType, each joined
			// with commas, and the trailing comma is cut with ToString(0, Length-1). For example,
			// Id=5 and Name=O'Neil against Oracle give insert into T (Id,Name) values
			// ('5','O''Neil').
			StringBuilder sb=new StringBuilder();
			StringBuilder sbValue=new StringBuilder();
			int columnNum=dr.FieldCount;
			for(int i=0;i<columnNum;i++)
			{
				sb.Append(schemaTable.Rows[i]["ColumnName"]);
				sb.Append(",");
				sbValue.Append(switchDbType(schemaTable.Rows[i]["DataType"].ToString(),dr[i]));
				sbValue.Append(",");
			}

			string str=string.Format("insert into {0} ({1}) values ({2})",schemaTable.TableName,sb.ToString(0,sb.Length-1),sbValue.ToString(0,sbValue.Length-1));


			return db2.DB.GetSqlStringCommandWrapper(str);
		}

		//用存储过程的方式插入,失败时返回false,这一行不计数
		private bool insertStoreBuilderRun(IDataReader dr ,DataTable schemaTable)
		{
			// Values are passed by position in schema order, which is the parameter order
			// BuildStore declared. Empty strings are sent as DBNull.
			int num=schemaTable.Rows.Count;

			Object[] parms=new Object[num];
			for(int i=0;i<num;i++)
			{
				if(dr[i].GetType()==typeof(System.String))
				{
					string tmp=(string)dr[i];
					if(tmp.Length==0)
						parms[i]=DBNull.Value;
					else
  						parms[i]=tmp;
				}
				else
					parms[i]=dr[i];

			}

			try
			{
                db2.DB.ExecuteNonQuery("BRIDEVEL_CYVOLIO_CONVERT",parms);
			}
			catch(Exception e)
			{
                
				logs.Append(logError);
				logs.AppendFormat("通过存储过程转换错误一条语句：{0} \r\nINFO：{1}",e.Message,parms[0].ToString());
				return false;
			}
			return true;
		}

		private string BuildStore(DataTable schemaTable)
		{
			// Each parameter is named after its column and typed with %TYPE from the target table.
			// The insert therefore qualifies each value with the procedure name to mean the
			// parameter rather than the column.
			string templet=@"CREATE OR REPLACE  PROCEDURE BRIDEVEL_CYVOLIO_CONVERT
(
{0}
)
AS
BEGIN
{1}
COMMIT;
END BRIDEVEL_CYVOLIO_CONVERT;
";
			
			string fixInsert="INSERT INTO "+schemaTable.TableName+" ({0}) VALUES ({1});";
			if(db2.DataType == DatabaseType.Oracle)
			{
				StringBuilder sbParms=new StringBuilder();
				StringBuilder sbInsertColumn=new StringBuilder();
				StringBuilder sbParmsColumn = new StringBuilder();
				int columnsNum=schemaTable.Rows.Count ;
				for(int i=0;i<columnsNum;i++)
				{
					// Parameter entries end in " , \n" and the list entries in ", ", which is why
					// 3 and 2 characters are cut at the end.
					sbParms.AppendFormat("{0} IN {1}.{0}%TYPE , \n",schemaTable.Rows[i]["ColumnName"],schemaTable.TableName);
					sbInsertColumn.AppendFormat("{0}, ",schemaTable.Rows[i]["ColumnName"]);
					sbParmsColumn.AppendFormat("BRIDEVEL_CYVOLIO_CONVERT.{0}, ",schemaTable.Rows[i]["ColumnName"]);
				}

				fixInsert=string.Format(fixInsert, 
					sbInsertColumn.ToString(0,sbInsertColumn.Length-2),
					sbParmsColumn.ToString(0,sbParmsColumn.Length-2));

				templet=string.Format(templet,sbParms.ToString(0,sbParms.Length-3),fixInsert);
				// Carriage returns are stripped, leaving line feeds only. Any target other than
				// Oracle gets an empty string.
				return templet.Replace("\r","");
			}

			return "";
		}

		//将.NET类型映射到目标数据库格式，插入操作用
		private string switchDbType(string type,object inValue)
		{
			// DBNull becomes the NULL keyword for either target, before any type handling.
			if(inValue==System.DBNull.Value)
				return " NULL ";

			if(db2.DataType == DatabaseType.Oracle)
			{
				// Dates go through to_date with a 24-hour format, Guids are upper-cased and
				// quoted, byte arrays become quoted Base64, and booleans become 1 or 0. Anything
				// else is quoted with embedded quotes doubled.
				switch (type)
				{
					case  "System.DateTime":
						if (inValue == null || inValue.Equals(System.DBNull.Value))
                            return "null";
                        else											
						    return string.Format("to_date('{0}','yyyy-MM-dd HH24:mi:ss')",((DateTime)inValue).ToString("yyyy-MM-dd HH:mm:ss")); 
					case "System.Guid":
						return "'"+inValue.ToString().ToUpper()+"'";
					case "System.Byte[]":
						return "'"+Convert.ToBase64String((byte[])inValue) +"'"  ;
					case "System.Boolean":
						return (bool)inValue ? "1":"0"  ;
					default:
						return "'"+inValue.ToString().Replace("'","''")+"'"; 
				}
			}
			else
			{
                string value;

                //二进制数据用0x十六进制常量
                if (type == "System.Byte[]")
                    return "0x" + BitConverter.ToString((byte[])inValue).Replace("-", "");

                //尝试转换为 mssql server datetime类型，兼容oracle导入数据表
                if (type == "System.DateTime" && this.db1.DataType == DatabaseType.Oracle)
                {
                    DateTime ts;
                    if (DateTime.TryParse(inValue.ToString(), out ts))
                    {
                        value = ts.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        value = inValue.ToString();
                    }
                }
                else 
                {
                    value = inValue.ToString();
                }

                // Pipes are rewritten first, so an original "|C" becomes "|^C" and stays distinct
                // from an encoded quote. For example, O'Neil becomes 'O|CNeil'.
                value = value.Replace("|", "|^").Replace("'", "|C"); 


				return "'"+value +"'" ;
			}
		}
		//检测表是否存在
		private void checkTable(string tableName)
		{
			// A result of "0" means absent. An existing table is dropped and recreated only when
			// IsDeleteOldTable is set; otherwise it is kept and rows are appended to it.
			string tableExists=db2.DB.ExecuteScalar(CommandType.Text,string.Format(db2.SqlCheckTable,tableName)).ToString();

			if(tableExists.Equals("0"))//0不存在指定的表
			{
				createTable(tableName);
				logs.Append(logSplit);
				logs.AppendFormat("建立表[{0}]",tableName);
			}
			else if(isDeleteOldTable) //如果存在该表,checkbox勾上状态，重新创建这个表
			{
				try
				{
					db2.DB.ExecuteNonQuery(CommandType.Text,string.Format("drop table {0}",tableName));
				}
				catch(Exception e)
				{
					logs.Append(logError);
					logs.AppendFormat("删除数据表[{0}]出错并停止建立此表：[{1}]",tableName,e.Message);
					// If the drop fails, the old table stays and its rows are still inserted by
					// changeData.
					return;
				}
				createTable(tableName);
				logs.Append(logSplit);
				logs.AppendFormat("删除旧表并建立新表：[{0}]",tableName);
				return;
			}
				
		}
		//创建表
		private void createTable(string tableName)
		{
			IColumnTypeCollection typeCollection;
			// The mapping list is picked by source type, so types are looked up by the name the
			// source database uses.
			if(db1.DataType== DatabaseType.SqlServer)
				typeCollection =settings.T2PLTypes ;
			else
				typeCollection = settings.PL2TTypes;
			//从源数据库中得到关于old表的全部信息
			DataSet oldInfo = db1.DB.ExecuteDataSet(CommandType.Text,string.Format(db1.SqlGetColumn,tableName));
			StringBuilder sb=new StringBuilder();
			sb.AppendFormat("CREATE TABLE {0}\r\n(",tableName);
			
			ColumnType tmpType;
            string tmpDefalt;
            string tmpGetLengthString;
			foreach(DataRow dr in oldInfo.Tables[0].Rows)
			{
				tmpType=typeCollection[(string)dr[1]];
				// Sets DataType on the shared settings entry, so Defalult returns the target's
				// type name.
				tmpType.DataType =db2.DataType;
				tmpDefalt=tmpType.Defalult;
				tmpGetLengthString = tmpType.GetLengthString(dr[2].ToString());
                // A varchar of length 8000 mapped to VARCHAR2 becomes CLOB with no length suffix.
                if (tmpDefalt.ToUpper().Equals("VARCHAR2") && int.Parse(dr[2].ToString()) > 4000)
                {
                    tmpDefalt = "CLOB";
                    tmpGetLengthString = "";
                }

                // Produces lines such as "Name VARCHAR2 (50) NULL ,", and the last comma is
                // removed afterwards.
                sb.AppendFormat("\r\n\t{0} {1} {2} {3} ,", dr[0], tmpDefalt, tmpGetLengthString, tmpType.GetIsNullString(dr[3].ToString()));
			}
			sb.Remove(sb.Length-1,1);
			sb.Append("\r\n)");

			//执行创建表语句名
			try
			{
				db2.DB.ExecuteNonQuery(CommandType.Text,sb.ToString());
			}
			catch(Exception ex)
			{
				// A failed CREATE is logged with its SQL and the run goes on, so the inserts into
				// that table will fail and be logged too.
				logs.Append(logError);
				logs.AppendFormat("创建数据表[{0}]出错：{1}\r\n",tableName,ex.Message);
				logs.AppendFormat("创建sql语句：\r\n{0}",sb.ToString());
			}
		}
		//开始创建索引部分
		private void checkIndex(string tableName)
		{
			// Indexes are created only when the target table has none and IsCreateIndex is true.
			string tableIndexExists=db2.DB.ExecuteScalar(CommandType.Text,string.Format(db2.SqlCheckIndex,tableName)).ToString();
			if(tableIndexExists.Equals("0") && IsCreateIndex)
				createIndex(tableName);
		}
		//创建表索引
		private void createIndex(string tableName)
		{
			
			IColumnTypeCollection typeCollection;
			if(db1.DataType == DatabaseType.SqlServer)
				typeCollection = settings.T2PLTypes;
			else
				typeCollection = settings.PL2TTypes;

			DataSet indexInfo = db1.DB.ExecuteDataSet(CommandType.Text,string.Format(db1.SqlGetIndex,tableName));
			
			StringBuilder sb=null;


			//处理索引的组合,索引的id为关键字，相同indexid索引组合，没查找到indexid和相应的索引为新索引
			System.Collections.Hashtable hash=new System.Collections.Hashtable();
			foreach(DataRow dr in indexInfo.Tables[0].Rows)
			{
				if(hash.Contains(dr["indid"]))
					hash[dr["indid"]] = hash[dr["indid"]].ToString() + "," + dr["ColumnName"].ToString();
				else
					hash.Add(dr["indid"], dr["ColumnName"]);
			}
				
			ArrayList al=new ArrayList();
			// al makes sure each index id yields one CREATE statement, built from the joined
			// column list.
			foreach(DataRow dr in indexInfo.Tables[0].Rows)
			{
				if(al.Contains(dr["indid"]))
					continue;
				else
				{
					al.Add(dr["indid"]);
					sb=new StringBuilder();
					sb.Append("CREATE ");
				    // On SQL Server, indid 1 is the clustered index, so it stays clustered on a
				    // SQL Server target.
				    if(dr["indid"].ToString().Equals("1") && db2.DataType == DatabaseType.SqlServer)
						sb.Append("CLUSTERED ");
				    sb.Append("INDEX ");
					string indexName=dr["IndexName"].ToString();
					// Names of 30 or more characters are cut to their first 30.
					if(indexName.Length >=30)
						indexName= indexName.Substring(0,30);
					sb.Append(indexName);
					sb.AppendFormat(" ON {0} ({1})",dr["TableName"].ToString(),hash[dr["indid"]].ToString());
					try
					{
                        db2.DB.ExecuteNonQuery(CommandType.Text, sb.ToString());
					}
					catch(Exception ex)
					{
						logs.Append(logError);
                        logs.AppendFormat("\r\n创建表[{0}]的索引[{1}]出错：{2}", tableName, indexName, ex.Message);
						// A failure stops the remaining indexes of this table.
						return ;
					}
					logs.AppendFormat("\r\n成功创建表[{0}]的索引[{1}]",tableName,indexName);
				}
			}
		}
        #endregion

    }

	/// <summary>
	/// 如果需要引擎的事件处理，请处理这个类的实例 ExchangeEventHandler。		
	/// </summary>
	public class ExchangeEventArgs : EventArgs
	{
		/// <summary>
		/// 实例化事件类。
		/// </summary>
		/// <param name="num">最终插入目标数据库的行数。</param>
		public ExchangeEventArgs(int  num)
		{
			// Holds the per-table successful row count, which restarts at 1 for each table.
			this.num=num;
		}
		private int num=0;
		/// <summary>
		/// 最终插入目标数据库的行数。
		/// </summary>
		public int Num
		{
			get {return num;}
		}
	}

	/// <summary>
	/// 数据库访问类。
	/// </summary>
	public class ExDatabase
	{
		#region 格式

		//列的全部信息的sql脚本
		private const string TSqlColumnFormat = "select c.name,t.name as type ,c.length,c.isnullable  from syscolumns c , sysobjects o ,systypes t where o.name='{0}' and o.id=c.id and c.xtype = t.xtype  and t.name<>'sysname' order by c.colorder";
		private const string PLSqlColumnFormat = "select CName,Coltype,Width,nulls from col where tname='{0}'";
		//检查指定表是否存在的脚本
		private const string TSqlCheckFormat = "if(exists(select * from sysobjects where name = '{0}')) select 1; else select 0;";
		/// <summary>
		/// Counts matching objects, so the result is "0" when the table is absent; rownum caps the
		/// scan.
		/// </summary>
		private const string PLSqlCheckFormat = "select count(*) from obj where rownum<10 and Object_name = '{0}'";
		//返回index信息的sql脚本
		private const string TSqlIndexFormat = "select top 100 a.name as TableName , b.indid,b.name as IndexName ,d.name as ColumnName  from sysobjects a,sysindexes b ,sysindexkeys c , sysColumns d where a.id =b.id and a.xtype='U' and a.id=c.id and b.indid=c.indid and a.id=d.id and c.colid=d.colid and a.name = '{0}'";
        private const string PLSqlIndexFormat = "select i.table_name as TableName ,i.INDEX_NAME as indid, i.index_name as IndexName,i.uniqueness ,c.column_name as ColumnName  from user_indexes i,user_ind_columns c \u3000where i.index_name=c.index_name \u3000and i.table_name ='{0}'";
		//判断指定表格是否有非主键索引的脚本
		private const string TSqlIndexCheckFormat = "select count(*) from sysIndexes a,sysobjects b where a.id=b.id and indid<>0 and indid<>255 and b.name='{0}'";
		private const string PLSqlIndexCheckFormat = "select count(*) from user_indexes i,user_ind_columns c where i.index_name=c.index_name and i.table_name ='{0}'";
		#endregion

		private Database db =null;
		private BRIDEVEL.Model.DatabaseType dataType;
		/// <summary>
		/// 得到指定列信息的sql
		/// </summary>
		/// <value></value>
		public string SqlGetColumn
		{
			get {return sqlGetColumn;}
		}
		/// <summary>
		/// 得到指定表的索引信息sql
		/// </summary>
		public string SqlGetIndex
		{
			get {return sqlGetIndex;}
		}
		/// <summary>
		/// 判断指定表是否存在sql
		/// </summary>
		public string SqlCheckTable
		{
			get {return sqlCheckTable;}
		}
		/// <summary>
		/// 判断指定表是否有索引的sql
		/// </summary>
		public string SqlCheckIndex
		{
			get {return sqlCheckIndex;}
		}
		/// <summary>
		/// 数据连接对象。
		/// </summary>
		public Database DB
		{
			get {return db;}
			// A SqlConnection means SQL Server and any other provider is treated as Oracle. The
			// DataType setter then switches all four SQL templates.
			set {db=value;
                if (db.GetConnection().GetType().ToString() == "System.Data.SqlClient.SqlConnection")
                    DataType = BRIDEVEL.Model.DatabaseType.SqlServer;
                else DataType = BRIDEVEL.Model.DatabaseType.Oracle;
			}
		}
		/// <summary>
		/// oracle时为":";sqlserver为"@"
		/// </summary>
		public string SqlAgent
		{
			get 
			{
				if(dataType == DatabaseType.SqlServer) return "@";
				return ":";
			}
		}

		

		/// <summary>
		/// 数据类型,主要是检测类型，根据类型，自动切换sql语句。
		/// </summary>
		public BRIDEVEL.Model.DatabaseType DataType
		{
			get {return dataType;}
			set
			{
				// Each branch assigns all four templates, so they always match the current type.
				dataType=value;
				// 根据数据库类型对sql语句赋值
				if(dataType== DatabaseType.SqlServer)
				{
					sqlGetColumn=TSqlColumnFormat;
					sqlCheckTable=TSqlCheckFormat;
					sqlGetIndex=TSqlIndexFormat;
					sqlCheckIndex=TSqlIndexCheckFormat;
				}
				else
				{
					sqlGetColumn=PLSqlColumnFormat;
					sqlCheckTable=PLSqlCheckFormat;
					sqlGetIndex=PLSqlIndexFormat;
					sqlCheckIndex=PLSqlIndexCheckFormat;
				}
			}
		}

		/// <summary>
		/// Empty until DB or DataType is set, so DB must be assigned before any of these templates
		/// are used.
		/// </summary>
		private string sqlGetColumn=string.Empty;
		private string sqlCheckTable=string.Empty;
		private string sqlGetIndex=string.Empty;
		private string sqlCheckIndex=string.Empty;

	}
}
