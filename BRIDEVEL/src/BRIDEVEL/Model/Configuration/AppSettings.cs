/*
 * Defines the XML-serializable settings object that holds system key/value entries and two lists
 * of column-type mappings. One mapping list is keyed by the SQL Server type name and the other by
 * the Oracle type name. The constructor creates all three collections and the properties expose
 * them get-only, so readers and writers share the same instances for the life of the object. Each
 * ColumnType pairs a SQL Server name with an Oracle name. Once DataType is set to the target
 * database, Defalult picks the matching name, and the helper methods build the length suffix and
 * nullability clause for a column definition.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Common;
using BRIDEVEL.Model;

namespace BRIDEVEL.Model.Configuration
{
	[XmlRootAttribute("BRIDEVEL.AppSettings",Namespace="http://www.lsapro.example/BRIDEVELPro/10-27-2005/data")]
	public class AppSettings
	{
        /// <summary>
        /// Creating all three collections here means the get-only properties never return null,
        /// since nothing else assigns these private fields.
        /// </summary>
        public AppSettings()
        {
            sysConfigs = new SysConfigCollection();
            T2PCollection = new TSqlToPLSqlTypeCollection();
            P2TCollection = new PLSqlToTSqlTypeCollection();
        }

		/// <summary>
		/// 应用程序的配置命名空间。
		/// </summary>
		public const string ConfigurationNamespace = "http://www.lsapro.example/BRIDEVELPro/10-27-2005/data";

		/// <summary>
		/// 应用程序的配置节点名称。
		/// </summary>
		public const string SectionName = "AppConfiguration";

		private SysConfigCollection sysConfigs;

		/// <summary>
		/// Serialized as a SysConfig element whose children are add elements, one per entry.
		/// </summary>
		[XmlArray(ElementName="SysConfig",Namespace="http://www.lsapro.example/BRIDEVELPro/10-27-2005/data")]
		[XmlArrayItem(ElementName="add",Type=typeof(SysConfig),Namespace="http://www.lsapro.example/BRIDEVELPro/10-27-2005/data")]
		public SysConfigCollection SysConfigs
		{
			get {return sysConfigs;}
		}

		private TSqlToPLSqlTypeCollection T2PCollection;

		/// <summary>
		/// Serialized as a T2PLTypes element of ColumnType children; the collection keys each entry
		/// by its TSql name.
		/// </summary>
		[XmlArray(ElementName="T2PLTypes" ,Namespace="http://www.lsapro.example/BRIDEVELPro/10-27-2005/data")]
		[XmlArrayItem(ElementName="ColumnType",Type=typeof(ColumnType),Namespace="http://www.lsapro.example/BRIDEVELPro/10-27-2005/data")]
		public TSqlToPLSqlTypeCollection T2PLTypes
		{
			get {return T2PCollection;}
		}

		private PLSqlToTSqlTypeCollection P2TCollection;

		/// <summary>
		/// Serialized as a PL2TTypes element of ColumnType children; the collection keys each entry
		/// by its PLSql name.
		/// </summary>
		[XmlArray(ElementName="PL2TTypes",Namespace="http://www.lsapro.example/BRIDEVELPro/10-27-2005/data")]
		[XmlArrayItem(ElementName="ColumnType",Type=typeof(ColumnType),Namespace="http://www.lsapro.example/BRIDEVELPro/10-27-2005/data")]
		public PLSqlToTSqlTypeCollection PL2TTypes
		{
			get {return P2TCollection;}	
		}
	}

	/// <summary>
	/// SqlToOracle类型。
	/// </summary>
	[XmlRootAttribute("columnType")]
	public class ColumnType
	{
        /// <summary>
        /// SetLength defaults to true, so a mapping deserialized without a setlength attribute
        /// still emits a length suffix.
        /// </summary>
        public ColumnType()
        {
            tsql = string.Empty;
            plsql = string.Empty;
            setLength = true;
        }

        public ColumnType(string tsql, string plsql, bool setLength)
            : this()
        {
            this.tsql = tsql;
            this.plsql = plsql;
            this.setLength = setLength;
        }

		private bool setLength;
		private string tsql;
		private string plsql;
		/// <summary>
		/// Not set by any constructor; the caller assigns DataType before reading Defalult.
		/// </summary>
		private DatabaseType type;

        [XmlAttribute("tsql")]
        public string TSql
        {
            get { return this.tsql; }
            set { this.tsql = value; }
        }

        [XmlAttribute("plsql")]
        public string PLSql
        {
            get { return plsql; }
            set { plsql = value; }
        }

        [XmlAttribute("setlength")]
        public bool SetLength
        {
            get { return setLength; }
            set { setLength = value; }
        }
		
		[XmlAttribute("DataType")]
		public DatabaseType DataType
		{
			get {return type;}
			set {type = value;}
		}

		/// <summary>
		/// Returns the SQL Server name when DataType is SqlServer and the Oracle name for any other
		/// value. For example, a mapping tsql="int", plsql="NUMBER" with DataType Oracle yields
		/// NUMBER.
		/// </summary>
		public string Defalult
		{
			get
			{
				if(type == DatabaseType.SqlServer) return TSql;
				else return PLSql;
			}
		}


		/// <summary>
		/// Wraps the given length in parentheses when SetLength is true, so "50" becomes "(50)".
		/// Otherwise it returns an empty string, so that type gets no size.
		/// </summary>
		public string GetLengthString(string inValue)
		{
			if(SetLength)
				return ("("+inValue+")") ;
			else
				return string.Empty;
		}

		/// <summary>
		/// Text already containing "NULL" passes through unchanged, so "NOT NULL" stays as it is.
		/// "0" becomes "NOT NULL" and anything else, such as "1", becomes "NULL". The match is
		/// case-sensitive, and a null argument throws on IndexOf.
		/// </summary>
		public string GetIsNullString(string inValue)
		{
			if(inValue.IndexOf("NULL") != -1 )
				return inValue;
			else if(inValue.Equals("0"))
				return "NOT NULL";
			else
				return "NULL";
		}
	}

	/// <summary>
	/// Oracle类型集合 。
	/// </summary>
	[Serializable]
	public class PLSqlToTSqlTypeCollection: DataCollection,IColumnTypeCollection
	{
		public ColumnType this[int index]{
			get{return (ColumnType)BaseGet(index);}
			set{BaseSet(index, value);}
		}
		
		/// <summary>
		/// When the lookup by Oracle type name yields null, the entry keyed "varchar2" is returned
		/// instead, so an unmapped source type is created with that mapping.
		/// </summary>
		public ColumnType this[string type]{
			get
			{
				ColumnType tmp= (ColumnType)BaseGet(type);
				if(tmp ==null)
					return (ColumnType)BaseGet("varchar2");
				else 
					return tmp;
			}
			set{BaseSet(type, value);}
		}
		
		/// <summary>
		/// Entries are keyed by the PLSql name, so the string indexer finds a mapping by its Oracle
		/// type.
		/// </summary>
		new public void Add(ColumnType columnType)
		{
			BaseAdd(columnType.PLSql ,columnType);

		}
		/// <summary>
		/// Casts and delegates to the typed overload; an argument that is not a ColumnType throws
		/// InvalidCastException.
		/// </summary>
		public void Add(object parameter)
		{
			Add((ColumnType)parameter);
		}

		new public void CopyTo(ColumnType[] array, int index)
		{base.CopyTo(array,index);}
		
	}
	/// <summary>
	/// Ms sql 与Oracle类型对应 。
	/// </summary>
	[Serializable]
	public class TSqlToPLSqlTypeCollection:DataCollection,IColumnTypeCollection
	{
		public ColumnType this[int index]{
			get{return (ColumnType)BaseGet(index);}
			set{BaseSet(index, value);}
		}
		
		/// <summary>
		/// When the lookup by SQL Server type name yields null, the entry keyed "varchar" is
		/// returned instead, so an unmapped source type is created with that mapping.
		/// </summary>
		public ColumnType this[string type]{
			get
			{
				ColumnType tmp= (ColumnType)BaseGet(type);
				if(tmp ==null)
					return (ColumnType)BaseGet("varchar");
				else 
					return tmp;
			}
			set{BaseSet(type, value);}
		}
		
		/// <summary>
		/// Entries are keyed by the TSql name, so the string indexer finds a mapping by its SQL
		/// Server type.
		/// </summary>
		new public void Add(ColumnType columnType)
		{
			BaseAdd(columnType.TSql ,columnType);
		}
		public void Add(object parameter)
		{
			Add((ColumnType)parameter);
		}

		new public void CopyTo(ColumnType[] array, int index)
		{base.CopyTo(array,index);}
		
	}


	/// <summary>
	/// 系统配置
	/// </summary>
	[XmlRootAttribute("add")]
	public class SysConfig
	{
        /// <summary>
        /// Tag is left null here, unlike the other three strings, until it is set or read from a
        /// tag attribute.
        /// </summary>
        public SysConfig()
        {
            sysKey = string.Empty;
            sysValue = string.Empty;
            sysSummary = string.Empty;
        }

        /// <summary>
        /// Summary becomes empty and Tag stays null.
        /// </summary>
        public SysConfig(string sysKey, string sysValue)
        {
            this.sysKey = sysKey;
            this.sysValue = sysValue;
            sysSummary = string.Empty;
        }

		private string sysKey ;
		private string sysValue;
		private string sysTag;
		private string sysSummary;

		[XmlAttribute("key")]
		public string Key
		{
			get {return sysKey;}
			set {sysKey=value;}
		}

		[XmlAttribute("value")]
		public string Value
		{
			get {return sysValue;}
			set {sysValue=value;}
		}

		[XmlAttribute("tag")]
		public string Tag
		{
			get {return sysTag;}
			set {sysTag=value;}
		}

		[XmlAttribute("summary")]
		public string Summary
		{
			get {return sysSummary;}
			set {sysSummary=value;}
		}

        public SysConfig(string sysKey, string sysValue, string sysTag)
        {
            this.sysKey = sysKey;
            this.sysValue = sysValue;
            this.sysSummary = string.Empty;
            this.sysTag = sysTag;
        }

        public SysConfig(string sysKey, string sysValue,string sysTag,string sysSummary)
        {
            this.sysKey = sysKey;
            this.sysValue = sysValue;
            this.sysTag = sysTag;
            this.sysSummary = sysSummary;
        }
	}

	/// <summary>
	/// 系统配置集合。
	/// </summary>
	[Serializable]
	public class SysConfigCollection: DataCollection
	{
		public SysConfig this[int index]{
			get{return (SysConfig)BaseGet(index);}
			set{BaseSet(index, value);}
		}
		public SysConfig this[string type]{
			get
			{
				SysConfig tmp= (SysConfig)BaseGet(type);
				if(tmp ==null)
					return (SysConfig)BaseGet("varchar");
				else 
					return tmp;
			}
			set{BaseSet(type, value);}
		}
		/// <summary>
		/// Entries are keyed by Key, so the string indexer looks a setting up by its key.
		/// </summary>
		new public void Add(SysConfig sysConfig)
		{
			BaseAdd(sysConfig.Key ,sysConfig);

		}
		public void Add(object parameter)
		{
			Add((SysConfig)parameter);
		}

		new public void CopyTo(SysConfig[] array, int index)
		{base.CopyTo(array,index);}
	}
}
