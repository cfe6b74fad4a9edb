/*
 * Adds unified messaging details to the mailbox feature XML form. These are a lockout status enum
 * stored as an integer and four strings: dial plan, SIP resource identifier, E.164 address and
 * extension number. The base attributes are written and read first; this class's attributes
 * follow. The lockout status is always written. Each string is written only when non-empty. Unlike
 * DatabaseName in the archive data, these string getters return the field as it is, so they can
 * return null.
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
	internal class ExchangeMailboxUnifiedMessagingFeatureAdditionalData : ExchangeMailboxFeatureAdditionalData
	{
		#region Class members.
		#region Private fields
		private ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM lockedOut;
		private string dialPlan;
		private string sipResourceIdentifier;
		private string e164Address;
		private string extensionNumber;

		private const string XsdType = "ExchangeMailboxUnifiedMessagingFeatureAdditionalData";
		private const string LockedOutXmlAttr = "lockedOut";
		private const string DialPlanXmlAttr = "dialPlan";
		private const string SipResourceIdentifierXmlAttr = "sipResourceIdentifier";
		private const string E164AddressXmlAttr = "e164Address";
		private const string ExtensionNumberXmlAttr = "extensionNumber";
		#endregion

		#region Public static methods.
		/// <summary>
		/// Registers the shared core schema and returns this class's XSD type name, as
		/// XmlSchemaProvider requires.
		/// </summary>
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
			// The integer is cast straight to the enum, so unknown numbers survive as raw enum
			// values.
			lockedOut = (ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM)XmlSerializationHelper.ReadIntAttribute(
				reader, LockedOutXmlAttr, null, false
			);
			// The same helper call reads each string attribute, with no default namespace.
			dialPlan = XmlSerializationHelper.ReadStringAttribute(reader, DialPlanXmlAttr, null, false);
			sipResourceIdentifier = XmlSerializationHelper.ReadStringAttribute(
				reader, SipResourceIdentifierXmlAttr, null, false
			);
			e164Address = XmlSerializationHelper.ReadStringAttribute(reader, E164AddressXmlAttr, null, false);
			extensionNumber = XmlSerializationHelper.ReadStringAttribute(reader, ExtensionNumberXmlAttr, null, false);
		}

		protected override void WriteXmlAttributes(XmlWriter writer)
		{
			#region Preconditions
			if (writer == null)
				throw new ArgumentNullException("writer");
			#endregion

			base.WriteXmlAttributes(writer);
			// Always written, even when it is the zero value, so the lockout status is present in
			// every document this class writes.
			XmlSerializationHelper.WriteIntAttribute(writer,LockedOutXmlAttr, null, (int)lockedOut);
			// Null and empty strings are both left out, so an empty string set before writing
			// cannot be told apart from a missing one after reading.
			if (!string.IsNullOrEmpty(dialPlan))
			{
				writer.WriteAttributeString(DialPlanXmlAttr, null, dialPlan);
			}
			if (!string.IsNullOrEmpty(sipResourceIdentifier))
			{
				writer.WriteAttributeString(SipResourceIdentifierXmlAttr, null, sipResourceIdentifier);
			}
			if (!string.IsNullOrEmpty(e164Address))
			{
				writer.WriteAttributeString(E164AddressXmlAttr, null, e164Address);
			}
			if (!string.IsNullOrEmpty(extensionNumber))
			{
				writer.WriteAttributeString(ExtensionNumberXmlAttr, null, extensionNumber);
			}
		}
		#endregion

		#region Public methods.
		public ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOut
		{
			get { return lockedOut; }
			set { lockedOut = value; }
		}

		/// <summary>
		/// Returns null when the field was never set, unlike DatabaseName, which turns null into an
		/// empty string.
		/// </summary>
		public string DialPlan
		{
			get { return dialPlan; }
			set { dialPlan = value; }
		}

		public string SipResourceIdentifier
		{
			get { return sipResourceIdentifier; }
			set { sipResourceIdentifier = value; }
		}

		public string E164Address
		{
			get { return e164Address; }
			set { e164Address = value; }
		}

		public string ExtensionNumber
		{
			get { return extensionNumber; }
			set { extensionNumber = value; }
		}
		#endregion
		#endregion
	}
}
