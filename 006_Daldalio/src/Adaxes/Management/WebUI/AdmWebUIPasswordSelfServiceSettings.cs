using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Management.WebUI
{
	#region AdmWebUIPasswordSelfServiceSettings

	/// ------------------------------------------------------------------------
	/// <summary>
	/// Provides access to password self service settings.
	/// </summary>
	/// ------------------------------------------------------------------------
	[XmlRoot("passwordSelfServiceSettings", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIPasswordSelfServiceSettings
		: AdmWebUIConfigurationSettingsContainer
		, IAdmWebUIPasswordSelfServiceSettings
		, IXmlSerializable
	{
		#region Members

		/// <summary>
		/// The field defaults to false, but ReadXml sets it to true when the attribute is absent,
		/// so a new object and one read from empty XML differ.
		/// </summary>
		private bool forgotPasswordLinkEnabled;
		private const string ns = AdaxesXml.NamespaceUri;
		private const string forgotPasswordLinkEnabledAttrName = "forgotPasswordLinkEnabled";

		#endregion

		#region Properties

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether the forgot password link is enabled.
		/// </summary>
		/// <value>
		/// True if the forgot password link is enabled on login form; false otherwise.
		/// </value>
		/// ====================================================================
		public bool ForgotPasswordLinkEnabled
		{
			get
			{
				return forgotPasswordLinkEnabled;
			}
			set
			{
				forgotPasswordLinkEnabled = value;
			}
		}

		#endregion

		#region Implementation of IXmlSerializable


		public XmlSchema GetSchema()
		{
			// Returning null is the expected value for IXmlSerializable.GetSchema implementations.
			return null;
		}

		#region ReadXml

		/// ====================================================================
		/// <summary>
		/// Converts an XML stream to an object.
		/// </summary>
		/// <param name="reader">The <see cref="XmlReader"/> stream from which the object is deserialized. The
		/// reader should be positioned at the first nested XML element inside of the element that represents
		/// this settings.</param>
		/// ====================================================================
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// The reader must sit on an element because the value is read as an attribute of the
			// current node.
			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			// The final argument is the value used when the attribute is missing. The reader is
			// not moved past the element here, so handling that is up to the caller.
			forgotPasswordLinkEnabled = XmlSerializationHelper.ReadBoolAttribute(reader, forgotPasswordLinkEnabledAttrName, ns, true);
		}

		#endregion

		#region WriteXml

		/// ====================================================================
		/// <summary>
		/// Converts this object into an XML stream.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> stream to which the object is serialized. It is positioned
		/// at the first nested XML node inside of the element that represents this settings.</param>
		/// ====================================================================
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Only the attribute is written; the surrounding element is written by the caller, and
			// no child content follows.
			XmlSerializationHelper.WriteBoolAttribute(writer, forgotPasswordLinkEnabledAttrName, ns, forgotPasswordLinkEnabled);
		}

		#endregion

		#endregion
	}

	#endregion
}
