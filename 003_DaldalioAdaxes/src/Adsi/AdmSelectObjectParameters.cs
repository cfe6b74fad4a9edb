using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Parameters for the Select Object dialog window.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	[Guid("86D817FF-BCDB-4CAA-860B-4DA7035DBEEC")]
	public class AdmSelectObjectParameters : IAdmSelectObjectParameters, IXmlSerializable, ICloneable
	{
		private IAdmObjectReference baseObject;
		private string filter;
		private ADS_SCOPEENUM scope;
		private bool allowMultipleSelection;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AdmSelectObjectParameters"/> class.
		/// </summary>
		public AdmSelectObjectParameters()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AdmSelectObjectParameters"/> class.
		/// </summary>
		/// <param name="p">
		/// An <see cref="T:IAdmSelectObjectParameters"/> instance whose properties
		/// are used to initialize <b>this</b> instance.
		/// </param>
		public AdmSelectObjectParameters(IAdmSelectObjectParameters p)
		{
			// A null source leaves every field at its default: no base object, null filter, scope
			// value zero, and no multi-selection.
			if (p != null) {
				// The base object reference is shared with the source, not copied; Clone is the
				// place that makes a separate copy.
				this.baseObject = p.BaseObject;
				this.filter = p.Filter;
				this.scope = p.Scope;
				this.allowMultipleSelection = p.AllowMultipleSelection;
			}
		}

		#region IAdmSelectObjectParameters Members

		/// <summary>
		/// Selection root.
		/// </summary>
		/// <value>
		/// A reference to the container in which the selection should be done.
		/// </value>
		public IAdmObjectReference BaseObject
		{
			get { return this.baseObject; }
			set { this.baseObject = value; }
		}

		/// <summary>
		/// Filter for the object selection.
		/// </summary>
		/// <value>
		/// Contains a search filter in the LDAP filter format.
		/// </value>
		public string Filter
		{
			get { return this.filter; }
			set { this.filter = value; }
		}

		/// <summary>
		/// Search scope.
		/// </summary>
		/// <value>
		/// Contains the search scope. Possible values to assign to this field are:
		/// <list type="bullet">
		///		<item><term>ADS_SCOPE_BASE</term></item>
		///		<item><term>ADS_SCOPE_ONELEVEL</term></item>
		///		<item><term>ADS_SCOPE_SUBTREE</term></item>
		/// </list>
		/// </value>
		public ADS_SCOPEENUM Scope
		{
			get { return this.scope; }
			set { this.scope = value; }
		}

		/// <summary>
		/// Determines whether to allow the end-user to multi-select
		/// objects.
		/// </summary>
		/// <value>
		/// Contains a value of type <see cref="bool"/>. Set this field to
		/// <b>true</b> to allow selecting multiple objects. Set this field
		/// to <b>false</b> to prevent the multi-selection.
		/// </value>
		public bool AllowMultipleSelection
		{
			get { return this.allowMultipleSelection; }
			set { this.allowMultipleSelection = value; }
		}

		#endregion

		#region IXmlSerializable Members

		/// <summary>
		/// This method is reserved and should not be used.
        /// </summary>
        /// <returns>Always null.</returns>
        public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		private const string CurrentXmlVersion = "1.0";
		private const string XmlAttributeBaseObject = "baseObject";
		private const string XmlAttributeFilter = "filter";
		private const string XmlAttributeScope = "scope";
		private const string XmlAttributeAllowMultiSel = "allowMultiSel";

		/// <summary>
		/// Deserializes this object from the XML stream.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
			// The reader must be positioned on the element itself, because all settings are read
			// as attributes of that element.
			if (reader.NodeType != XmlNodeType.Element) {
				throw new ArgumentException(
					Resources.Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			// WriteXml writes an empty string when there is no base object, so an empty value here
			// maps back to null.
			string adsPath = Utils.XmlSerializationHelper.ReadStringAttribute(
				reader, AdmSelectObjectParameters.XmlAttributeBaseObject, null, true);
			if (string.IsNullOrEmpty(adsPath)) {
				this.baseObject = null;
			} else {
				this.baseObject = new AdmObjectReference(adsPath);
			}

			this.filter = Utils.XmlSerializationHelper.ReadStringAttribute(
				reader, AdmSelectObjectParameters.XmlAttributeFilter, null, true);

			int intScope = Utils.XmlSerializationHelper.ReadIntAttribute(
				reader, AdmSelectObjectParameters.XmlAttributeScope, null, true);
			// Rejects scope numbers outside ADS_SCOPEENUM before the cast, since a cast alone
			// would accept any integer.
			Utils.ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_SCOPEENUM), intScope);
			this.scope = (ADS_SCOPEENUM)intScope;

			this.allowMultipleSelection = Utils.XmlSerializationHelper.ReadBoolAttribute(
				reader, AdmSelectObjectParameters.XmlAttributeAllowMultiSel, null, true);
		}

		/// <summary>
		/// Serializes the object to the XML stream.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			// Writes the format version alongside the data attributes.
			Utils.XmlSerializationHelper.WriteVersionAttribute(
				writer, AdmSelectObjectParameters.CurrentXmlVersion);

			// An empty string, rather than a missing attribute, marks the absence of a base
			// object.
			string baseObjectValue = string.Empty;
			if (this.baseObject != null) {
				baseObjectValue = this.baseObject.Identifier;
			}
			writer.WriteAttributeString(AdmSelectObjectParameters.XmlAttributeBaseObject,
				baseObjectValue);

			writer.WriteAttributeString(AdmSelectObjectParameters.XmlAttributeFilter,
				this.filter);

			Utils.XmlSerializationHelper.WriteIntAttribute(writer,
				AdmSelectObjectParameters.XmlAttributeScope, null, (int)this.scope);

			Utils.XmlSerializationHelper.WriteBoolAttribute(writer,
				AdmSelectObjectParameters.XmlAttributeAllowMultiSel, null, this.allowMultipleSelection);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone()
		{
			// MemberwiseClone copies the strings and value fields; only the base object reference
			// needs a fresh instance so the clone does not share it.
			AdmSelectObjectParameters clonedNode = (AdmSelectObjectParameters)this.MemberwiseClone();

			if (clonedNode.baseObject != null) {
				clonedNode.baseObject = new AdmObjectReference(clonedNode.baseObject);
			}

			return clonedNode;
		}

		#endregion

		/// <summary>
		/// Obtains an instance of the <see cref="AdmSelectObjectParameters"/> class that
		/// has the properties identical to the passed <paramref name="interfaceInstance"/> object.
		/// If <paramref name="interfaceInstance"/> is an instance of the
		/// <see cref="AdmSelectObjectParameters"/> class the passed object is returned;
		/// otherwise the new instance of the <see cref="AdmSelectObjectParameters"/> class is
		/// created with the properties identical to the ones of
		/// <paramref name="interfaceInstance"/>
		/// </summary>
		/// <param name="interfaceInstance">
		/// An instance of the object that implements the <see cref="IAdmSelectObjectParameters"/> interface.
		/// </param>
		/// <returns>
		/// An instance of the <see cref="AdmSelectObjectParameters"/>.
		/// </returns>
		public static AdmSelectObjectParameters ToAdmSelectObjectParameters(
			IAdmSelectObjectParameters interfaceInstance)
		{
			if (interfaceInstance == null) {
				throw new ArgumentNullException("interfaceInstance");
			}

			// Returns the same instance when possible, so changes to the result may also change
			// the argument.
			AdmSelectObjectParameters result = interfaceInstance as AdmSelectObjectParameters;

			if (null == result) {
				result = new AdmSelectObjectParameters(interfaceInstance);
			}

			return result;
		}

		/// <summary>
		/// Resets <b>this</b> instance to its default state.
		/// </summary>
		internal void Reset()
		{
			this.baseObject = null;
			// Reset uses an empty filter, whereas the parameterless constructor leaves the filter
			// null.
			this.filter = string.Empty;
			this.scope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
			this.allowMultipleSelection = false;
		}
	}
}
