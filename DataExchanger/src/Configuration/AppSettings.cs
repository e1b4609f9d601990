/*
 * Holds the XML-serialized application settings: key/value system entries plus two column-type
 * mapping tables, one for SQL Server to Oracle and one for Oracle to SQL Server. Exchange loads an
 * instance through the configuration manager. It picks one mapping table by the source database
 * type when building CREATE TABLE statements.
 */
using System;
using System.Xml.Serialization;

namespace DataExchanger.Configuration
{
	[XmlRoot("DataExchanger.AppSettings",Namespace = AppSettings.ConfigurationNamespace)]
	public class AppSettings
	{
		/// <summary>
		/// Namespace of the configuration file.
		/// </summary>
		public const string ConfigurationNamespace="http://www.dataexchanger.example/10-27-2005/data";
        
		/// <summary>
		/// Name of the configuration section.
		/// </summary>
		public const string SectionName="AppConfiguration";
		
		// inner collections
		private SysConfigCollection sysConfigs;
		/// <summary>
		/// All three collections are created here because their properties are get-only.
		/// XmlSerializer adds deserialized items to these existing instances, so they must not be
		/// null.
		/// </summary>
		public AppSettings()
		{
			sysConfigs = new SysConfigCollection();

			T2PCollection = new TSqlToPLSqlTypeCollection();
			P2TCollection = new PLSqlToTSqlTypeCollection();

		}
		
		
		[XmlArrayItem(ElementName="add",Type=typeof(SysConfig),Namespace=AppSettings.ConfigurationNamespace)]	
		[XmlArray(ElementName="SysConfig",Namespace=AppSettings.ConfigurationNamespace)]	
		public SysConfigCollection SysConfigs{get{ return sysConfigs;}}

		private TSqlToPLSqlTypeCollection T2PCollection;
		[XmlArray(ElementName="T2PLTypes",Namespace=AppSettings.ConfigurationNamespace)]	
		[XmlArrayItem(ElementName="ColumnType",Type=typeof(ColumnType),Namespace=AppSettings.ConfigurationNamespace)]
		public TSqlToPLSqlTypeCollection T2PLTypes{get{ return T2PCollection;}}

		private PLSqlToTSqlTypeCollection P2TCollection;
		[XmlArray(ElementName="PL2TTypes",Namespace=AppSettings.ConfigurationNamespace)]	
		[XmlArrayItem(ElementName="ColumnType",Type=typeof(ColumnType),Namespace=AppSettings.ConfigurationNamespace)]
		public PLSqlToTSqlTypeCollection PL2TTypes{get{ return P2TCollection;}}

	}
}
