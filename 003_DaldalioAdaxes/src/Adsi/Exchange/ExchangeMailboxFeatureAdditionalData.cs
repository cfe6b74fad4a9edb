/*
 * Forms the XML shape shared by the mailbox feature data classes. It writes an attribute that says
 * whether feature parameters may be modified, an optional load error message, and an optional
 * child element that wraps an arbitrarily typed parameters object. Derived classes override the
 * attribute methods and call this class's version first, so attributes build up from the base
 * class outward. Child elements reach ReadChildElement, which claims its own wrapper element and
 * passes any other element to the base class.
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
	internal class ExchangeMailboxFeatureAdditionalData:
		ExchangeParameterContainerAdditionalData
	{
		#region Class members.
			#region Private fields
		private bool parametersModificationEnabled;
		private object enabledFeatureParameters;
		private string loadParametersErrorMessage;

		private const string XsdType = "ExchangeMailboxFeatureAdditionalData";
		private const string ParametersModificationEnabledXmlAttr = "parametersModificationEnabled";
		private const string LoadParametersErrorMessageXmlAttr = "loadParametersErrorMessage";
		private const string EnabledFeatureParametersXmlElement  = "enabledFeatureParameters";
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
            
            // The final argument differs from the other attribute reads here. It is passed through
            // to the helper as given.
            parametersModificationEnabled = XmlSerializationHelper.ReadBoolAttribute(
				reader, ParametersModificationEnabledXmlAttr, null, true);
			loadParametersErrorMessage = XmlSerializationHelper.ReadStringAttribute(
				reader, LoadParametersErrorMessageXmlAttr, null, false);
		}

		protected override void ReadChildElement(XmlReader reader)
		{
			#region Preconditions
			if (reader == null)
				throw new ArgumentNullException("reader");
			#endregion

			// Both the local name and the namespace must match, so an element with the same name
			// in another namespace goes to the base class.
			if (reader.LocalName == EnabledFeatureParametersXmlElement && 
				reader.NamespaceURI == XmlSerializationHelper.AdaxesXmlNamespace)
			{
				// The object inside the wrapper is deserialized with the helper used by
				// WriteChildElements, so the two must stay paired.
				enabledFeatureParameters = XmlSerializationHelper.DeserializeObject(reader, false);
                // Moves the reader on past the node left by the helper, so the caller's read loop
                // does not see the wrapper again.
                reader.Read();
				return;
			}
			// Any element this class does not recognise is handed to the base class.
			base.ReadChildElement(reader);
		}

		protected override void WriteXmlAttributes(XmlWriter writer)
		{
			#region Preconditions
			if (writer == null)
				throw new ArgumentNullException("writer");
			#endregion

			base.WriteXmlAttributes(writer);
			// The flag is always written, whether it is true or false.
			XmlSerializationHelper.WriteBoolAttribute(writer, ParametersModificationEnabledXmlAttr, null, 
				parametersModificationEnabled);
			// A null or empty message produces no attribute.
			if (!string.IsNullOrEmpty(loadParametersErrorMessage))
				writer.WriteAttributeString(LoadParametersErrorMessageXmlAttr, null, loadParametersErrorMessage);
		}

		protected override void WriteChildElements(XmlWriter writer)
		{
			#region Preconditions
			if (writer == null)
				throw new ArgumentNullException("writer");
			#endregion

			base.WriteChildElements(writer);
			// A null parameters object writes no wrapper element, so reading that XML leaves the
			// field as it was.
			if (enabledFeatureParameters != null)
			{
				// The wrapper is written in the namespace that ReadChildElement checks for.
				writer.WriteStartElement(EnabledFeatureParametersXmlElement, XmlSerializationHelper.AdaxesXmlNamespace);
				XmlSerializationHelper.SerializeObject(enabledFeatureParameters, writer, false);
				writer.WriteEndElement();
			}
		}
		#endregion

		#region Public methods.
		public bool ParametersModificationEnabled
		{
			get { return parametersModificationEnabled; }
			set { parametersModificationEnabled = value; }
		}

		public object EnabledFeatureParameters
		{
			get { return enabledFeatureParameters; }
			set { enabledFeatureParameters = value; }
		}

		public string LoadParametersErrorMessage
		{
			get { return loadParametersErrorMessage; }
			set { loadParametersErrorMessage = value; }
		}
		#endregion
	#endregion
	}
}
