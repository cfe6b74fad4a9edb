/*
 * Holds the settings of a form item that picks directory objects, and converts them to and from
 * the web DTO and to and from XML. ToDto builds the outgoing roots and criteria. A legacy single
 * base container, when set, replaces the root list. Stored criteria settings take priority over
 * criteria rebuilt from the legacy object-type flags and LDAP filter. Those legacy values come in
 * through the catch-all attribute setter and write-only XML properties, which map them onto
 * private fields. FromDto copies the DTO in and then clears the base container, so ToDto calls
 * that follow use the DTO roots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	[XmlType(Namespace = "http://daldalio.com/adaxes")]
	public class DirectoryPropertiesSectionItemDNParams : DirectoryPropertiesSectionItemParams
	{
		/// <summary>
		/// Attribute names shared by the XmlAttribute declarations below and by the switch in
		/// SetObsoleteAttributes, so a name changed here changes both how the attribute is written
		/// and how it is recognised on read.
		/// </summary>
		private const string selectSpecifiedObjectTypesEnabledAttr = "selectSpecifiedObjectTypesEnabled";
		private const string selectEnabledUsersEnabledAttr = "selectEnabledUsersEnabled";
		private const string selectDisabledUsersEnabledAttr = "selectDisabledUsersEnabled";
		private const string selectSecurityGroupsEnabledAttr = "selectSecurityGroupsEnabled";
		private const string selectDistributionGroupsEnabledAttr = "selectDistributionGroupsEnabled";
		private const string selectContactsEnabledAttr = "selectContactsEnabled";
		private const string selectComputersEnabledAttr = "selectComputersEnabled";
		private const string objectTypesAttr = "objectTypes";
		private const string ldapFilterEnabledAttr = "ldapFilterEnabled";
		private const string ldapFilterAttr = "ldapFilter";
		
		/// <summary>
		/// Legacy filter fields. They are only read by
		/// ParseFilterToCriteriaSettingsFromFilterSettings, which runs only while criteriaSettings
		/// is null.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool selectSpecifiedObjectTypesEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool selectEnabledUsersEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool selectDisabledUsersEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool selectSecurityGroupsEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool selectDistributionGroupsEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool selectContactsEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool selectComputersEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private string[] objectTypes;
		
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool ldapFilterEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private string ldapFilter;
		
		private bool rootContainersEnabled;
		private DirectoryRoot[] rootContainers;
		/// <summary>
		/// Null until it is set from XML or from a DTO; while it is null, CriteriaSettingsToDto
		/// derives criteria from the legacy fields instead.
		/// </summary>
		private CriteriaSettings criteriaSettings;
		
		/// <summary>
		/// May stay null; ToDto then sends the DTO of a new default customization.
		/// </summary>
		private ColumnSettingsCustomization columnsCustomization;

		/// <summary>
		/// Legacy single root; while it is non-null, ToDto sends it as the only root and ignores
		/// rootContainers.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		private AdmObjectReference baseContainer;
		
		#region Properties

		/// <summary>
		/// Stored under the attribute name selectUnderBaseContainerEnabled rather than the property
		/// name, so existing XML keeps binding to this flag.
		/// </summary>
		[XmlAttribute("selectUnderBaseContainerEnabled")]
		public bool RootContainersEnabled
		{
			get { return rootContainersEnabled; }
			set { rootContainersEnabled = value; }
		}

		/// <summary>
		/// Each root is written as an add element inside a rootContainers element.
		/// </summary>
		[XmlArray("rootContainers", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", typeof(DirectoryRoot))]
		public DirectoryRoot[] RootContainers
		{
			get { return rootContainers; }
			set { rootContainers = value; }
		}

		[XmlElement("columnsCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public ColumnSettingsCustomization ColumnsCustomization
		{
			get { return columnsCustomization; }
			set { columnsCustomization = value; }
		}

		[XmlElement("criteriaSettings", Namespace = AdaxesXml.NamespaceUri)]
		public CriteriaSettings CriteriaSettings
		{
			get { return criteriaSettings; }
			set { criteriaSettings = value; }
		}

		public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType.DirectoryObject; }
		}

		public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(
			WebInterfaceConvertToDtoOptions options)
		{
			Models.WebApp.WebInterfaceConfiguration.Common.DirectoryRootDto[] roots;
			// Example: a base container plus two entries in RootContainers yields a DTO with
			// exactly one root, which wraps the base container.
			if (BaseContainer != null)
			{
				Models.WebApp.WebInterfaceConfiguration.Common.DirectoryRootDto root =
					new Models.WebApp.WebInterfaceConfiguration.Common.DirectoryRootDto
					{
						Container = BaseContainer.ToDto(),
					};
				roots = new[] {root};
			}
			else
			{
				roots = DirectoryRoot.ToDto(RootContainers, options);
			}

			var dirItem = new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDnParamsDto
			{
				RootContainersEnabled = RootContainersEnabled,
				RootContainers = roots,
				CriteriaSettings = CriteriaSettingsToDto(),
				ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto(),
			};
			return dirItem;
		}

		public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto)
		{
			// The cast throws InvalidCastException if the caller passes a DTO of another item
			// type.
			var dnItem = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDnParamsDto) dto;
			RootContainersEnabled = dnItem.RootContainersEnabled;
			// Roots are replaced wholesale. Criteria and columns below are instead merged into the
			// existing objects, and only when the DTO carries them.
			RootContainers = DirectoryRoot.FromDto(dnItem.RootContainers);

			// A null criteria DTO leaves the current criteria, or the legacy fallback, untouched.
			if (dnItem.CriteriaSettings != null)
			{
				if (CriteriaSettings == null)
				{
					CriteriaSettings = new CriteriaSettings();
				}
				CriteriaSettings.FromDto(dnItem.CriteriaSettings);
			}

			if (dnItem.ColumnsSettings != null)
			{
				if (ColumnsCustomization == null)
				{
					ColumnsCustomization = new ColumnSettingsCustomization();
				}
				ColumnsCustomization.FromDto(dnItem.ColumnsSettings);
			}
			
			// Cleared so that the roots just taken from the DTO are the ones ToDto sends, rather
			// than the legacy container.
			BaseContainer = null;
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			// Base children come first; each root container is appended after them. A null or
			// empty root array adds nothing.
			base.AddChildContainers(children);

            if (rootContainers != null && rootContainers.Length > 0)
            {
                foreach (var setting in rootContainers)
                {
                    children.Add(setting);
                }
            }
		}

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			base.AfterDeserialization(context);
			// The legacy reference is queued for resolution by the context after XML loading.
			if (baseContainer != null)
			{
				context.AddAdmObjectReferencesToResolve(baseContainer);
			}
		}

		protected Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto CriteriaSettingsToDto()
		{
			// Example: with criteriaSettings null, SelectSpecifiedObjectTypesEnabled true and
			// SelectComputersEnabled true, the DTO comes from criteria built with a single
			// computer type.
			return (criteriaSettings ?? ParseFilterToCriteriaSettingsFromFilterSettings() ?? new CriteriaSettings()).ToDto();
		}

		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		[XmlIgnore]
		public IAdmObjectReference BaseContainer
		{
			get
			{
				return baseContainer;
			}
			set
			{
				if (value == null)
				{
					baseContainer = null;
				}
				else
				{
					// Any IAdmObjectReference is converted to the concrete AdmObjectReference
					// before it is stored, since AfterDeserialization and BaseContainerInternal
					// work on that concrete field.
					baseContainer = AdmObjectReference.ToAdmObjectReference(value);
				}
			}
		}

		/// <summary>
		/// XML form of the base container as its serialized string. A null container returns null,
		/// so the attribute is left out.
		/// </summary>
		[XmlAttribute("baseContainer")]
		public string BaseContainerInternal
		{
			get
			{
				return (baseContainer == null) ? null : baseContainer.Serialize();
			}
			set
			{
				baseContainer = (value == null) ? null : new AdmObjectReference(value);
			}
		}
		
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(selectSpecifiedObjectTypesEnabledAttr)]
		public bool SelectSpecifiedObjectTypesEnabled
		{
			get { return selectSpecifiedObjectTypesEnabled; }
			set { selectSpecifiedObjectTypesEnabled = value; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(selectEnabledUsersEnabledAttr)]
		public bool SelectEnabledUsersEnabled
		{
			get { return selectEnabledUsersEnabled; }
			set { selectEnabledUsersEnabled = value; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(selectDisabledUsersEnabledAttr)]
		public bool SelectDisabledUsersEnabled
		{
			get { return selectDisabledUsersEnabled; }
			set { selectDisabledUsersEnabled = value; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(selectSecurityGroupsEnabledAttr)]
		public bool SelectSecurityGroupsEnabled
		{
			get { return selectSecurityGroupsEnabled; }
			set { selectSecurityGroupsEnabled = value; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(selectDistributionGroupsEnabledAttr)]
		public bool SelectDistributionGroupsEnabled
		{
			get { return selectDistributionGroupsEnabled; }
			set { selectDistributionGroupsEnabled = value; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(selectContactsEnabledAttr)]
		public bool SelectContactsEnabled
		{
			get { return selectContactsEnabled; }
			set { selectContactsEnabled = value; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(selectComputersEnabledAttr)]
		public bool SelectComputersEnabled
		{
			get { return selectComputersEnabled; }
			set { selectComputersEnabled = value; }
		}
		
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlIgnore]
		public string[] ObjectTypes
		{
			// Lazily stores an empty array, so the getter never returns null.
			get { return objectTypes ?? (objectTypes = Array.Empty<string>()); }
			// Empty and null entries are dropped, so the later dictionary keys are never null; for
			// example, user, an empty string and group becomes user and group. A null array stays
			// null.
			set { objectTypes = value != null? value.Where(item => !String.IsNullOrEmpty(item)).ToArray(): null; }
		}

		[XmlArray(objectTypesAttr, Namespace = AdaxesXml.NamespaceUri, IsNullable = true)]
		[XmlArrayItem("add")]
		public string[] ObjectTypesInternal
		{
			// The getter returns null, so no object types are written back; the setter only reads
			// legacy XML and filters entries the same way as ObjectTypes.
			get { return null; }
			set { objectTypes = value != null? value.Where(item => !String.IsNullOrEmpty(item)).ToArray(): null; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(ldapFilterEnabledAttr)]
		public bool LdapFilterEnabled
		{
			get { return ldapFilterEnabled; }
			set {ldapFilterEnabled = value; }
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlIgnore]
		public string LdapFilter
		{
			get { return ldapFilter; }
			set { ldapFilter = value; }
		}

		[XmlAttribute(ldapFilterAttr)]
		public string LdapFilterInternal
		{
			// Returning null omits the attribute on write; the setter takes the legacy filter text
			// verbatim.
			get { return null; }
			set { ldapFilter = value; }
		}
		#endregion

		/// <summary>
		/// Receives the XML attributes that no other member bound. A null or empty array changes
		/// nothing; otherwise the recognised legacy names are copied onto fields.
		/// </summary>
		[XmlAnyAttribute()]
		public override XmlAttribute[] UnknownAttributes
		{
			set
			{
				if (value is {Length: > 0})
				{
					SetObsoleteAttributes(value);
				}
			}
		}

		#region Support for backward compatibility

		/// <summary>
		/// Parses legacy filter from SelectSpecifiedObjectTypesEnabled, SelectEnabledUsersEnabled, SelectDisabledUsersEnabled, SelectSecurityGroupsEnabled, SelectDistributionGroupsEnabled, SelectContactsEnabled, SelectComputersEnabled, ObjectTypes, LdapFilterEnabled, LdapFilter into CriteriaSettings
		/// </summary>
		[Obsolete]
		private CriteriaSettings ParseFilterToCriteriaSettingsFromFilterSettings()
		{
			CriteriaSettings criteria = new CriteriaSettings();
			// Keys are compared case-insensitively, so an objectTypes entry "User" does not create
			// a second key beside "user".
			var objectTypesCriteriaItems = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);
			// The per-type flags and objectTypes only count when this master flag is true;
			// otherwise no type restriction is passed on.
			if (SelectSpecifiedObjectTypesEnabled)
			{
				AddSpecificObjectTypes(objectTypesCriteriaItems);
			}

			Directory.Criteria.Criteria ldapCriteria = null;
			// The LDAP filter counts only when it is enabled and contains non-whitespace text; in
			// every other case a null criteria is passed on.
			if (LdapFilterEnabled && !String.IsNullOrWhiteSpace(LdapFilter))
			{
				ldapCriteria = CriteriaParser.ParseSafe(LdapFilter, new CriteriaParsingContext(false, true, ServiceContext.Instance));
			}

			// The result is a new object that is not stored, so the legacy fields are converted
			// again on every call while criteriaSettings stays null.
			criteria.FromLegacySettings(objectTypesCriteriaItems, ldapCriteria);
			return criteria;
		}

		[Obsolete]
		private void AddSpecificObjectTypes(Dictionary<string, CompoundCriteriaItem> objectTypesCriteriaItems)
		{
			// Enabled or disabled users add the key user. Its value is null when both flags are
			// set, because GetCriteriaForEnabledDisabledUser then returns null.
			if (selectDisabledUsersEnabled || selectEnabledUsersEnabled)
			{
				CompoundCriteriaItem userCriteria = null;
				SimpleCriteriaItem criteria = GetCriteriaForEnabledDisabledUser();
				if (criteria != null)
				{
					userCriteria = new CompoundCriteriaItem
					{
						Items = { criteria }
					};
				}
				// Add is safe for the four fixed keys because each is added at most once and
				// before the objectTypes loop.
				objectTypesCriteriaItems.Add("user", userCriteria);
			}

			if (selectSecurityGroupsEnabled || selectDistributionGroupsEnabled)
			{
				CompoundCriteriaItem groupCriteria = null;
				SimpleCriteriaItem criteria = GetCriteriaForGroupType();
				if (criteria != null)
				{
					groupCriteria = new CompoundCriteriaItem
					{
						Items = { criteria }
					};
				}
				objectTypesCriteriaItems.Add("group", groupCriteria);
			}

			if (selectComputersEnabled)
			{
				objectTypesCriteriaItems.Add("computer", null);
			}

			if (selectContactsEnabled)
			{
				objectTypesCriteriaItems.Add("contact", null);
			}

			// Extra types are added only if not already present, ignoring case, because Add would
			// throw on a duplicate key. Example: computers enabled plus objectTypes computer and
			// printQueue adds only printQueue, with a null value.
			if (objectTypes is {Length: > 0})
			{
				foreach (string item in objectTypes)
				{
					if (!objectTypesCriteriaItems.ContainsKey(item))
					{
						objectTypesCriteriaItems.Add(item, null);
					}
				}
			}
		}

		/// <summary>
		/// If disabled and enabled selected, no special criteria will be used.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022.")]
		private SimpleCriteriaItem GetCriteriaForEnabledDisabledUser()
		{
			// Both flags together mean all users, so no account-state item is needed.
			if (selectDisabledUsersEnabled && selectEnabledUsersEnabled)
			{
				return null;
			}

			// Only disabled accounts: the account-disabled search property must equal true; the
			// next branch asks for false.
			if (selectDisabledUsersEnabled)
			{
				return new SimpleCriteriaItem
				{
					Property = "adm-SearchAttrAccountDisabled",
					Values = { true }
				};
			}

			if (selectEnabledUsersEnabled)
			{
				return new SimpleCriteriaItem
				{
					Property = "adm-SearchAttrAccountDisabled",
					Values = { false }
				};
			}

			// Reached only if neither flag is set, which AddSpecificObjectTypes rules out before
			// calling.
			return null;
		}

		/// <summary>
		/// If security and distribution groups selected, no special criteria will be used.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022.")]
		private SimpleCriteriaItem GetCriteriaForGroupType()
		{
			// Both group kinds together mean every group, so no group-type item is built.
			if (selectSecurityGroupsEnabled && selectDistributionGroupsEnabled)
			{
				return null;
			}
			
			// With exactly one kind selected, the item ends up with a single value, security or
			// distribution, compared with eq.
			SimpleCriteriaItem item = new SimpleCriteriaItem {Property = "adm-SearchAttrGroupType", Operator = "eq"};

			if (selectSecurityGroupsEnabled)
			{
				item.Values.Add("security");
			}

			if (selectDistributionGroupsEnabled)
			{
				item.Values.Add("distribution");
			}
			
			return item;
		}

		[Obsolete("Deprecated since Adaxes 2022.")]
		private void SetObsoleteAttributes(XmlAttribute[] attributes)
		{
			foreach (XmlAttribute attribute in attributes)
			{
				// Matches on the attribute's qualified name; names not listed here are ignored.
				switch (attribute.Name)
				{
					case selectSpecifiedObjectTypesEnabledAttr:
						// A value that is not a valid Boolean leaves the field as it was, by
						// default false; this holds for each flag case below.
						if (Boolean.TryParse(attribute.Value, out bool enabled))
						{
							SelectSpecifiedObjectTypesEnabled = enabled;
						}
						break;
					case selectEnabledUsersEnabledAttr:
						if (Boolean.TryParse(attribute.Value, out bool useEnabled))
						{
							SelectEnabledUsersEnabled = useEnabled;
						}
						break;
					case selectDisabledUsersEnabledAttr:
						if (Boolean.TryParse(attribute.Value, out bool useDisabled))
						{
							SelectDisabledUsersEnabled = useDisabled;
						}
						break;
					case selectSecurityGroupsEnabledAttr:
						if (Boolean.TryParse(attribute.Value, out bool useSecurity))
						{
							SelectSecurityGroupsEnabled = useSecurity;
						}
						break;
					case selectDistributionGroupsEnabledAttr:
						if (Boolean.TryParse(attribute.Value, out bool useDistribution))
						{
							SelectDistributionGroupsEnabled = useDistribution;
						}
						break;
					case selectContactsEnabledAttr:
						if (Boolean.TryParse(attribute.Value, out bool useContacts))
						{
							SelectContactsEnabled = useContacts;
						}
						break;
					case selectComputersEnabledAttr:
						if (Boolean.TryParse(attribute.Value, out bool useComputer))
						{
							SelectComputersEnabled = useComputer;
						}
						break;
					case ldapFilterEnabledAttr:
						if (Boolean.TryParse(attribute.Value, out bool useFilter))
						{
							LdapFilterEnabled = useFilter;
						}
						break;
					case ldapFilterAttr:
						// The LDAP filter text is copied without any parsing; it is parsed only
						// later, in ParseFilterToCriteriaSettingsFromFilterSettings.
						LdapFilter = attribute.Value;
						break;
				}
			}
		}
		#endregion
	}
}
