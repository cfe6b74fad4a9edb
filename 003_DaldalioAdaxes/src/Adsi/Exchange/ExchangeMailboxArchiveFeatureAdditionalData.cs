/*
 * Adds archive mailbox details to the mailbox feature XML form: a state enum stored as an integer,
 * a database name and a byte size. Each read and write override calls the base class first, so the
 * base attributes come before these three. Empty names and a null size are left out when writing.
 * For that reason, reading leaves the size field unchanged when the attribute is absent. GetSchema
 * registers the shared core schema and names this type's XSD type for XmlSchemaProvider.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	[XmlSchemaProvider("GetSchema")]
	internal class ExchangeMailboxArchiveFeatureAdditionalData : ExchangeMailboxFeatureAdditionalData
	{
		#region Class members.
		#region Private fields.
		private ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM state;
		private string databaseName;
		private AdmByteQuantifiedSize size;

		private const string XsdType = "ExchangeMailboxArchiveFeatureAdditionalData";
		private const string StateXmlAttr = "state";
		private const string DatabaseNameXmlAttr = "databaseName";
		private const string SizeXmlAttr = "size";
		#endregion

		#region Public static methods.
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			#region Preconditions
			if (schemas == null)
				throw new ArgumentNullException("schemas");
			#endregion

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesXmlNamespace);
		}
		#endregion

		#region Protected methods.
		protected override string XsdTypeName
		{
			get { return XsdType; }
		}

		protected override void ReadXmlAttributes(XmlReader reader)
		{
			#region Preconditions
			if (reader == null)
				throw new ArgumentNullException("reader");
			#endregion

			base.ReadXmlAttributes(reader);
			// The integer is cast to the enum with no range check, so unknown numbers are kept as
			// raw enum values.
			state = (ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM)XmlSerializationHelper.ReadIntAttribute(
				reader, StateXmlAttr, null, false
			);
			databaseName = XmlSerializationHelper.ReadStringAttribute(reader, DatabaseNameXmlAttr, null, false);
			// Read as a nullable long so that an absent attribute can be told apart from zero.
			long? size = XmlSerializationHelper.ReadInt64Attribute(reader, SizeXmlAttr, null, false);
			// The size is wrapped only when the attribute exists; otherwise the field keeps its
			// current value.
			if (size != null) this.size = new AdmByteQuantifiedSize(size.Value);
		}

		protected override void WriteXmlAttributes(XmlWriter writer)
		{
			#region Preconditions
			if (writer == null)
				throw new ArgumentNullException("writer");
			#endregion

			base.WriteXmlAttributes(writer);
			// State is always written, even when it is the enum's zero value.
			XmlSerializationHelper.WriteIntAttribute(writer, StateXmlAttr, null, (int)state);
			// An empty name is omitted; the DatabaseName getter turns a null field into an empty
			// string, so callers see the same value either way.
			if (!string.IsNullOrEmpty(databaseName))
			{
				writer.WriteAttributeString(DatabaseNameXmlAttr, databaseName);
			}
			if (size != null)
			{
				// Writes the byte count as TotalSize, which ReadXmlAttributes turns back into an
				// AdmByteQuantifiedSize.
				XmlSerializationHelper.WriteInt64Attribute(writer, SizeXmlAttr, null, size.TotalSize);
			}
		}
		#endregion

		#region Public methods.
		public ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM State
		{
			get { return state; }
			set { state = value; }
		}

		public string DatabaseName
		{
			get { return databaseName == null ? string.Empty : databaseName; }
			set { databaseName = value; }
		}

		public AdmByteQuantifiedSize Size
		{
			get { return size; }
			set { size = value; }
		}
		#endregion
		#endregion
	}
}
