using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;

namespace Daldalio.Adaxes.Adsi {
	/// <summary>Contains information about Active Directory object.</summary>
	[XmlSchemaProvider("GetSchema")]
	public class AdmObjectInfo : IXmlSerializable {
		private AdsPath path;
		private bool bound = false;
		private ClientContext clientContext;
		private Guid objectGuid = Guid.Empty;
		private bool isDeleted = false;

		// attributes
		private const string attributePath = "path";
		private const string attributeBound = "bound";
		private const string attributeIsDeleted = "isDeleted";
		private const string attributeObjectGuid = "objectGuid";

		// elements
		private const string elementClientContext = "context";

		private const string xsdTypeAdsObjectInfo = "AdmObjectInfo";

		private const string currentVersion = "1.0";

		/// <summary>
		/// Parameterless constructor used by XML deserialization; Path stays null until ReadXml or
		/// the setter assigns it.
		/// </summary>
		public AdmObjectInfo() {
		}

		/// <summary>Constructs an AdmObjectInfo.</summary>
		/// <param name="path">AdsPath containing object path.</param>
		/// <param name="bound">True if the object is in Adsi cache.</param>
		/// <param name="clientContext">ClientContext cached within AdmObject.</param>
		public AdmObjectInfo(AdsPath path, bool bound, ClientContext clientContext, Guid objectGuid) {
			if (path == null) {
				// The parameter name is reported as "path", taken from the attribute constant,
				// which holds the same text.
				throw new ArgumentNullException(attributePath);
			}
			this.path = path;
			this.bound = bound;
			this.clientContext = clientContext;
			this.objectGuid = objectGuid;
		}

		#region IXmlSerializable Members
		/// <summary>
		/// Returns null because the schema is published through the static GetSchema named in
		/// XmlSchemaProvider.
		/// </summary>
		public XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml(XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}

			if (reader.NodeType != XmlNodeType.Element) {
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			path = new AdsPath(XmlSerializationHelper.ReadStringAttribute(reader, attributePath, null, true));
			bound = XmlSerializationHelper.ReadBoolAttribute(reader, attributeBound, null, true);

			objectGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attributeObjectGuid, null, true);
			// The deleted flag is optional on read and defaults to false when absent, unlike path,
			// bound and objectGuid, which are required.
			isDeleted = XmlSerializationHelper.ReadBoolAttribute(reader, attributeIsDeleted, null, false);

			// A self-closing element has no child context, so ClientContext keeps whatever value
			// it held before this call.
			if (reader.IsEmptyElement) {
				reader.Read();
				return;
			}

			reader.ReadStartElement();

			clientContext = new ClientContext();
			clientContext.ReadXml(reader);

			// Steps past the closing tag of this element so the caller's reader sits on the node
			// that follows it.
			reader.Read();
		}

		public void WriteXml(XmlWriter writer) {
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			// The xsi:type must name the same qualified type that GetSchema(XmlSchemaSet) returns,
			// or schema-aware readers will not match it.
			XmlSerializationHelper.WriteXsiTypeAttribute(writer, new XmlQualifiedName(xsdTypeAdsObjectInfo, XmlSerializationHelper.AdaxesNamespace));
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);			
			writer.WriteAttributeString(attributePath, Path.ToString());
			XmlSerializationHelper.WriteBoolAttribute(writer, attributeBound, null, this.Bound);
			XmlSerializationHelper.WriteGuidAttribute(writer, attributeObjectGuid, null, ObjectGuid);
			XmlSerializationHelper.WriteBoolAttribute(writer, attributeIsDeleted, null, isDeleted);

			// The context element is written only when a context exists, which is what lets
			// ReadXml treat an empty element as having none.
			if (ClientContext != null) {
				writer.WriteStartElement(elementClientContext, XmlSerializationHelper.AdaxesNamespace);
				ClientContext.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas) {
			if (schemas == null) {
				throw new ArgumentNullException("schemas");
			}
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(xsdTypeAdsObjectInfo, XmlSerializationHelper.AdaxesNamespace);
		}
		#endregion

		#region Properties

		/// <summary>Gets the AdsPath, i.e. Ldap server, port, path, and optionally Ldap credentials.</summary>
		public AdsPath Path {
			get { return path; }
			internal set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				path = value;
			}
		}

		/// <summary>True if the object is in Adsi cache.</summary>
		public bool Bound {
			get { return bound; }
			internal set { bound = value; }
		}

		/// <summary>True if the object is deleted.</summary>
		public bool IsDeleted {
			get { return isDeleted; }
			internal set { isDeleted = value; }
		}

		/// <summary>ClientContext cached within AdmObject.</summary>
		public ClientContext ClientContext {
			get { return clientContext; }
			internal set { clientContext = value; }
		}

		/// <summary>Converts AdsPath to the DN (distinguished name).</summary>
		public DN DN {
			get { return new DN(Path.DN); }
		}

		public Guid ObjectGuid {
			get { return objectGuid; }
			internal set { objectGuid = value; }
		}

		/// <summary>Gets a value indicating whether the last search operation related to the object was done using Fast Bind (Kerberos protocol).</summary>
		/// <value><c>true</c> if the FastBind authentication option was used; otherwise, <c>false</c>.</value>
		public bool IsFastBound {
			// False when there is no client context, since no authentication options can be known.
			get { return ClientContext != null && ((ClientContext.AuthOptions & Interop.Adsi.ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND) != 0); }
		}

		#endregion

		/// <summary>
		/// Server details are looked up by the server part of Path, so Path must be set first.
		/// </summary>
		internal IDirectoryServerInfo GetServerInfo() {
			return ServerInfoFactory.GetServerInfo(Path.Server);
		}
	}
}
