using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Specifies settings used to update the
	/// <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetObjectSelection"/> object's
	/// properties.
	/// </summary>
	/// <remarks><para>
	/// See <seealso cref="AdmWebUITaskAction"/> for a description of the Ads Path syntax.
	/// Reserved Ads Paths declared in <see cref="AdmWebUIAction"/> are available
	/// for use in this element.
	/// </para><para>
	/// This element contains these child elements:
	/// </para><list type="table">
	/// <listheader>
	/// <term>Element</term>
	/// <description>Description</description>
	/// </listheader>
	/// <item>
	/// <description><see cref="Base.AdmWebUIColumnSettingsCustomization"/></description>
	/// <description>Specifies customization for directory tree columns</description>
	/// </item>
	/// </list></remarks>
	public class AdmWebUITargetObjectSelection
		: AdmWebUIConfigurationSettingsContainer
		, Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetObjectSelection2
	{
		#region Runtime interface

		/// <summary>
		/// The enum is reached at runtime; XML uses the integer form in SelectionTypeInternal.
		/// </summary>
		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_TARGETOBJECTSELECTION_ENUM SelectionType
		{
			get { return this.selectionType; }
			set { this.selectionType = value; }
		}

		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference SpecificObject
		{
			get { return this.specificObject; }
			set
			{
				// Stored only as the concrete AdmObjectReference so it can be serialized and
				// queued for resolution.
				this.specificObject = (value == null) ? null
					: Adaxes.Adsi.AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		/// <summary>
		/// Indicates whether admins are allowed to select multiple objects for the action.
		/// </summary>
		[XmlAttribute("multipleSelectionEnabled")]
		public bool MultipleSelectionEnabled
		{
			get { return this.multipleSelectionEnabled; }
			set { this.multipleSelectionEnabled = value; }
		}

		[XmlAttribute("baseContainerEnabled")]
		public bool BaseContainerEnabled
		{
			get { return this.baseContainerEnabled; }
			set { this.baseContainerEnabled = value; }
		}

		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference BaseContainer
		{
			get { return this.baseContainer; }
			set
			{
				this.baseContainer = (value == null) ? null
					: Daldalio.Adaxes.Adsi.AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		[XmlAttribute("allowedObjectTypesEnabled")]
		public bool AllowedObjectTypesEnabled
		{
			get { return this.allowedObjectTypesEnabled; }
			set { this.allowedObjectTypesEnabled = value; }
		}

		[XmlArray("allowedObjectTypes", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(string))]
		public string[] AllowedObjectTypes
		{
			// Returns a copy, so changes to the returned array do not alter the stored list.
			get { return GetAllowedObjectTypes(); }
			set { SetAllowedObjectTypes(value); }
		}

		/// <summary>
		/// Specifies whether to filter Active Directory by LDAP, when the administrator is browsing
		/// objects to choose the task target.
		/// </summary>
		[XmlAttribute("ldapFilterEnabled")]
		public bool LdapFilterEnabled
		{
			get { return this.ldapFilterEnabled; }
			set { this.ldapFilterEnabled = value; }
		}

		/// <summary>
		/// Specifies a custom filter for filtering Active Directory the administrator is browsing
		/// objects to choose the task target.
		/// </summary>
		/// <remarks>
		/// To use the custom filter, also set the
		///  <see cref="AdmWebUITargetObjectSelection.LdapFilterEnabled"/> property to
		///  <see langword="true"/>. You can use "{currentUser}" in the filter to represent the
		///  policy requester.
		/// </remarks>
		[XmlAttribute("ldapFilter")]
		public string LdapFilter
		{
			get { return this.ldapFilter; }
			set { this.ldapFilter = value; }
		}

		[XmlAttribute("autoStartSearchEnabled")]
		public bool AutoStartSearchEnabled
		{
			get { return this.autoStartSearchEnabled; }
			set { this.autoStartSearchEnabled = value; }
		}

		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.Base.IAdmWebUIColumnSettingsCustomization ColumnsCustomization
		{
			get { return this.columnsCustomization ?? new AdmWebUIColumnSettingsCustomization(); }
			// The cast throws for implementations that are not
			// AdmWebUIColumnSettingsCustomization; null clears the element.
			set { this.columnsCustomization = (AdmWebUIColumnSettingsCustomization)value; }
		}


		#endregion

		#region Ping member

		public void PingIAdmWebUITargetObjectSelection2()
		{}

		#endregion

		#region Serializable members

		/// <summary>
		/// Both references are queued for resolution once deserialization ends, after the base
		/// class has handled its own.
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null) throw new ArgumentNullException("context");

			base.AfterDeserialization(context);
			if (SpecificObject != null) context.AddAdmObjectReferencesToResolve(specificObject);
			if (BaseContainer != null) context.AddAdmObjectReferencesToResolve(baseContainer);
		}

		/// <summary>
		/// Gets or sets the value of the <c>specificObject</c> attribute.
		/// </summary>
		/// <remarks>
		/// A Reserved Ads Path declared in <see cref="AdmWebUIAction"/> is available for use
		/// in this attribute.
		/// </remarks>
		[XmlAttribute("specificObject")]
		public string SpecificObjectInternal
		{
			get { return (specificObject != null) ? specificObject.Serialize() : null; }
			set { specificObject = (value == null) ? null : new Adaxes.Adsi.AdmObjectReference(value); }
		}

		/// <summary>
		/// Gets or sets the value of the <c>baseContainer</c> attribute.
		/// </summary>
		/// <remarks>
		/// A Reserved Ads Path declared in <see cref="AdmWebUIAction"/> is available for use
		/// in this attribute.
		/// </remarks>
		[XmlAttribute("baseContainer")]
		public string BaseContainerInternal
		{
			get { return (baseContainer != null) ? baseContainer.Serialize() : null; }
			set { baseContainer = (value == null) ? null : new Adaxes.Adsi.AdmObjectReference(value); }
		}

		/// <summary>
		/// Gets or sets the value of the <c>selectionType</c> attribute.
		/// </summary>
		/// <remarks>
		/// <list type="bullet">
		/// <listheader>
		/// <description>Valid values:</description>
		/// </listheader>
		/// <item>
		/// <term>0</term>
		/// <description>The administrator is allowed to select any object.</description>
		/// </item>
		/// <item>
		/// <term>1</term>
		/// <description>
		/// The administrator is allowed to select an object in a container specified
		/// by the <see cref="BaseContainerInternal"/> element.
		/// </description>
		/// </item>
		/// <item>
		/// <term>2</term>
		/// <description>The task will be applied to a predefined object.</description>
		/// </item>
		/// </list>
		/// </remarks>
		[XmlAttribute("selectionType")]
		public int SelectionTypeInternal
		{
			get { return (int)selectionType; }
			// No range check is made; an unknown integer is stored as an undefined enum value.
			set { selectionType = (Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_TARGETOBJECTSELECTION_ENUM)value; }
		}

		/// <summary>
		/// Specifies customization for the columns that are available in the directory tree and in the
		/// <b>Select Object</b> dialog.
		/// </summary>
		/// <remarks>
		/// The element contains elements that specify customization for the column content,
		/// settings for the certain column types, and the number and order of the columns.
		/// </remarks>
		[XmlElement("columnsCustomization", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUIColumnSettingsCustomization ColumnsCustomizationInternal
		{
			get { return this.columnsCustomization; }
			set { this.columnsCustomization = value; }
		}

		#endregion

		#region Private methods

		private string[] GetAllowedObjectTypes()
		{
			// The field is never null through the setter; the null check covers any other path,
			// and the copy keeps callers from changing internal state.
			return (allowedObjectTypes == null) ? new string[0]
				: (string[])allowedObjectTypes.Clone();
		}

		private void SetAllowedObjectTypes(string[] values)
		{
			// Null becomes an empty array, and null items are dropped, so ["user", null, "group"]
			// is stored as ["user", "group"].
			allowedObjectTypes = (values == null) ? new string[0]
				: new System.Collections.Generic.List<string>(values).FindAll(
					delegate(string item) { return item != null; }
					).ToArray();
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_TARGETOBJECTSELECTION_ENUM selectionType;
		private Adaxes.Adsi.AdmObjectReference specificObject;
		private bool multipleSelectionEnabled;
		private bool baseContainerEnabled;
		private Adaxes.Adsi.AdmObjectReference baseContainer;
		private bool allowedObjectTypesEnabled;
		/// <summary>
		/// Starts empty rather than null, so the getter's copy path works without the setter ever
		/// being called.
		/// </summary>
		private string[] allowedObjectTypes = new string[0];
		private bool ldapFilterEnabled;
		private string ldapFilter;
		/// <summary>
		/// Defaults to true, matching the group selection.
		/// </summary>
		private bool autoStartSearchEnabled = true;
		private AdmWebUIColumnSettingsCustomization columnsCustomization;

		#endregion
	}
}
