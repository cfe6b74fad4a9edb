/*
 * Holds the legacy settings of a mailbox protocol feature: a default character set, a message
 * encoding and a rich text flag. It reads and writes them as attributes of the current XML
 * element. It can copy from any interface implementation and clones itself through that copy
 * constructor. Equals compares the raw fields, while the public DefaultCharacterSet shows a null
 * value as an empty string.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	[XmlSchemaProvider( "GetSchema" )]
	internal class AdmExchangeMailboxProtocolFeatureLegacyParameters : IAdmExchangeMailboxProtocolFeatureLegacyParameters, IXmlSerializable, ICloneable
	{
		private string defaultCharacterSet;
		private ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM messageEncoding;
		private bool useRichTextFormat;

		private const string XsdType = "ExchangeMailboxProtocolFeatureLegacyParameters";

		/// <summary>
		/// Written as the version attribute of each serialized element.
		/// </summary>
		private const string XmlVersion = "1.0";

		private const string DefaultCharacterSetXmlAttr = "defaultCharacterSet";
		private const string MessageEncodingXmlAttr = "messageEncoding";
		private const string UseRichTextFormatXmlAttr = "useRichTextFormat";

		public AdmExchangeMailboxProtocolFeatureLegacyParameters()
		{
		}

		public AdmExchangeMailboxProtocolFeatureLegacyParameters( IAdmExchangeMailboxProtocolFeatureLegacyParameters prototype )
		{
			if (prototype == null)
			{
				throw new ArgumentNullException( "prototype" );
			}

			// An empty character set from the prototype stays null, so a copy or clone of an
			// instance holding an empty string holds null.
			if (!String.IsNullOrEmpty( prototype.DefaultCharacterSet ))
			{
				this.defaultCharacterSet = prototype.DefaultCharacterSet;
			}
			this.messageEncoding = prototype.MessageEncoding;
			this.useRichTextFormat = prototype.UseRichTextFormat;
		}

		#region IAdmExchangeMailboxProtocolFeatureLegacyParameters Members

		public string DefaultCharacterSet
		{
			get
			{
				// Callers never see null here, so null and empty read the same through the
				// property.
				if (defaultCharacterSet == null)
				{
					return String.Empty;
				}
				return defaultCharacterSet;
			}
			set { defaultCharacterSet = value; }
		}

		public ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM MessageEncoding
		{
			get { return messageEncoding; }
			set { messageEncoding = value; }
		}

		public bool UseRichTextFormat
		{
			get { return useRichTextFormat; }
			set { useRichTextFormat = value; }
		}

		#endregion

		public static XmlQualifiedName GetSchema( XmlSchemaSet schemas )
		{
			if (schemas == null)
			{
				throw new ArgumentNullException( "schemas" );
			}
			schemas.Add( XmlSerializationHelper.AdaxesCoreSchema );
			return new XmlQualifiedName( AdmExchangeMailboxProtocolFeatureLegacyParameters.XsdType,
				XmlSerializationHelper.AdaxesCoreNamespace );
		}

		#region IXmlSerializable members

		/// <summary>
		/// Returns null because the schema comes from the static GetSchema named in the
		/// XmlSchemaProvider attribute.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		public virtual void ReadXml( XmlReader reader )
		{
			if (reader == null)
			{
				throw new ArgumentNullException( "reader" );
			}

			// All three values are attributes, so the reader must be positioned on the element
			// itself.
			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException( Daldalio.Adaxes.Adsi.Resources.Strings.ErrorCurrentNodeMustBeElement, "reader" );
			}

			defaultCharacterSet = XmlSerializationHelper.ReadStringAttribute( reader,DefaultCharacterSetXmlAttr,
										null, false );
			// The encoding is read as an int and cast with no range check, so an unknown number
			// becomes an undefined enum value.
			messageEncoding = (ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM)XmlSerializationHelper.ReadIntAttribute( reader,
										MessageEncodingXmlAttr, null, false );
			useRichTextFormat = XmlSerializationHelper.ReadBoolAttribute( reader,
										UseRichTextFormatXmlAttr, null, false );
		}

		public virtual void WriteXml( XmlWriter writer )
		{
			if (writer == null)
			{
				throw new ArgumentNullException( "writer" );
			}

			// The xsi:type uses the virtual XsdTypeName, so a subclass writes its own type name.
			XmlSerializationHelper.WriteXsiTypeAttribute( writer,
				new XmlQualifiedName( this.XsdTypeName, XmlSerializationHelper.AdaxesCoreNamespace ) );
			XmlSerializationHelper.WriteVersionAttribute( writer, XmlVersion );

			// A null or empty character set is left out, while the other two attributes are always
			// written.
			if (!string.IsNullOrEmpty( defaultCharacterSet ))
			{
				writer.WriteAttributeString( DefaultCharacterSetXmlAttr, defaultCharacterSet );
			}
			XmlSerializationHelper.WriteIntAttribute( writer, MessageEncodingXmlAttr, null, (int)messageEncoding );
			XmlSerializationHelper.WriteBoolAttribute( writer, UseRichTextFormatXmlAttr, null, useRichTextFormat );
		}

		#endregion

		public virtual object Clone()
		{
			// Goes through the copy constructor, so an empty character set becomes null in the
			// clone.
			return new AdmExchangeMailboxProtocolFeatureLegacyParameters( this );
		}

		public override bool Equals( object obj )
		{
			if (obj == null)
			{
				return false;
			}

			if (Object.ReferenceEquals( this, obj ))
			{
				return true;
			}

			AdmExchangeMailboxProtocolFeatureLegacyParameters other = obj as AdmExchangeMailboxProtocolFeatureLegacyParameters;
			if (other == null)
			{
				return false;
			}

			// The raw character-set fields are compared with ordinal string equality, so null and
			// an empty string are not equal here.
			return other.defaultCharacterSet == this.defaultCharacterSet
				&& other.messageEncoding == this.messageEncoding
				&& other.useRichTextFormat == this.useRichTextFormat;
		}

		public override int GetHashCode()
		{
			// Uses the property, so a null character set hashes the same as an empty string. All
			// fields are settable, so the hash changes when any of them changes.
			return (this.DefaultCharacterSet.GetHashCode() * 397 ^ this.messageEncoding.GetHashCode()) * 397 ^ this.useRichTextFormat.GetHashCode();
		}

		protected virtual string XsdTypeName
		{
			get { return AdmExchangeMailboxProtocolFeatureLegacyParameters.XsdType; }
		}
	}
}
