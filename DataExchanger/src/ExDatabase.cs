/*
 * Wraps an Enterprise Library Database and, from its connection type, selects the SQL text used to
 * read column metadata, test for a table, read index definitions and count indexes. Setting DB
 * sets DataType, which swaps in either the SQL Server or the Oracle set of format strings.
 * Exchange fills their single {0} placeholder with a table name and treats a scalar result of "0"
 * as absent.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DataExchanger
{
	public class ExDatabase
	{
		#region static const string

		/// <summary>
		/// Returns name, type, length and nullability in column order. createTable reads these four
		/// fields by position, so the order of the select list matters.
		/// </summary>
		private const string TSqlColumnFormat     = "select c.name,t.name as type ,c.length,c.isnullable  from syscolumns c , sysobjects o ,systypes t where o.name='{0}' and o.id=c.id and c.xtype = t.xtype  and t.name<>'sysname' order by c.colorder"; 
		private const string PLSqlColumnFormat    = "select CName,Coltype,Width,nulls from col where tname='{0}'";
		/// <summary>
		/// Both table checks return 0 when the table is missing; the Oracle count stays below 10.
		/// </summary>
		private const string TSqlCheckFormat =           "if(exists(select * from sysobjects where name = '{0}')) select 1; else select 0;";
		private const string PLSqlCheckFormat= "select count(*) from obj where rownum<10 and Object_name = '{0}'";
		private const string TSqlIndexFormat = "select top 100 a.name as TableName , b.indid,b.name as IndexName ,d.name as ColumnName  from sysobjects a,sysindexes b ,sysindexkeys c , sysColumns d where a.id =b.id and a.xtype='U' and a.id=c.id and b.indid=c.indid and a.id=d.id and c.colid=d.colid and a.name = '{0}'"; 
		/// <summary>
		/// On Oracle the index name doubles as indid, so createIndex groups columns per index name.
		/// </summary>
		private const string PLSqlIndexFormat  = "select i.table_name as TableName ,i.INDEX_NAME as indid, i.index_name as IndexName,i.uniqueness ,c.column_name as ColumnName  from user_indexes i,user_ind_columns c 　where i.index_name=c.index_name 　and i.table_name ='{0}'";

		private const string TSqlIndexCheckFormat = "select count(*) from sysIndexes a,sysobjects b where a.id=b.id and indid<>0 and indid<>255 and b.name='{0}'";
		private const string PLSqlIndexCheckFormat = "select count(*) from user_indexes i,user_ind_columns c where i.index_name=c.index_name and i.table_name ='{0}'";
		#endregion
		private Database db;
		private DatabaseType dataType;

		private string sqlGetColumn = string.Empty;
		private string sqlCheckTable = string.Empty;
		private string sqlGetIndex = string.Empty;
		private string sqlCheckIndex = string.Empty ;

		public ExDatabase()
		{
			
		}

		#region public members

		public string SqlGetColumn
		{
			get{return sqlGetColumn;}
		}

		public string SqlGetIndex
		{
			get{return sqlGetIndex;}
		}

		public string SqlCheckTable
		{
			get{return sqlCheckTable;}
		}

		public string SqlCheckIndex
		{
			get{return sqlCheckIndex;}
		}


		public Database DB
		{
			set{

				db=value;
				// Any connection class other than SqlConnection is treated as Oracle.
				if(db.GetConnection().GetType().ToString() == "System.Data.SqlClient.SqlConnection")
					DataType = DatabaseType.SqlServer;
				else
					DataType = DatabaseType.Oracle;
			}
			get{return db;}
		}

		/// <summary>
		/// Parameter prefix for the current type: @ for SQL Server, : otherwise.
		/// </summary>
		public string SqlAgent
		{
			get
			{
				if(dataType==DatabaseType.SqlServer)
					return "@";
				else
					return ":";
			}
		}

		public DatabaseType DataType
		{
			get{return dataType;}
			set{
				dataType=value;

				if(dataType==DatabaseType.SqlServer)
				{
					sqlGetColumn = TSqlColumnFormat; 
					sqlCheckTable = TSqlCheckFormat;
					sqlGetIndex = TSqlIndexFormat;
					sqlCheckIndex = TSqlIndexCheckFormat;
				}
				else
				{
					sqlGetColumn = PLSqlColumnFormat;
					sqlCheckTable = PLSqlCheckFormat;
					sqlGetIndex = PLSqlIndexFormat;
					sqlCheckIndex = PLSqlIndexCheckFormat;
				}
			
			}

		}

		#endregion
	}
}
