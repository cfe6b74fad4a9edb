/*
 * Adds to the mailbox feature data an exception recorded for mobile devices, and carries that
 * exception through custom XML serialization. WriteChildElements writes the base children, then an
 * optional element holding the exception as base64. ReadChildElement consumes that element or
 * passes any other element to the base class. GetSchema supplies the type name that the
 * XmlSchemaProvider attribute asks for.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	[XmlSchemaProvider("GetSchema")]
	internal class ExchangeMailboxActiveSyncFeatureAdditionalData : ExchangeMailboxFeatureAdditionalData
	{
		#region Class members.
		#region Private fields.
		/// <summary>
		/// Null means no element is written, and it stays null after reading XML that lacks the
		/// element.
		/// </summary>
		private Exception mobileDevicesException;

		private const string XsdType = "ExchangeMailboxActiveSyncFeatureAdditionalData";
		private const string MobileDevicesExceptionElementName = "mobileDevicesException";
		#endregion

		#region Public static methods.
		/// <summary>
		/// Registers the shared core schema before naming the type within it.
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

		protected override void WriteChildElements(XmlWriter writer)
		{
			#region Preconditions
			if (writer == null)
				throw new ArgumentNullException("writer");
			#endregion

			base.WriteChildElements(writer);

			if (mobileDevicesException != null)
			{
				writer.WriteStartElement(MobileDevicesExceptionElementName, XmlSerializationHelper.AdaxesXmlNamespace);
				XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, mobileDevicesException);
				writer.WriteEndElement();
			}
		}

		protected override void ReadChildElement(XmlReader reader)
		{
			#region Preconditions
			if (reader == null)
				throw new ArgumentNullException("reader");
			#endregion

			// Both the local name and the namespace must match; any other element is left for the
			// base class.
			if (reader.LocalName == MobileDevicesExceptionElementName && 
				reader.NamespaceURI == XmlSerializationHelper.AdaxesXmlNamespace)
			{
				// The start and end calls consume the wrapper tags around the base64 text; the
				// cast throws if the payload is not an Exception.
				reader.ReadStartElement();
				mobileDevicesException = (Exception)XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
				reader.ReadEndElement();
				return;
			}
			base.ReadChildElement(reader);
		}
		#endregion

		#region Public properties.
			public Exception MobileDevicesException
			{
				get { return mobileDevicesException; }
				set { mobileDevicesException = value; }
			}
			#endregion
		#endregion
		}
}
