/*
 * Describes one column-type mapping entry: the SQL Server and Oracle type names, whether a length
 * suffix is emitted, and which side is the target. It also formats the length and nullability
 * parts of a column definition.
 */
using System;
using System.Xml.Serialization;

namespace DataExchanger.Configuration
{
	[XmlRoot("columnType")]
	public class ColumnType
	{
		private bool setLength;
		private string tsql;
		private string plsql;
		private DatabaseType     type;
		
		public ColumnType()
		{
			tsql = string.Empty;
			plsql = string.Empty;
			setLength = true;
		}

		public ColumnType(string tsql,string plsql,bool setLength):this()
		{
			this.tsql = tsql;
			this.plsql = plsql;
			this.setLength = setLength;
		}

		[XmlAttribute("tsql")]
		public string TSql
		{
			get{return tsql;}
			set{tsql=value;}
		}
		
		[XmlAttribute("plsql")]
		public string PLSql
		{
			get{return plsql;}
			set{plsql=value;}
		}

		[XmlAttribute("setlength")]
		public bool SetLength
		{
			get{return setLength;}
			set{setLength=value;}
		}

		[XmlAttribute("DataType")]
		public DatabaseType DataType
		{
			get{return type;}
			set{type=value;}
		}

		/// <summary>
		/// Returns TSql when DataType is SqlServer and PLSql for any other value.
		/// </summary>
		public string Defalult
		{
			get{
				if(type == DatabaseType.SqlServer)
					return TSql;
				else
					return PLSql;
			}
		}

		/// <summary>
		/// With SetLength on, "50" becomes "(50)"; otherwise nothing is emitted.
		/// </summary>
		public string GetLengthString(string inValue)
		{
			if(SetLength)
				return "(" + inValue + ")";
			else
				return string.Empty;
		}
		
		/// <summary>
		/// Text that already contains NULL passes through unchanged; otherwise "0" gives NOT NULL
		/// and anything else gives NULL, so a SQL Server isnullable of 1 yields NULL.
		/// </summary>
		public string GetIsNullString(string inValue)
		{
			if(inValue.IndexOf("NULL") != -1)
				return inValue;
			else
				if(inValue.Equals("0"))
					return "NOT NULL";
				else
					return "NULL";
		}
	}
}
