/*
 * Holds the parameters of a directory-properties item of the DN parameter type. They cover whether
 * choice is limited to a base container, which object kinds may be selected, an optional LDAP
 * filter, whether searching starts at once, and column customization. Each setting sits in a
 * private field behind a property marked for XmlSerializer, mostly as XML attributes. The base
 * container is kept as an object reference and written as a string attribute, and after
 * deserialization it is handed to the context to be resolved.
 */
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Sections
{
	/// <exclude />
	public class AdmWebUIDirectoryPropertiesSectionItemDNParams :
		AdmWebUIDirectoryPropertiesSectionItemParams,
		IAdmWebUIDirectoryPropertiesSectionItemDNParams2,
		IAdmWebUIDirectoryPropertiesSectionItemDNParams
	{
		/// <exclude />
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_DN; }
		}

		private bool selectUnderBaseContainerEnabled;

		/// <exclude />
		[XmlAttribute("selectUnderBaseContainerEnabled")]
		public bool SelectUnderBaseContainerEnabled
		{
			get { return this.selectUnderBaseContainerEnabled; }
			set { this.selectUnderBaseContainerEnabled = value; }
		}

		private AdmObjectReference baseContainer;

		/// <exclude />
		[XmlIgnore]
		public IAdmObjectReference BaseContainer
		{
			get { return this.baseContainer; }
			// Any interface implementation is converted to the concrete AdmObjectReference through
			// ToAdmObjectReference; null clears the field.
			set { this.baseContainer = (value == null) ? null : AdmObjectReference.ToAdmObjectReference(value); }
		}

		/// <exclude />
		[XmlAttribute("baseContainer")]
		public string BaseContainerInternal
		{
			// This string attribute is the serialized form of the field; a null reference gives a
			// null string, which XmlSerializer leaves out of the output.
			get { return this.baseContainer == null ? null : this.baseContainer.Serialize(); }
			set { this.baseContainer = value == null ? null : new AdmObjectReference(value); }
		}

		/// <exclude />
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			// The base class runs first, then the container reference is queued with the context
			// for resolving; a null container adds nothing.
			base.AfterDeserialization(context);

			if (baseContainer != null)
			{
				context.AddAdmObjectReferencesToResolve(baseContainer);
			}
		}

		private bool selectSpecifiedObjectTypesEnabled;

		/// <exclude />
		[XmlAttribute("selectSpecifiedObjectTypesEnabled")]
		public bool SelectSpecifiedObjectTypesEnabled
		{
			get { return this.selectSpecifiedObjectTypesEnabled; }
			set { this.selectSpecifiedObjectTypesEnabled = value; }
		}

		private bool selectEnabledUsersEnabled;

		/// <exclude />
		[XmlAttribute("selectEnabledUsersEnabled")]
		public bool SelectEnabledUsersEnabled
		{
			get { return this.selectEnabledUsersEnabled; }
			set { this.selectEnabledUsersEnabled = value; }
		}

		private bool selectDisabledUsersEnabled;

		/// <exclude />
		[XmlAttribute("selectDisabledUsersEnabled")]
		public bool SelectDisabledUsersEnabled
		{
			get { return this.selectDisabledUsersEnabled; }
			set { this.selectDisabledUsersEnabled = value; }
		}

		private bool selectSecurityGroupsEnabled;
		
		/// <exclude />
		[XmlAttribute("selectSecurityGroupsEnabled")]
		public bool SelectSecurityGroupsEnabled
		{
			get { return this.selectSecurityGroupsEnabled; }
			set { this.selectSecurityGroupsEnabled = value; }
		}
		
		private bool selectDistributionGroupsEnabled;
		
		/// <exclude />
		[XmlAttribute("selectDistributionGroupsEnabled")]
		public bool SelectDistributionGroupsEnabled
		{
			get { return this.selectDistributionGroupsEnabled; }
			set { this.selectDistributionGroupsEnabled = value; }
		}
		
		private bool selectContactsEnabled;
		
		/// <exclude />
		[XmlAttribute("selectContactsEnabled")]
		public bool SelectContactsEnabled
		{
			get { return this.selectContactsEnabled; }
			set { this.selectContactsEnabled = value; }
		}
		
		private bool selectComputersEnabled;
		
		/// <exclude />
		[XmlAttribute("selectComputersEnabled")]
		public bool SelectComputersEnabled
		{
			get { return this.selectComputersEnabled; }
			set { this.selectComputersEnabled = value; }
		}

		private string[] objectTypes;

		/// <exclude />
		[XmlArray("objectTypes", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add")]
		public string[] ObjectTypes
		{
			// Never returns null: an unset list reads as an empty array.
			get { return this.objectTypes ?? new string[0]; }
			// Null and empty entries are dropped, so {"user", "", null, "group"} becomes {"user",
			// "group"}; a null array stays null and reads back as empty.
			set { this.objectTypes = (value == null) ? null : value.Where(item => !string.IsNullOrEmpty(item)).ToArray(); }
		}

		private bool ldapFilterEnabled;

		/// <exclude />
		[XmlAttribute("ldapFilterEnabled")]
		public bool LdapFilterEnabled
		{
			get { return this.ldapFilterEnabled; }
			set { this.ldapFilterEnabled = value; }
		}

		private string ldapFilter;

		/// <exclude />
		[XmlAttribute("ldapFilter")]
		public string LdapFilter
		{
			get { return this.ldapFilter; }
			set { this.ldapFilter = value; }
		}

		/// <summary>
		/// Defaults to true, so XML without this attribute leaves the search enabled, because
		/// XmlSerializer sets only attributes that are present.
		/// </summary>
		private bool autoStartSearchEnabled = true;

		/// <exclude />
		[XmlAttribute("autoStartSearchEnabled")]
		public bool AutoStartSearchEnabled
		{
			get { return this.autoStartSearchEnabled; }
			set { this.autoStartSearchEnabled = value; }
		}

		private AdmWebUIColumnSettingsCustomization columnsCustomization;

		/// <exclude />
		[XmlIgnore]
		public IAdmWebUIColumnSettingsCustomization ColumnsCustomization
		{
			// A null field yields a fresh default instance on each read; it is not stored, so
			// changes to it stay unsaved unless assigned back.
			get { return this.columnsCustomization ?? new AdmWebUIColumnSettingsCustomization(); }
			// The cast accepts only AdmWebUIColumnSettingsCustomization; other implementations
			// throw InvalidCastException.
			set { this.columnsCustomization = (AdmWebUIColumnSettingsCustomization)value; }
		}

		/// <exclude />
		public void PingIAdmWebUIDirectoryPropertiesSectionItemDNParams2() { }


		/// <exclude />
		[XmlElement("columnsCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIColumnSettingsCustomization ColumnsCustomizationInternal
		{
			// XmlSerializer sees the raw field, so a null value omits the columnsCustomization
			// element.
			get { return this.columnsCustomization; }
			set { this.columnsCustomization = value; }
		}
	}
}
