/*
 * A single key/value setting read from an add element, with optional tag and summary attributes.
 * SysConfigCollection indexes these entries by Key.
 */
using System.Xml.Serialization;

namespace DataExchanger.Configuration
{
	[XmlRoot("add")]
	public class SysConfig
	{
		private string sysKey;
		private string sysValue;
		private string sysTag;
		private string sysSummary;

		/// <summary>
		/// Key, value and summary start empty. The tag stays null unless a constructor taking it is
		/// used or the tag attribute is present.
		/// </summary>
		public SysConfig()
		{
			sysKey = string.Empty;
			sysValue = string.Empty;
			sysSummary = string.Empty;
		}

		/// <summary>
		/// Summary is set to empty again here, matching the parameterless constructor.
		/// </summary>
		public SysConfig(string sysKey,string sysValue):this()
		{
			this.sysKey = sysKey;
			this.sysValue = sysValue;
			this.sysSummary = string.Empty;
		}

		public SysConfig(string sysKey,string sysValue,string sysTag):this()
		{
			this.sysKey = sysKey;
			this.sysValue = sysValue;
			this.sysSummary = string.Empty;
			this.sysTag = sysTag;
		}
		
		public SysConfig(string sysKey,string sysValue,string sysTag,string sysSummary):this()
		{
			this.sysKey = sysKey;
			this.sysValue = sysValue;
			this.sysTag = sysTag;
			this.sysSummary = sysSummary;
		}

		[XmlAttribute("key")]
		public string Key
		{
			get{return sysKey;}
			set{sysKey=value;}
		}

		[XmlAttribute("value")]
		public string Value
		{
			get{return sysValue;}
			set{sysValue=value;}
		}
		[XmlAttribute("tag")]
		public string Tag
		{
			get{return sysTag;}
			set{sysTag=value;}
		}

		[XmlAttribute("summary")]
		public string Summary
		{
			get{return sysSummary;}
			set{sysSummary=value;}
		}



	}
}
