// Stand-in for Enterprise Library 1.x's Microsoft.Practices.EnterpriseLibrary.Configuration
// .ConfigurationManager, which no registry serves. A section is the file "<section>.config" in the
// program's folder: a <section> element naming the settings type, around that type's
// XmlSerializer form. What WriteConfiguration writes, GetConfiguration reads back.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration
{
	public static class ConfigurationManager
	{
		public static object GetConfiguration(string sectionName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(SectionPath(sectionName));
			Type type = Type.GetType(document.DocumentElement.GetAttribute("type"), true);
			XmlElement settings = (XmlElement)document.DocumentElement.SelectSingleNode("*");
			using (XmlNodeReader reader = new XmlNodeReader(settings))
				return new XmlSerializer(type).Deserialize(reader);
		}

		public static void WriteConfiguration(string sectionName, object configValue)
		{
			Type type = configValue.GetType();
			XmlWriterSettings format = new XmlWriterSettings();
			format.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(SectionPath(sectionName), format))
			{
				writer.WriteStartElement("section");
				writer.WriteAttributeString("name", sectionName);
				writer.WriteAttributeString("type", type.FullName + ", " + type.Assembly.GetName().Name);
				new XmlSerializer(type).Serialize(writer, configValue);
				writer.WriteEndElement();
			}
		}

		private static string SectionPath(string sectionName)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sectionName + ".config");
		}
	}
}
