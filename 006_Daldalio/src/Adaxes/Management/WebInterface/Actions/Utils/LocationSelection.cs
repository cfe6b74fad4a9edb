/*
 * Holds XML-serialized web interface settings for choosing a directory container, restoring an
 * object, picking a group, and predefined property values. Each settings class converts to and
 * from a DTO through ToDto and FromDto. Legacy single-container and filter settings still read
 * from XML are folded into the newer root-container list and criteria when a DTO is built. FromDto
 * clears the legacy container so later DTOs use RootContainers. Directory references are queued
 * for resolution in AfterDeserialization, and root containers are exposed to the base class
 * through AddChildContainers.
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
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.Utils
{
	/// <summary>
	/// Settings for choosing a container: optional root containers limiting where browsing starts,
	/// an optional default container, criteria narrowing selectable objects, and list column
	/// customization.
	/// </summary>
	public class LocationSelection : ConfigurationSettingsContainer
	{
		private bool			rootContainersEnabled		   	 		= false;
		/// <summary>
		/// Null and empty both mean no root containers; AddChildContainers skips either, and the
		/// value is handed as-is to DirectoryRoot.ToDto.
		/// </summary>
		private DirectoryRoot[] rootContainers					 	= null;
		private bool			defaultContainerEnabled 	 	 		= false;
		private bool			defaultContainerForceUseEnabled 	 	= false;
		private AdmObjectReference		defaultContainer = null;
		private CriteriaSettings        criteriaSettings                = null;
        private ColumnSettingsCustomization columnsCustomization        = null;

		/// <summary>
		/// Legacy single root. While it is non-null, ToDto reports it instead of RootContainers;
		/// FromDto sets it back to null.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		private   AdmObjectReference	rootContainer					= null;
		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		private   bool					excludeRootContainerSelectionEnabled = false;

		/// <summary>
		/// Exact, case-sensitive attribute names that SetObsoleteAttributes matches in the switch.
		/// </summary>
		private const string selectOnlyOrganizationalUnitsEnabledAttr = "selectOnlyOrganizationalUnitsEnabled";
		private const string ldapFilterEnabledAttr							= "ldapFilterEnabled";
		private const string ldapFilterAttr									= "ldapFilter";

		/// <summary>
		/// Legacy filter flags, consulted only when criteriaSettings is null and ToDto must derive
		/// criteria from them.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool   selectOnlyOrganizationalUnitsEnabled = false;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool   ldapFilterEnabled                    = false;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private string ldapFilter                           = null;

		[XmlAttribute("rootContainerEnabled")]
		public bool RootContainersEnabled
		{
			get
			{
				return rootContainersEnabled;
			}
			set
			{
				rootContainersEnabled = value;
			}
		}

		[XmlArray("rootContainers", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(DirectoryRoot))]
		public DirectoryRoot[] RootContainers
		{
			get
			{
				return rootContainers;
			}
			set
			{
				rootContainers = value;
			}
		}

		[XmlAttribute("defaultContainerEnabled")]
		public bool DefaultContainerEnabled
		{
			get
			{
				return defaultContainerEnabled;
			}
			set
			{
				defaultContainerEnabled = value;
			}
		}

		[XmlAttribute("defaultContainerForceUseEnabled")]
		public bool DefaultContainerForceUseEnabled
		{
			get
			{
				return defaultContainerForceUseEnabled;
			}
			set
			{
				defaultContainerForceUseEnabled = value;
			}
		}

		/// <summary>
		/// Not serialized directly; the setter converts any IAdmObjectReference into the concrete
		/// AdmObjectReference so DefaultContainerInternal can call Serialize on it.
		/// </summary>
		[XmlIgnore]
		public IAdmObjectReference DefaultContainer
		{
			get
			{
				return defaultContainer;
			}
			set
			{
				if (value == null)
				{
					defaultContainer = null;
					return;
				}
				defaultContainer = AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		/// <summary>
		/// Persisted string form of DefaultContainer; a null reference yields a null string, and
		/// reading a null value clears the reference.
		/// </summary>
		[XmlAttribute("defaultContainer")]
		public string DefaultContainerInternal
		{
			get
			{
                return defaultContainer?.Serialize();
			}
			set
			{
				defaultContainer = value == null ? null : new AdmObjectReference(value);
			}
		}

        [XmlElement("columnsCustomization", Namespace = "http://daldalio.com/adaxes")]
        public ColumnSettingsCustomization ColumnsCustomization
        {
            get
            {
                return columnsCustomization;
            }
            set
            {
                columnsCustomization = value;
            }
        }

        [XmlElement("criteriaSettings", Namespace = "http://daldalio.com/adaxes")]
        public CriteriaSettings CriteriaSettings
        {
            get
            {
                return criteriaSettings;
            }
            set
            {
                criteriaSettings = value;
            }
        }

		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		[XmlIgnore]
		public IAdmObjectReference RootContainer
		{
			get
			{
				return rootContainer;
			}
			set
			{
				if (value == null)
				{
					rootContainer = null;
					return;
				}
				rootContainer = AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		[XmlAttribute("rootContainer")]
		public string RootContainerInternal
		{
			get
			{
				return rootContainer?.Serialize();
			}
			set
			{
				rootContainer = value == null ? null : new AdmObjectReference(value);
			}
		}

		/// <summary>
		/// Only read by ToDto when the legacy RootContainer is set, where it becomes
		/// DisallowSelecting on that single root.
		/// </summary>
		[XmlAttribute("excludeRootContainerSelectionEnabled")]
		public bool ExcludeRootContainerSelectionEnabled
		{
			get
			{
				return excludeRootContainerSelectionEnabled;
			}
			set
			{
				excludeRootContainerSelectionEnabled = value;
			}
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute("selectOnlyOrganizationalUnitsEnabled")]
		public bool SelectOnlyOrganizationalUnitsEnabled
		{
			get
			{
				return selectOnlyOrganizationalUnitsEnabled;
			}
			set
			{
				selectOnlyOrganizationalUnitsEnabled = value;
			}
		}

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute("ldapFilterEnabled")]
		public bool LdapFilterEnabled
		{
			get
			{
				return ldapFilterEnabled;
			}
			set
			{
				ldapFilterEnabled = value;
			}
		}

		/// <summary>
		/// Marked XmlIgnore, so the ldapFilter attribute arrives only through UnknownAttributes and
		/// SetObsoleteAttributes.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlIgnore]
		public string LdapFilter
		{
			get
			{
				return ldapFilter;
			}
			set
			{
				ldapFilter = value;
			}
		}

		/// <summary>
		/// Setter only: the serializer passes the attributes not mapped to any member, and a null
		/// or empty array is ignored.
		/// </summary>
		[XmlAnyAttribute]
		public override XmlAttribute[] UnknownAttributes
		{
			set
			{
				if (value != null && value.Length > 0)
				{
					SetObsoleteAttributes(value);
				}
			}
		}

		/// <summary>
		/// Adds the base class children first, then each root container in array order; nothing is
		/// added for a null or empty array.
		/// </summary>
		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
				throw new ArgumentNullException(nameof(children));

			base.AddChildContainers(children);

			if (rootContainers != null && rootContainers.Length > 0)
			{
				foreach (DirectoryRoot item in rootContainers)
				{
					children.Add(item);
				}
			}
		}

		/// <summary>
		/// After the base step, queues the legacy root and the default container for resolution;
		/// the fields are passed, the properties only test for null.
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			base.AfterDeserialization(context);

			if (RootContainer != null)
			{
				context.AddAdmObjectReferencesToResolve(rootContainer);
			}

			if (DefaultContainer != null)
			{
				context.AddAdmObjectReferencesToResolve(defaultContainer);
			}
		}

		/// <summary>
		/// Builds the DTO; a legacy root container takes precedence over the RootContainers list,
		/// and missing column customization is replaced by a default instance so ColumnsSettings is
		/// never built from null.
		/// </summary>
		public LocationSelectionDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			// Example: XML with a rootContainer attribute and excludeRootContainerSelectionEnabled
			// set to true yields one DirectoryRootDto with DisallowSelecting true, and any
			// rootContainers list is ignored.
			var containers = RootContainer != null ? new[] { new DirectoryRootDto { Container = RootContainer.ToDto(), DisallowSelecting = ExcludeRootContainerSelectionEnabled } } : DirectoryRoot.ToDto(RootContainers, options);

            return new LocationSelectionDto
			{
				RootContainersEnabled = RootContainersEnabled,
				RootContainers = containers,
				DefaultContainerEnabled = DefaultContainerEnabled,
				DefaultContainer = DefaultContainer?.ToDto(),
				DefaultContainerForceUse	= DefaultContainerForceUseEnabled,
				CriteriaSettings = CriteriaSettingsToDto(),
                ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto()
			};
		}

		/// <summary>
		/// Root containers, flags and the default container are replaced outright; columns and
		/// criteria are merged into the existing objects, or new ones when none exist, and are left
		/// unchanged when the DTO part is null.
		/// </summary>
		public void FromDto(LocationSelectionDto dto)
		{
			RootContainersEnabled = dto.RootContainersEnabled;
			RootContainers = DirectoryRoot.FromDto(dto.RootContainers);
			DefaultContainerEnabled = dto.DefaultContainerEnabled;
			DefaultContainerForceUseEnabled = dto.DefaultContainerForceUse;

			// A fresh reference is filled from the DTO rather than reusing the current one, then
			// goes through the DefaultContainer setter.
			if (dto.DefaultContainer != null)
			{
				var defaultContainer = new AdmObjectReference();
				defaultContainer.FromDto(dto.DefaultContainer);
				DefaultContainer = defaultContainer;
			}
			else
			{
				DefaultContainer = null;
			}

            // A null ColumnsSettings keeps the current customization rather than clearing it.
            if (dto.ColumnsSettings != null)
            {
                (ColumnsCustomization ?? (ColumnsCustomization = new ColumnSettingsCustomization())).FromDto(dto.ColumnsSettings);
            }

            if (dto.CriteriaSettings != null)
            {
                (CriteriaSettings ?? (CriteriaSettings = new CriteriaSettings())).FromDto(dto.CriteriaSettings);
            }

			// Dropping the legacy root makes the next ToDto use RootContainers, and the
			// rootContainer attribute is no longer written.
			RootContainer = null;
        }

        /// <summary>
        /// Precedence: explicit criteria settings, then criteria built from the legacy OU-only and
        /// LDAP filter flags, then an empty instance.
        /// </summary>
        private CriteriaSettingsDto CriteriaSettingsToDto()
        {
            return (criteriaSettings ?? ConvertFilterSettingsToCriteriaSettings() ?? new CriteriaSettings()).ToDto();
        }

        /// <summary>
        /// Translates the legacy flags into criteria: the OU-only flag becomes a case-insensitive
        /// compound item key mapped to null, and the LDAP filter is parsed only when enabled and
        /// not blank.
        /// </summary>
        [Obsolete("Deprecated since Adaxes 2022.")]
		private CriteriaSettings ConvertFilterSettingsToCriteriaSettings()
		{
			var criteriaSettings = new CriteriaSettings();

			var compoundItems = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);
			if (SelectOnlyOrganizationalUnitsEnabled)
			{
				compoundItems.Add("organizationalUnit", null);
			}

            Daldalio.Adaxes.Directory.Criteria.Criteria criteria = null;
			// Example: ldapFilterEnabled true with a filter of only spaces leaves criteria null,
			// so only the compound items reach FromLegacySettings.
			if (LdapFilterEnabled && !string.IsNullOrWhiteSpace(LdapFilter))
			{
                criteria = CriteriaParser.ParseSafe(LdapFilter, new CriteriaParsingContext(false, true, ServiceContext.Instance));
            }

			criteriaSettings.FromLegacySettings(compoundItems, criteria);

			return criteriaSettings;
		}

		/// <summary>
		/// Applies legacy attributes by name; names not listed are skipped, and a later attribute
		/// with the same name overwrites an earlier one.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022.")]
		private void SetObsoleteAttributes(XmlAttribute[] attributes)
		{
			foreach (XmlAttribute attribute in attributes)
			{
				switch (attribute.Name)
				{
					case selectOnlyOrganizationalUnitsEnabledAttr:
						// bool.TryParse accepts "true" or "False" in any letter case; a value such
						// as "yes" fails and leaves the field as it was.
						if (!bool.TryParse(attribute.Value, out bool isSelectOnlyOrganizationalUnitsEnabled))
						{
							continue;
						}
						SelectOnlyOrganizationalUnitsEnabled = isSelectOnlyOrganizationalUnitsEnabled;
						continue;
					case ldapFilterEnabledAttr:
						if (!bool.TryParse(attribute.Value, out bool isLdapFilterEnabled))
						{
							continue;
						}
						LdapFilterEnabled = isLdapFilterEnabled;
						continue;
					case ldapFilterAttr:
                        LdapFilter = attribute.Value;
                        continue;
                    default:
						continue;
				}
			}
		}
	}

    /// <summary>
    /// A property name with its values; Values is the typed view used in code, and ValuesInternal
    /// is the string form written to XML.
    /// </summary>
    public class PredefinedField
    {
        private string propertyName;
        private AdsPropertyValue[] values;

        [XmlAttribute("PropertyName")]
        public string PropertyName
        {
            get
            {
                return propertyName;
            }
            set
            {
                propertyName = value;
            }
        }

        [XmlIgnore]
        public IADsPropertyValue[] Values
        {
            get
            {
                // Returns a new array on each read and an empty one when nothing is stored, so
                // callers never receive null.
                return values != null ? values.Cast<IADsPropertyValue>().ToArray() : Array.Empty<IADsPropertyValue>();
            }
            set
            {
                // Cast throws InvalidCastException if any element is not an AdsPropertyValue; a
                // null input is stored as null.
                values = value != null ? value.Cast<AdsPropertyValue>().ToArray() : null;
            }
        }

        [XmlArray("propertyValue", Namespace = "http://daldalio.com/adaxes")]
        [XmlArrayItem("add", Type = typeof(string))]
        public string[] ValuesInternal
        {
            get
            {
                return values != null ? values.Select(AdsPropertyValue.Serialize).ToArray() : Array.Empty<string>();
            }
            set
            {
                // Unlike the Values setter, a null string array is stored as an empty array; both
                // cases read back empty.
                values = value == null ? Array.Empty<AdsPropertyValue>() : value.Select(AdsPropertyValue.Deserialize)
                    .ToArray();
            }
        }
    }

    /// <summary>
    /// Restore options: keep the original name, restore to the last known location, and how a
    /// target container is chosen.
    /// </summary>
    public class RestoreObjectSettings : ConfigurationSettingsContainer
	{
		private bool			alwaysUseOriginalName		 		= false;
        private bool            alwaysRestoreToLastKnownLocation    = false;
		private LocationSelection targetContainerSelection		= null;

		[XmlAttribute("alwaysUseOriginalName")]
		public bool AlwaysUseOriginalName
		{
			get
			{
				return alwaysUseOriginalName;
			}
			set
			{
				alwaysUseOriginalName = value;
			}
		}

        [XmlAttribute("alwaysRestoreToLastKnownLocation")]
        public bool AlwaysRestoreToLastKnownLocation
        {
            get
            {
                return alwaysRestoreToLastKnownLocation;
            }
            set
            {
                alwaysRestoreToLastKnownLocation = value;
            }
        }

		/// <summary>
		/// Lazily creates the selection, so ToDto, FromDto and AddChildContainers never see null.
		/// The serializer uses TargetContainerSelectionInternal, which does not create one, so an
		/// unused selection is not written.
		/// </summary>
		[XmlIgnore]
		public LocationSelection TargetContainerSelection
		{
			get
			{
				return targetContainerSelection ?? (targetContainerSelection = new LocationSelection());
			}
			set
			{
				targetContainerSelection = value;
			}
		}

		[XmlElement("targetContainerSelection", Namespace = "http://daldalio.com/adaxes")]
		public LocationSelection TargetContainerSelectionInternal
		{
			get
			{
				return targetContainerSelection;
			}
			set
			{
				targetContainerSelection = value;
			}
		}

		/// <summary>
		/// The location selection DTO is always produced, from an empty LocationSelection when none
		/// was configured.
		/// </summary>
		public RestoreObjectSettingsDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return new RestoreObjectSettingsDto
			{
				AlwaysUseOriginalName = AlwaysUseOriginalName,
				AlwaysRestoreToLastKnownLocation = AlwaysRestoreToLastKnownLocation,
				LocationSelection = TargetContainerSelection.ToDto(options)
			};
		}

		public void FromDto(RestoreObjectSettingsDto dto)
		{
			AlwaysUseOriginalName = dto.AlwaysUseOriginalName;
			AlwaysRestoreToLastKnownLocation = dto.AlwaysRestoreToLastKnownLocation;
			// A null LocationSelection in the DTO keeps the current selection unchanged.
			if (dto.LocationSelection != null)
			{
				TargetContainerSelection.FromDto(dto.LocationSelection);
			}
		}

		/// <summary>
		/// The target selection is always added as a child, created on demand through the property
		/// getter.
		/// </summary>
		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
				throw new ArgumentNullException(nameof(children));

			base.AddChildContainers(children);
			children.Add(TargetContainerSelection);
		}
	}

    /// <summary>
    /// Group picking settings: how the group is chosen (or a fixed group), multiple selection, root
    /// containers, criteria and columns, plus legacy base container and filter data.
    /// </summary>
    public class GroupSelection : ConfigurationSettingsContainer
	{
		/// <summary>
		/// Defaults to Select; persisted as an int through SelectionTypeInternal.
		/// </summary>
		private TargetGroupSelectionType selectionType = TargetGroupSelectionType.Select;
		private AdmObjectReference specificGroup = null;
		private bool multipleSelectionEnabled = false;
		private bool			rootContainersEnabled		   	 		= false;
		private DirectoryRoot[] rootContainers					 	= null;
		private CriteriaItemSettings criteria					 	= null;
		private ColumnSettingsCustomization columnsCustomization	= null;

		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		private AdmObjectReference baseContainer = null;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private GroupFilterSettings filterSettings = null;
		
		[XmlIgnore]
		public TargetGroupSelectionType SelectionType
		{
			get
			{
				return selectionType;
			}
			set
			{
				selectionType = value;
			}
		}

		[XmlIgnore]
		public IAdmObjectReference SpecificGroup
		{
			get
			{
				return specificGroup;
			}
			set
			{
				if (value == null)
				{
					specificGroup = null;
					return;
				}
				specificGroup = AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		[XmlAttribute("multipleSelectionEnabled")]
		public bool MultipleSelectionEnabled
		{
			get
			{
				return multipleSelectionEnabled;
			}
			set
			{
				multipleSelectionEnabled = value;
			}
		}

		/// <summary>
		/// Reads and writes the baseContainerEnabled attribute, so that flag keeps controlling the
		/// root-container list.
		/// </summary>
		[XmlAttribute("baseContainerEnabled")]
		public bool RootContainersEnabled
		{
			get
			{
				return rootContainersEnabled;
			}
			set
			{
				rootContainersEnabled = value;
			}
		}

		[XmlArray("rootContainers", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(DirectoryRoot))]
		public DirectoryRoot[] RootContainers
		{
			get
			{
				return rootContainers;
			}
			set
			{
				rootContainers = value;
			}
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
					return;
				}
				baseContainer = AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		[XmlAttribute("baseContainer")]
		public string BaseContainerInternal
		{
			get
			{
				return baseContainer?.Serialize();
			}
			set
			{
				baseContainer = value == null ? null : new AdmObjectReference(value);
			}
		}

		[XmlAttribute("specificGroup")]
		public string SpecificGroupInternal
		{
			get
			{
				return specificGroup?.Serialize();
			}
			set
			{
				specificGroup = value == null ? null : new AdmObjectReference(value);
			}
		}

		/// <summary>
		/// The int is cast without a range check, so an undefined number is kept as that enum
		/// value.
		/// </summary>
		[XmlAttribute("selectionType")]
		public int SelectionTypeInternal
		{
			get
			{
				return (int)selectionType;
			}
			set
			{
				selectionType = (TargetGroupSelectionType)value;
			}
		}

	    [XmlElement("columnsCustomization", Namespace = "http://daldalio.com/adaxes")]
	    public ColumnSettingsCustomization ColumnsCustomization
	    {
		    get
		    {
			    return columnsCustomization;
		    }
		    set
		    {
			    columnsCustomization = value;
		    }
	    }

        /// <summary>
        /// The getter creates an empty instance when none is set, including when the serializer
        /// reads it, so the property never returns null.
        /// </summary>
        [XmlElement("criteria", Namespace = "http://daldalio.com/adaxes")]
        public CriteriaItemSettings Criteria
        {
            get
            {
                return criteria ?? (criteria = new CriteriaItemSettings());
            }
			set
			{
                criteria = value;
            }
        }

        [Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
        [XmlIgnore]
		public GroupFilterSettings FilterSettings
		{
			get
			{
				return filterSettings;
			}
			set
			{
				filterSettings = value;
			}
		}

        /// <summary>
        /// The getter always returns null, so legacy filter settings are read from XML but never
        /// written back.
        /// </summary>
        [XmlElement("filterSettings", Namespace = "http://daldalio.com/adaxes")]
		public GroupFilterSettings FilterSettingsInternal
		{
			get
			{
				return null;
			}
			set
			{
				filterSettings = value;
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
				throw new ArgumentNullException(nameof(children));

			base.AddChildContainers(children);

			if (rootContainers != null && rootContainers.Length > 0)
			{
				foreach (DirectoryRoot item in rootContainers)
				{
					children.Add(item);
				}
			}
		}

		/// <summary>
		/// After the base step, queues the fixed group and the legacy base container for resolution
		/// when set.
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			base.AfterDeserialization(context);

			if (SpecificGroup != null)
			{
				context.AddAdmObjectReferencesToResolve(specificGroup);
			}

			if (BaseContainer != null)
			{
				context.AddAdmObjectReferencesToResolve(baseContainer);
			}
		}

		/// <summary>
		/// A legacy base container replaces the RootContainers list with a single root; unlike
		/// LocationSelection, DisallowSelecting is not set.
		/// </summary>
		public TargetGroupSelectionDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			var containers = BaseContainer != null ? new[] { new DirectoryRootDto { Container = BaseContainer.ToDto() } } : DirectoryRoot.ToDto(RootContainers, options);

            return new TargetGroupSelectionDto
			{
				Type = SelectionType,
				SpecificGroup = SpecificGroup?.ToDto(),
				MultipleSelectionEnabled = MultipleSelectionEnabled,
                RootContainersEnabled = RootContainersEnabled,
                RootContainers = containers,
				Criteria = CriteriaItemSettingsToDto(),
                ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto()
			};
		}

		/// <summary>
		/// Same replace-or-merge pattern as LocationSelection.FromDto: scalars and containers are
		/// overwritten, criteria and columns are merged only when present.
		/// </summary>
		public void FromDto(TargetGroupSelectionDto dto)
		{
			SelectionType = dto.Type;
			if (dto.SpecificGroup != null)
			{
				var group = new AdmObjectReference();
				group.FromDto(dto.SpecificGroup);
				SpecificGroup = group;
			}
			else
			{
				SpecificGroup = null;
			}
			MultipleSelectionEnabled = dto.MultipleSelectionEnabled;
			RootContainersEnabled = dto.RootContainersEnabled;
            RootContainers = DirectoryRoot.FromDto(dto.RootContainers);
			
			if (dto.Criteria != null)
			{
				(Criteria ?? (Criteria = new CriteriaItemSettings())).FromDto(dto.Criteria);
			}

			if (dto.ColumnsSettings != null)
			{
				(ColumnsCustomization ?? (ColumnsCustomization = new ColumnSettingsCustomization())).FromDto(dto.ColumnsSettings);
			}

			// Clearing the legacy base makes later DTOs and saved XML use RootContainers.
			BaseContainer = null;
        }

		/// <summary>
		/// Reads the field, not the Criteria property, so no empty instance is created. Falls back
		/// to the converted legacy filter settings, then to empty criteria.
		/// </summary>
		private CriteriaItemSettingsDto CriteriaItemSettingsToDto()
		{
			return (criteria ?? filterSettings?.ToCriteriaSettings() ?? new CriteriaItemSettings()).ToDto();
		}
	}
}
