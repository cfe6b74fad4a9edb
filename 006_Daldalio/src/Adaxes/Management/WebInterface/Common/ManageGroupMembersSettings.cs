#nullable disable
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Represents settings of Manage Group Members granted object action.
	/// Used for "Group Members" task. 
	/// </summary>
	public class ManageGroupMembersSettings : ConfigurationSettingsContainer
	{
		#region Constructor

		/// <summary>
		/// Parameterless constructor required by XmlSerializer; every field keeps its initializer
		/// until the XML or FromDto sets it.
		/// </summary>
		public ManageGroupMembersSettings()
		{
		}

		/// <summary>
		/// A single isEditable flag turns on both Add Member and Remove Member; they can only be
		/// set apart through the properties afterwards.
		/// </summary>
		public ManageGroupMembersSettings(
			bool isEditable,
			DisplayCheckboxOptions indirectMembershipOptions,
			CriteriaSettings criteriaSettings,
			RuleBasedMembershipSettings ruleBasedMembershipSettings)
		{
			isAddMemberEnabled = isEditable;
			isRemoveMemberEnabled = isEditable;
			this.indirectMembershipOptions = indirectMembershipOptions;
			this.criteriaSettings = criteriaSettings;
			this.ruleBasedMembershipSettings = ruleBasedMembershipSettings;
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Determines whether Add Member item should be shown on group members page (true) or not (false).
		/// </summary>
		[XmlAttribute("isAddMemberEnabled")]
		public bool IsAddMemberEnabled
		{
			get
			{
				return this.isAddMemberEnabled;
			}
			set
			{
				this.isAddMemberEnabled = value;
			}
		}

		/// <summary>
		/// Determines whether Remove Member item should be shown on group members page (true) or not (false).
		/// </summary>
		[XmlAttribute("isRemoveMemberEnabled")]
		public bool IsRemoveMemberEnabled
		{
			get
			{
				return this.isRemoveMemberEnabled;
			}
			set
			{
				this.isRemoveMemberEnabled = value;
			}
		}

		/// <summary>
		/// Settings of Show Nested checkbox (determines whether Show Nested checkbox is shown) on the group members page.
		/// </summary>
		[XmlIgnore]
		public DisplayCheckboxOptions IndirectMembershipOptions
		{
			get
			{
				// Created on first read, so callers and ToDto never see null here.
				// IndirectMembershipOptionsInternal still returns the raw field, so an unset value
				// writes no XML element.
				return (indirectMembershipOptions ?? (indirectMembershipOptions = new DisplayCheckboxOptions()));
			}
			set
			{
				indirectMembershipOptions = value;
			}
		}

		/// <summary>
		/// Rule Based Membership settings, including Rule based objects show button full access.
		/// </summary>
		[XmlIgnore]
		public RuleBasedMembershipSettings RuleBasedMembershipSettings
		{
			get
			{
				// Created on first read like IndirectMembershipOptions;
				// RuleBasedMembershipSettingsInternal returns the raw field, so an untouched value
				// is not written to XML.
				return (ruleBasedMembershipSettings ?? (ruleBasedMembershipSettings = new RuleBasedMembershipSettings()));
			}
			set
			{
				ruleBasedMembershipSettings = value;
			}
		}

		/// <summary>
		/// Reads and writes Show Nested checkbox option (configuration settings in ADMX file).
		/// </summary>
		[XmlElement("indirectMembershipOptions", Namespace = "http://daldalio.com/adaxes")]
		public DisplayCheckboxOptions IndirectMembershipOptionsInternal
		{
			get
			{
				// Returns the raw field rather than the lazy public property, so a value that was
				// never set or read stays null and XmlSerializer leaves the element out.
				return this.indirectMembershipOptions;
			}
			set
			{
				indirectMembershipOptions = value;
			}
		}

		/// <summary>
		/// Reads/writes customization options for the columns of the members list.
		/// </summary>
		[XmlElement("columnsCustomization", Namespace = "http://daldalio.com/adaxes")]
		public ColumnSettingsCustomization ColumnsCustomization
		{
			get
			{
				return this.columnsCustomization;
			}
			set
			{
				this.columnsCustomization = value; 
			}
		}

		/// <summary>
		/// Reads/writes customization options for the columns of the Add Member picker.
		/// </summary>
		[XmlElement("addMemberColumnsSettings", Namespace = "http://daldalio.com/adaxes")]
		public ColumnSettingsCustomization AddMemberColumnsSettings
		{
			get
			{
				return this.addMemberColumnsSettings;
			}
			set
			{
				this.addMemberColumnsSettings = value;
			}
		}

		/// <summary>
		/// Rule based membership settings (settings in ADMX file).
		/// </summary>
		[XmlElement("ruleBasedMembershipSettings", Namespace = "http://daldalio.com/adaxes")]
		public RuleBasedMembershipSettings RuleBasedMembershipSettingsInternal
		{
			get
			{
				return this.ruleBasedMembershipSettings;
			}
			set
			{
				this.ruleBasedMembershipSettings = value;
			}
		}

		/// <summary>
		/// Criteria Settings (settings in ADMX file).
		/// </summary>
		[XmlElement("criteriaSettings", Namespace = "http://daldalio.com/adaxes")]
		public CriteriaSettings CriteriaSettings
		{
			get
			{
				// No lazy creation here, so this can be null; FromDto and CriteriaSettingsToDto
				// handle that case themselves.
				return this.criteriaSettings;
			}
			set
			{
				this.criteriaSettings = value;
			}
		}

		/// <summary>
		/// Determines whether to limit the search of members to the user-selected root containers
		/// or Adaxes root (false, default).
		/// </summary>
		[XmlAttribute("rootContainerEnabled")]
		public bool RootContainersEnabled
		{
			get
			{
				return this.rootContainersEnabled;
			}
			set
			{
				this.rootContainersEnabled = value;
			}
		}

		/// <summary>
		/// Returns query containers settings.
		/// </summary>
		[XmlArray("rootContainers", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(DirectoryRoot))]
		public DirectoryRoot[] RootContainers
		{
			get
			{
				return this.rootContainers;
			}
			set
			{
				this.rootContainers = value;
			}
		}
		
		#region WebInterfaceConfiguration type in TypeScript

		/// <summary>
		/// Determines whether multiple selection should be enabled while selecting members and groups to add.
		/// </summary>
		[XmlAttribute("multipleSelectionEnabled")]
		public bool MultipleSelectionEnabled
		{
			get { return this.multipleSelectionEnabled; }
			set { this.multipleSelectionEnabled = value; }
		}

		/// <summary>
		/// Defaults to true. When the attribute is missing from the XML, XmlSerializer leaves this
		/// initializer value in place.
		/// </summary>
		private bool multipleSelectionEnabled = true;

		/// <summary>
		/// When BaseContainerSettings is present it wins over RootContainersEnabled and
		/// RootContainers. For example, Enabled = true with a BaseContainer gives one root and
		/// enabled true. Enabled = true with no BaseContainer gives enabled false and null roots.
		/// Without BaseContainerSettings, the root container fields are used as they stand.
		/// </summary>
		public ManageGroupMembersSettingsDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			var enabled = false;
			DirectoryRootDto[] rootContainers = null;
			if (BaseContainerSettings != null)
			{
				enabled = BaseContainerSettings.Enabled;
				if (BaseContainerSettings?.BaseContainer != null)
				{
					var baseContainerRoot = new DirectoryRootDto
					{
						Container = BaseContainerSettings.BaseContainer.ToDto()
					};

					rootContainers = new DirectoryRootDto[1] { baseContainerRoot };
				}
				else
				{
					// A base container setting with no container is reported as disabled, so the
					// front end never gets enabled = true with no roots.
					enabled = false;
				}
			}
			else
			{
				enabled = RootContainersEnabled;
				rootContainers = DirectoryRoot.ToDto(RootContainers, options);
			}

			// A null columns customization becomes an empty one, so the DTO always has column
			// settings.
			return new ManageGroupMembersSettingsDto()
			{
				AddMemberEnabled = IsAddMemberEnabled,
				RemoveMemberEnabled = IsRemoveMemberEnabled,
				MultipleSelectionEnabled = MultipleSelectionEnabled,
				AddMemberColumnsSettings = (AddMemberColumnsSettings ?? new ColumnSettingsCustomization()).ToDto(),
				IndirectMembershipOptions = IndirectMembershipOptions.ToDto(),
				CriteriaSettings = CriteriaSettingsToDto(),
				ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto(),
				RuleBasedMembershipSettings = RuleBasedMembershipSettings.ToDto(),
				RootContainersEnabled = enabled,
				RootContainers = rootContainers
			};
		}

		/// <summary>
		/// Any DTO section that is null leaves the current value unchanged. The root container
		/// fields, however, are always overwritten.
		/// </summary>
		public void FromDto(ManageGroupMembersSettingsDto dto)
		{
			IsAddMemberEnabled = dto.AddMemberEnabled;
			IsRemoveMemberEnabled = dto.RemoveMemberEnabled;
			// Nullable in the DTO: a missing value keeps the current setting, which is true by
			// default.
			if (dto.MultipleSelectionEnabled != null)
				MultipleSelectionEnabled = dto.MultipleSelectionEnabled.Value;
			if (dto.IndirectMembershipOptions != null)
				IndirectMembershipOptions.FromDto(dto.IndirectMembershipOptions);
			if (dto.CriteriaSettings != null)
			{
				// CriteriaSettings has no lazy getter, so it is created here before the values are
				// copied into it.
				if (CriteriaSettings == null) { CriteriaSettings = new CriteriaSettings(); }
				CriteriaSettings.FromDto(dto.CriteriaSettings);
			}


			if (dto.ColumnsSettings != null)
			{
				if (ColumnsCustomization == null) { ColumnsCustomization = new ColumnSettingsCustomization(); }
				ColumnsCustomization.FromDto(dto.ColumnsSettings);
			}

			if (dto.AddMemberColumnsSettings != null)
			{
				if (AddMemberColumnsSettings == null) { AddMemberColumnsSettings = new ColumnSettingsCustomization(); }
				AddMemberColumnsSettings.FromDto(dto.AddMemberColumnsSettings);
			}

			if (dto.RuleBasedMembershipSettings != null)
				RuleBasedMembershipSettings.FromDto(dto.RuleBasedMembershipSettings);
			RootContainersEnabled = dto.RootContainersEnabled;
			RootContainers = DirectoryRoot.FromDto(dto.RootContainers);
			// Clearing this makes the root containers from the DTO the only source of truth.
			// Without it, ToDto would keep reporting the old base container instead of what was
			// just saved.
			BaseContainerSettings = null;
		}

		#endregion WebInterfaceConfiguration type in TypeScript

		[XmlElement("baseContainerSettings", Namespace = "http://daldalio.com/adaxes")]
		public BaseContainerSettings BaseContainerSettings
		{
			get { return this.baseContainerSettings; }
			set { this.baseContainerSettings = value; }
		}

		#endregion Properties

		#region Obsolete properties 

		/// <summary>
		/// Criteria settings for organizing the list of group members.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria settings instead.", false)]
		[XmlIgnore]
		public MembersFilterSettings FilterSettings
		{
			get { return filterSettings; }
			set { this.filterSettings = value; }
		}

		/// <summary>
		/// The getter always returns null, so the legacy filterSettings element is read from old
		/// XML but never written back. The value survives only as the fallback in
		/// CriteriaSettingsToDto.
		/// </summary>
		[XmlElement("filterSettings", Namespace = "http://daldalio.com/adaxes")]
		public MembersFilterSettings FilterSettingsInternal
		{
			get { return null; }
			set
			{
				this.filterSettings = value;
			}
		}

		#endregion Obsolete properties 

		#region Helpers

		/// <summary>
		/// Adds children in this order: base class children, then the base container, then each
		/// root container. A null or empty root container array adds nothing.
		/// </summary>
		protected override void AddChildContainers(
			IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			if (baseContainerSettings != null)
			{
				children.Add(baseContainerSettings);
			}
			if (rootContainers != null && rootContainers.Length > 0)
			{
				foreach (DirectoryRoot container in rootContainers)
				{
					children.Add(container);
				}
			}
		}

		private CriteriaSettingsDto CriteriaSettingsToDto()
		{
			// Precedence is criteriaSettings first, then the converted legacy filter, then empty
			// criteria. After FromDto sets criteria, the legacy filter is no longer used.
			return ((criteriaSettings ?? filterSettings?.ToCriteriaSettings()) ?? new CriteriaSettings()).ToDto();
		}
		#endregion Helpers

		#region Fields

		//Properties for the displaying into Manage Group Members page

		/// <summary>
		/// Whether enable Add Members
		/// </summary>
		private bool isAddMemberEnabled;

		/// <summary>
		/// Whether enable Remove Members
		/// </summary>
		private bool isRemoveMemberEnabled;

		/// <summary>
		/// Display show nested checkbox
		/// </summary>
		private DisplayCheckboxOptions indirectMembershipOptions;

		/// <summary>
		/// Users Criteria
		/// </summary>
		private CriteriaSettings criteriaSettings;

		/// <summary>
		/// Rule based membership settings
		/// </summary>
		private RuleBasedMembershipSettings ruleBasedMembershipSettings;

		/// <summary>
		/// Whether to limit the group members query to the specified set of containers (true) 
		/// or Adaxes root (false, default).
		/// </summary>
		private bool rootContainersEnabled;

		/// <summary>
		/// Specifies a set of query containers.
		/// The set is empty (true) by default, 
		/// the search of members is performed within Adaxes root.
		/// </summary>
		private DirectoryRoot[] rootContainers;

		/// <summary>
		/// User Container settings.
		/// </summary>
		private BaseContainerSettings baseContainerSettings;

		/// <summary>
		/// Users filtering
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private MembersFilterSettings filterSettings;

		/// <summary>
		/// The customization options for the columns of members list.
		/// </summary>
		private ColumnSettingsCustomization columnsCustomization = new ColumnSettingsCustomization();

		/// <summary>
		/// Customization options for the columns of the Add Member picker.
		/// If not configured, the settings of ColumnsCustomization are used. 
		/// </summary>
		private ColumnSettingsCustomization addMemberColumnsSettings = new ColumnSettingsCustomization();

		#endregion Fields

	}
}
