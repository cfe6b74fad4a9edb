/*
 * Holds the service version recorded for a backup archive and serializes it as XML through
 * IXmlSerializable. The element is serviceVersion, inside the archiveInfo root.
 */
namespace Daldalio.Adaxes.BackupRestore
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;

	#region ArchiveInfo

	[XmlRoot(ElementName = "archiveInfo", Namespace = XmlNamespace)]
	public class ArchiveInfo : IXmlSerializable
	{
		#region Constructors.
		/// <summary>
		/// XmlSerializer needs this parameterless constructor. ServiceVersion stays null until
		/// ReadXml runs.
		/// </summary>
		public ArchiveInfo()
		{
		}

		public ArchiveInfo(ServiceInfo serviceInfo)
		{
			if (serviceInfo == null)
				throw new ArgumentNullException(nameof(serviceInfo));

			this.serviceVersion = serviceInfo.ServiceVersion;
		}
		#endregion

		#region IXmlSerializable implementation.

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException(nameof(reader));

			// Expects the archiveInfo wrapper element, then exactly one serviceVersion element,
			// then the end tag. Other content makes the reader throw.
			reader.ReadStartElement();
			reader.MoveToContent();
			// The Version constructor throws if the text is not a valid version string, for
			// example "abc".
			this.serviceVersion = new Version(reader.ReadElementString(elementServiceVersion, XmlNamespace));
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException(nameof(writer));

			// Writes only the child element, because the serializer writes the root element
			// itself. A null version here throws NullReferenceException.
			writer.WriteElementString(elementServiceVersion, XmlNamespace, ServiceVersion.ToString());
		}

		#endregion

		#region Public Properties.

		public Version ServiceVersion
		{
			get { return this.serviceVersion; }
		}

		#endregion

		#region Private Fields
		/// Instance fields.

		private Version serviceVersion;

		/// Common fields.

		private const string elementServiceVersion = "serviceVersion";
		private const string XmlNamespace = "http://vendor.example/adaxes/backuprestore";
		#endregion
	}

	#endregion ArchiveInfo
}
