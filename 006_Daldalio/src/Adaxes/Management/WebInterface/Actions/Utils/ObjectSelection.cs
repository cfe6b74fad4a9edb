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
using Daldalio.Adaxes.Management.WebInterface.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.Utils
{
	/// <summary>
	/// The structure describes target Object(s) selection settings
	/// within the Management Interface
	/// </summary>
	public class ObjectSelection : ConfigurationSettingsContainer
	{
		/// <summary>
		/// The enum is persisted as an integer through SelectionTypeInternal, so reordering or
		/// renumbering TargetObjectSelectionType members changes the meaning of stored settings.
		/// </summary>
		private TargetObjectSelectionType selectionType;
		private AdmObjectReference specificObject;
		private bool multipleSelectionEnabled;
		private bool rootContainersEnabled;
		private DirectoryRoot[] rootContainers;
		private CriteriaSettings criteriaSettings;
		private ColumnSettingsCustomization columnsCustomization;
		private bool parseCriteriaForTombstone;

		/// <summary>
		/// The type of target object that should be selectable (e.g. user only).
		/// </summary>
		[XmlIgnore]
		public TargetObjectSelectionType SelectionType
		{
			get => selectionType;
			set => selectionType = value;
		}

		/// <summary>
		/// Target object selection section is in the limited mode: user can only operate the
		/// specific object without any ability to move it NOT under this object,
		/// e.g. selects NOT another user or a tenant.
		///
		/// Used as a formal flag of limited mode,
		/// i.e. not an simple indication of specific object chosing.
		/// </summary>
		[XmlIgnore]
		public IAdmObjectReference SpecificObject
		{
			get => specificObject;
			// Any IAdmObjectReference is normalized to the concrete AdmObjectReference, so
			// serialization and reference resolution can rely on the concrete type.
			set => specificObject = value == null
				? null
				: AdmObjectReference.ToAdmObjectReference(value);
		}

		/// <summary>
		/// Indicates whether the target object selection allows to choose multiple targets.
		/// </summary>
		[XmlAttribute("multipleSelectionEnabled")]
		public bool MultipleSelectionEnabled
		{
			get => multipleSelectionEnabled;
			set => multipleSelectionEnabled = value;
		}
		/// <summary>
		/// Indicates whether detection of user's tenant is enabled.
		/// </summary>
		[XmlAttribute("baseContainerEnabled")]
		public bool RootContainersEnabled
		{
			get => rootContainersEnabled;
			set => rootContainersEnabled = value;
		}

		/// <summary>
		/// The container that should be used as a root of the tenant available for selection.
		/// If absent, then there is no Tenant.
		/// </summary>
		[XmlArray("rootContainers", Namespace = "http://schemas.example/adaxes")]
		[XmlArrayItem("add", typeof(DirectoryRoot))]
		public DirectoryRoot[] RootContainers
		{
			get => rootContainers;
			set => rootContainers = value;
		}

		#region implementation of IConfigurationSettingsContainer

		/// <summary>
		/// XML serialization goes through this string form; SpecificObject itself is ignored by the
		/// serializer.
		/// </summary>
		[XmlAttribute("specificObject")]
		public string SpecificObjectInternal
		{
			get => specificObject?.Serialize();
			set => specificObject = value == null
				? null
				: new AdmObjectReference(value);
		}

		[XmlAttribute("selectionType")]
		public int SelectionTypeInternal
		{
			get => (int)selectionType;
			set => selectionType = (TargetObjectSelectionType)value;
		}

		#endregion

		/// <summary>
		/// Options to customize columns showed in the tenant selection dialog.
		/// </summary>
		[XmlElement("columnsCustomization", Namespace = "http://schemas.example/adaxes")]
		public ColumnSettingsCustomization ColumnsCustomization
		{
			get => columnsCustomization;
			set => columnsCustomization = value;
		}

		/// <summary>
		/// Criteria settings that are applicable for Selection's criteria
		/// </summary>
		[XmlElement("criteriaSettings", Namespace = "http://schemas.example/adaxes")]
		public CriteriaSettings CriteriaSettings
		{
			get => criteriaSettings;
			set => criteriaSettings = value;
		}


		/// <summary>
		/// Converts the settings to their dto.
		/// </summary>
		public TargetObjectSelectionDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return new TargetObjectSelectionDto
			{
				RootContainersEnabled = RootContainersEnabled,
#pragma warning disable CS0618 // Type or member is obsolete
				RootContainers = BaseContainer != null
					? new[] { new DirectoryRootDto { Container = BaseContainer?.ToDto() } }
					: DirectoryRoot.ToDto(RootContainers, options),
#pragma warning restore CS0618 // Type or member is obsolete
				MultipleSelectionEnabled = MultipleSelectionEnabled,
				SpecificObject = SpecificObject?.ToDto(),
				Type = SelectionType,
				CriteriaSettings = CriteriaSettingsToDto(),
				ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto()
			};
		}

		/// <summary>
		/// Initializes settings from their dto.
		/// </summary>
		public void FromDto(TargetObjectSelectionDto dto)
		{
			SelectionType = dto.Type;
			if (dto.SpecificObject != null)
			{
				var specificObject = new AdmObjectReference();
				specificObject.FromDto(dto.SpecificObject);
				SpecificObject = specificObject;
			}
			else
			{
				SpecificObject = null;
			}

			MultipleSelectionEnabled = dto.MultipleSelectionEnabled;
			RootContainersEnabled = dto.RootContainersEnabled;
			RootContainers = DirectoryRoot.FromDto(dto.RootContainers);

			if (dto.CriteriaSettings != null)
			{
				// A null CriteriaSettings in the dto leaves the existing criteria untouched rather
				// than clearing them; the same holds for columns below.
				CriteriaSettings ??= new CriteriaSettings();
				CriteriaSettings.FromDto(dto.CriteriaSettings);
			}

			if (dto.ColumnsSettings != null)
			{
				ColumnsCustomization ??= new ColumnSettingsCustomization();
				ColumnsCustomization.FromDto(dto.ColumnsSettings);
			}
#pragma warning disable CS0618 // Type or member is obsolete
			// Clearing the legacy base container after loading a dto stops it from overriding
			// RootContainers on the next ToDto.
			BaseContainer = null;
#pragma warning restore CS0618 // Type or member is obsolete
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException(nameof(children));
			}

			base.AddChildContainers(children);
			// Root containers are registered as children so they take part in the container tree's
			// processing; a null or empty array adds nothing.
			if (rootContainers?.Length > 0)
			{
				foreach (var container in rootContainers)
				{
					children.Add(container);
				}
			}
		}

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			base.AfterDeserialization(context);
			if (SpecificObject != null)
			{
				// Deserialized references carry only their serialized form, so they are queued for
				// resolution once loading finishes.
				context.AddAdmObjectReferencesToResolve(specificObject);
			}
			#pragma warning disable CS0618 // Type or member is obsolete
			if (BaseContainer != null)
			{
				context.AddAdmObjectReferencesToResolve(baseContainer);
			}
			#pragma warning restore CS0618 // Type or member is obsolete
		}

		private CriteriaSettingsDto CriteriaSettingsToDto()
		{
			// Order matters: explicit criteria win, then criteria migrated from legacy filter
			// settings, then empty defaults. The middle step never returns null, so the last
			// fallback does not run.
			return (criteriaSettings ?? ConvertFilterSettingsToCriteriaSettings() ?? new CriteriaSettings())
				.ToDto();
		}

		#region obsolete

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private string[] allowedObjectTypes = Array.Empty<string>();

		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		private AdmObjectReference baseContainer;

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool allowedObjectTypesEnabled;

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool ldapFilterEnabled;

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private string ldapFilter;

		/// <summary>
		/// Deprecated since Adaxes 2024. Use RootContainers instead
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2024. Use RootContainers instead")]
		[XmlIgnore]
		public IAdmObjectReference BaseContainer
		{
			get => baseContainer;
			set => baseContainer = value == null
				? null
				: AdmObjectReference.ToAdmObjectReference(value);
		}

		/// <summary>
		/// Deprecated since Adaxes 2024. Use RootContainers instead
		/// </summary>
		[XmlAttribute("baseContainer")]
		public string BaseContainerInternal
		{
			get => baseContainer?.Serialize();
			set => baseContainer = value == null
				? null
				: new AdmObjectReference(value);
		}

		private const string allowedObjectTypesEnabledAttr = "allowedObjectTypesEnabled";
		private const string allowedObjectTypesAttr = "allowedObjectTypes";
		private const string ldapFilterEnabledAttr = "ldapFilterEnabled";
		private const string ldapFilterAttr = "ldapFilter";

		/// <summary>
		/// Indicates whether restriction on the allowed object type PSO is enabled
		/// </summary>
		/// <remarks>
		/// Deprecated since Adaxes 2022. Use Criteria Settings instead
		/// </remarks>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(allowedObjectTypesEnabledAttr)]
		public bool AllowedObjectTypesEnabled
		{
			get => allowedObjectTypesEnabled;
			set => allowedObjectTypesEnabled = value;
		}

		/// <summary>
		/// Indicates whether additional PSO filtering using LDAP filter is enabled
		/// </summary>
		/// <remarks>
		/// Deprecated since Adaxes 2022. Use Criteria Settings instead
		/// </remarks>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		[XmlAttribute(ldapFilterEnabledAttr)]
		public bool LdapFilterEnabled
		{
			get => ldapFilterEnabled;
			set => ldapFilterEnabled = value;
		}

		[XmlIgnore]
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		public string[] AllowedObjectTypes
		{
			get => allowedObjectTypes;
			// Null entries are dropped and a null array becomes empty, so readers never see null
			// here.
			set => allowedObjectTypes = value?.Where(item => item != null).ToArray()
				?? [];
		}

		/// <summary>
		/// List of object types' paths that will be offered for selection.
		/// </summary>
		/// <remarks>
		/// Deprecated since Adaxes 2022
		/// </remarks>
		[XmlArray(allowedObjectTypesAttr, Namespace = "http://schemas.example/adaxes", IsNullable = true)]
		[XmlArrayItem("add", Type = typeof(string))]
		public string[] AllowedObjectTypesInternal
		{
			// Returning null keeps the legacy list from being written back out; it is only read in
			// and migrated.
			get => null; // prevents move from reading config into json config
			set => allowedObjectTypes = value?.Where(item => item != null).ToArray()
				?? [];
		}

		/// <summary>
		/// LDAP filter that will be applied when selecting PSOs.
		/// </summary>
		/// <remarks>
		/// Deprecated since Adaxes 2022. Use Criteria Settings instead
		/// </remarks>
		[XmlIgnore]
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		public string LdapFilter
		{
			get => ldapFilter;
			set => ldapFilter = value;
		}

		/// <summary>
		/// LDAP filter that will be applied when selecting PSOs.
		/// </summary>
		/// <remarks>
		/// Deprecated since Adaxes 2022
		/// </remarks>
		[XmlAttribute(ldapFilterAttr)]
		public string LdapFilterInternal
		{
			// Like AllowedObjectTypesInternal, the legacy filter is read but never written back.
			get => null; // prevents move from reading config into json config
			set => ldapFilter = value;
		}

		/// <summary>
		/// Legacy attributes that no longer map to properties arrive here and are migrated; this
		/// override only accepts values.
		/// </summary>
		[XmlAnyAttribute]
		public override XmlAttribute[] UnknownAttributes
		{
			set
			{
				if (value != null && value.Length != 0)
				{
					SetObsoleteAttributes(value);
				}
			}
		}

		internal bool ParseCriteriaForTombstone
		{
			get => parseCriteriaForTombstone;
			set => parseCriteriaForTombstone = value;
		}

		/// <summary>
		/// Deprecated since Adaxes 2022.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022.")]
		private CriteriaSettings ConvertFilterSettingsToCriteriaSettings()
		{
			var result = new CriteriaSettings();

			var legacyAllowedObjectTypes = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);
			// Types are taken only when the legacy flag was on; a path repeated in either case
			// collapses into one entry because the dictionary ignores case.
			if (AllowedObjectTypesEnabled && AllowedObjectTypes?.Length > 0)
			{
				foreach (var path in AllowedObjectTypes)
				{
					legacyAllowedObjectTypes[path] = null;
				}
			}

			var criteria = default(Criteria);
			// A blank or whitespace filter is treated as no filter, leaving criteria null.
			if (LdapFilterEnabled && !string.IsNullOrWhiteSpace(LdapFilter))
			{
				criteria = ParseLdapFilterToCriteria(LdapFilter);
			}

			result.FromLegacySettings(legacyAllowedObjectTypes, criteria);

			return result;
		}
		
		/// <summary>
		/// Deprecated since Adaxes 2022.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022.")]
		protected virtual Criteria ParseLdapFilterToCriteria(string filter)
		{
			// ParseSafe is used so that a malformed legacy filter does not stop the settings from
			// loading; the tombstone flag is passed into the parsing context.
			return CriteriaParser.ParseSafe(filter,
				new CriteriaParsingContext(parseCriteriaForTombstone, true, ServiceContext.Instance));
		}
		
		/// <summary>
		/// Deprecated since Adaxes 2022.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022.")]
		private void SetObsoleteAttributes(XmlAttribute[] attributes)
		{
			foreach (var attribute in attributes)
			{
				switch (attribute.Name)
				{
				case allowedObjectTypesEnabledAttr:
					// Values that fail to parse as a boolean are skipped, so the flag keeps its
					// current value.
					if (!bool.TryParse(attribute.Value, out bool allowedObjectTypesEnabled))
					{
						continue;
					}
					this.AllowedObjectTypesEnabled = allowedObjectTypesEnabled;
					break;
				case ldapFilterEnabledAttr:
					if (!bool.TryParse(attribute.Value, out bool ldapFilterEnabled))
					{
						continue;
					}
					LdapFilterEnabled = ldapFilterEnabled;
					break;
				case ldapFilterAttr:
					LdapFilter = attribute.Value;
					break;
				}
			}
		}

		#endregion
	}
}
