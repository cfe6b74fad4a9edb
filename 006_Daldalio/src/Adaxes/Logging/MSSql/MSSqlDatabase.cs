/*
 * Identifies a SQL Server log database by its server name and database name. It carries that pair
 * through XML serialization, through case-insensitive equality and into an
 * AdmServiceLogMSSqlServerDatabaseInfo. In XML the two values are stored as attributes of the
 * element. The static GetSchema supplies the schema type to the serializer through
 * XmlSchemaProvider.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging.MSSql
{
	[XmlRoot("database", Namespace = SchemaNamespace)]
	[XmlSchemaProvider("GetSchema")]
	internal sealed class MSSqlDatabase : ExternalDatabase, IXmlSerializable
	{
		private const string SchemaNamespace = "http://vendor.example/adaxes";

		private static readonly XmlQualifiedName XsdTypeQualifiedName = new XmlQualifiedName(
			XsdType, SchemaNamespace);

		private string serverName;

		private string databaseName;

		private const string XsdType = "MSSqlDatabase";
		private const string XmlAttrServerName = "serverName";
		private const string XmlAttrDatabaseName = "databaseName";

		public MSSqlDatabase()
		{ }

		public MSSqlDatabase(string serverName, string databaseName)
		{
			this.serverName = serverName;
			this.databaseName = databaseName;
		}

		/// <summary>
		/// XmlSerializer calls this through the XmlSchemaProvider attribute. It adds the core
		/// schema to the set and returns the qualified type name MSSqlDatabase in SchemaNamespace.
		/// </summary>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return XsdTypeQualifiedName;
		}

		#region IXmlSerializable Members

		/// <summary>
		/// Returns null because the schema comes from the static GetSchema named in
		/// XmlSchemaProvider.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// The reader must be positioned on the element itself, because both values are read as
			// attributes of that element.
			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Resources.Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			serverName = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttrServerName, null, true);
			databaseName = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttrDatabaseName, null, true);
		}

		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			writer.WriteAttributeString(XmlAttrServerName, null, serverName);
			writer.WriteAttributeString(XmlAttrDatabaseName, null, databaseName);
		}

		#endregion

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", databaseName, serverName);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			MSSqlDatabase other = obj as MSSqlDatabase;
			if (other == null)
			{
				return false;
			}

			// Both names compare case-insensitively, so server "sql01" with database "logs" equals
			// "SQL01" with "Logs".
			return StringComparer.OrdinalIgnoreCase.Equals(serverName, other.ServerName) &&
				   StringComparer.OrdinalIgnoreCase.Equals(databaseName, other.DatabaseName);
		}
		
		public override int GetHashCode()
		{
			// Uses the same case-insensitive comparer as Equals, so equal instances get equal
			// hashes. Multiplying the server hash by 397 before the XOR keeps swapped names from
			// colliding trivially.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(serverName) * 397 ^
				   StringComparer.OrdinalIgnoreCase.GetHashCode(databaseName);
		}
		
		public override string ComputerName
		{
			// Drops a named-instance suffix: "SQL01\INST" gives "SQL01", and a plain "SQL01" is
			// returned unchanged.
			get { return serverName.Split('\\')[0]; }
		}

		public override object ToAdmObject()
		{
			AdmServiceLogMSSqlServerDatabaseInfo info = new AdmServiceLogMSSqlServerDatabaseInfo(serverName, databaseName);
			// Attaches the shared MSSqlServerReplicationPartnerFetcher instance to an info object
			// built from the same two names.
			info.SetReplicationPartnersFetcher(MSSqlServerReplicationPartnerFetcher.Instance);

			return info;
		}

		public override ADM_LOGDATABASETYPE_ENUM DatabaseType
		{
			get
			{
				return ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL;
			}
		}

		public string ServerName
		{
			get { return serverName; }
		}

		public string DatabaseName
		{
			get { return databaseName; }
		}
	}
}
