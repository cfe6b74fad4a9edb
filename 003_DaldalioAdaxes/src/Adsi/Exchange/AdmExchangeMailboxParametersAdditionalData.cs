/*
 * Adds mailbox-specific data to the additional-data XML form: a flag, a storage database name,
 * mailbox usage information or the exception raised while getting it, a linked mailbox reference
 * and a list of trusted domains. The four overrides hook into the base class's reading and
 * writing. In each one the base part is handled first, so base attributes and elements come before
 * these in the output. Child elements are matched by local name plus the core namespace, and
 * anything unmatched is passed back to the base reader. The static GetSchema, named by the
 * XmlSchemaProvider attribute, gives XmlSerializer the schema type name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	[XmlSchemaProvider( "GetSchema" )]
	internal class AdmExchangeMailboxParametersAdditionalData : AdmExchangeMailParametersAdditionalData
	{
		/// <summary>
		/// Always written as an attribute, even when false.
		/// </summary>
		private bool elcV2IsUsed;
		/// <summary>
		/// Written only when non-null, so a null value produces no attribute.
		/// </summary>
		private string storageDatabase;
		/// <summary>
		/// The public setters keep this and usageInfoException from both being set. If both are set
		/// anyway, only this one is written.
		/// </summary>
		private AdmExchangeMailboxUsageInfo usageInfo;
		/// <summary>
		/// A null array and an empty array both produce no element on output.
		/// </summary>
		private string[] linkedMailboxTrustedDomains;
		/// <summary>
		/// Only its Identifier is serialized. It is read back as a new reference holding just that
		/// identifier.
		/// </summary>
		private AdmObjectReference linkedMailbox;
		private Exception usageInfoException;

		private const string XsdType = "AdmExchangeMailboxParametersAdditionalData";
		private const string ElcV2IsUsedAttrName = "elcV2IsUsed";
		private const string StorageDatabaseAttrName = "storageDatabase";
		private const string UsageInfoElementName = "usageInfo";
		private const string UsageInfoExceptionElementName = "usageInfoException";
		private const string LinkedMailboxName = "linkedMailbox";
		private const string LinkedMailboxTrustedDomainsName = "linkedMailboxTrustedDomains";
		private const string DomainElementName = "domain";

		protected override string XsdTypeName
		{
			get { return XsdType; }
		}

		protected override void ReadXmlAttributes( XmlReader reader )
		{
			if (reader == null)
			{
				throw new ArgumentNullException( "reader" );
			}

			base.ReadXmlAttributes( reader );

			//elcV2IsUsed
			elcV2IsUsed = XmlSerializationHelper.ReadBoolAttribute( reader, ElcV2IsUsedAttrName, null, false );

			storageDatabase = XmlSerializationHelper.ReadStringAttribute( reader, StorageDatabaseAttrName, null, false );
		}

		protected override void ReadChildElement( XmlReader reader )
		{
			if (reader == null)
			{
				throw new ArgumentNullException( "reader" );
			}

			// Each branch consumes its whole element, so the caller continues at the next sibling.
			if (reader.LocalName == UsageInfoElementName && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
			{
				// The field is assigned directly, so the property setter's clearing of
				// usageInfoException does not run here.
				this.usageInfo = new AdmExchangeMailboxUsageInfo();
				this.usageInfo.ReadXml( reader );
				// Moves one node past where usageInfo.ReadXml leaves the reader, so the caller
				// continues after this element.
				reader.Read();
			}
			else if (reader.LocalName == UsageInfoExceptionElementName && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
			{
				reader.ReadStartElement();
				// The element content goes to the helper as a base64 payload and the result is
				// cast to Exception. A payload that is not an Exception throws
				// InvalidCastException.
				this.usageInfoException = (Exception)XmlSerializationHelper.ReadSerializedObjectAsBase64( reader );
				reader.ReadEndElement();
			}
			else if (reader.LocalName == LinkedMailboxName && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
			{
				this.LinkedMailbox = new AdmObjectReference();
				this.LinkedMailbox.Identifier = reader.ReadElementString();
			}
			else if (reader.LocalName == LinkedMailboxTrustedDomainsName && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
			{
				// An empty container element is consumed and leaves the field unchanged; it does
				// not set an empty array.
				if (reader.IsEmptyElement)
				{
					reader.ReadStartElement();
				}
				else
				{
					List<string> domains = new List<string>();

					reader.ReadStartElement();

					// Collects domain children until the matching end tag and skips any other node
					// one at a time. For example, two domain children "a" and "b" give {"a","b"}.
					// The EOF test stops the loop on truncated input.
					while (!reader.EOF)
					{
						reader.MoveToContent();
						if (reader.NodeType == XmlNodeType.Element && reader.LocalName == DomainElementName &&
								reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
						{
							domains.Add( reader.ReadElementString() );
							// ReadElementString has already moved past the element, so the Read at
							// the bottom of the loop must not run.
							continue;
						}

						if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == LinkedMailboxTrustedDomainsName &&
								reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
						{
							// Consuming the end tag leaves the reader after the container, where
							// the caller expects it.
							reader.ReadEndElement();
							break;
						}

						reader.Read();
					}

					this.linkedMailboxTrustedDomains = domains.ToArray();
				}
			}
			else
			{
				// Unrecognized elements, including same-named ones in other namespaces, go to the
				// base class.
				base.ReadChildElement( reader );
			}
		}

		protected override void WriteXmlAttributes( XmlWriter writer )
		{
			if (writer == null)
			{
				throw new ArgumentNullException( "writer" );
			}

			base.WriteXmlAttributes( writer );

			//elcV2IsUsed
			XmlSerializationHelper.WriteBoolAttribute( writer, ElcV2IsUsedAttrName, null, elcV2IsUsed );

			if (storageDatabase != null)
			{
				writer.WriteAttributeString( StorageDatabaseAttrName, null, storageDatabase );
			}
		}

		protected override void WriteChildElements( XmlWriter writer )
		{
			if (writer == null)
			{
				throw new ArgumentNullException( "writer" );
			}

			base.WriteChildElements( writer );

			// When both fields are set, usageInfo is written and the exception is dropped.
			if (usageInfo != null)
			{
				writer.WriteStartElement( UsageInfoElementName, XmlSerializationHelper.AdaxesCoreNamespace );
				this.usageInfo.WriteXml( writer );
				writer.WriteEndElement();
			}
			else if (this.usageInfoException != null)
			{
				writer.WriteStartElement( UsageInfoExceptionElementName, XmlSerializationHelper.AdaxesCoreNamespace );
				XmlSerializationHelper.WriteSerializedObjectAsBase64( writer, this.usageInfoException );
				writer.WriteEndElement();
			}

			if (this.linkedMailbox != null)
			{
				// Only the identifier is written, which matches what the reader restores.
				writer.WriteElementString( LinkedMailboxName, this.linkedMailbox.Identifier );
			}

			if (this.linkedMailboxTrustedDomains != null && this.linkedMailboxTrustedDomains.Length != 0)
			{
				writer.WriteStartElement( LinkedMailboxTrustedDomainsName, XmlSerializationHelper.AdaxesCoreNamespace );
				for (int i = 0; i < this.linkedMailboxTrustedDomains.Length; i++)
				{
					writer.WriteElementString( DomainElementName, this.linkedMailboxTrustedDomains[i] );
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Adds the shared core schema to the set and returns the XSD type this class maps to.
		/// </summary>
		public static XmlQualifiedName GetSchema( XmlSchemaSet schemas )
		{
			if (schemas == null)
			{
				throw new ArgumentNullException( "schemas" );
			}
			schemas.Add( XmlSerializationHelper.AdaxesCoreSchema );
			return new XmlQualifiedName( XsdType, XmlSerializationHelper.AdaxesCoreNamespace );
		}

		public bool ElcV2IsUsed
		{
			get { return elcV2IsUsed; }
			set { this.elcV2IsUsed = value; }
		}

		public string StorageDatabase
		{
			get { return storageDatabase; }
			set { storageDatabase = value; }
		}

		public AdmExchangeMailboxUsageInfo UsageInfo
		{
			get { return usageInfo; }
			// A non-null value clears usageInfoException. Setting null leaves the exception as it
			// is.
			set
			{
				this.usageInfo = value;
				if (value != null)
				{
					this.usageInfoException = null;
				}
			}
		}

		public Exception UsageInfoException
		{
			get { return usageInfoException; }
			// A non-null value clears usageInfo. Setting null leaves usageInfo as it is.
			set
			{
				this.usageInfoException = value;
				if (value != null)
				{
					this.usageInfo = null;
				}
			}
		}

		public string[] LinkedMailboxTrustedDomains
		{
			get { return linkedMailboxTrustedDomains; }
			set { linkedMailboxTrustedDomains = value; }
		}

		public AdmObjectReference LinkedMailbox
		{
			get { return linkedMailbox; }
			set { linkedMailbox = value; }
		}
	}
}
