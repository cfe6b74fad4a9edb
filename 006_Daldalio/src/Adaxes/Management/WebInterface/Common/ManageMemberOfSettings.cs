#nullable disable
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Represents settings of Manage Member-Of granted object action.
	/// Used for "Member-Of" task. 
	/// </summary>
	public class ManageMemberOfSettings : ConfigurationSettingsContainer
	{
		#region Constructor

		/// <summary>
		/// Parameterless constructor required by XmlSerializer.
		/// </summary>
		public ManageMemberOfSettings()
		{
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Determines whether Add Group item should be shown on member-of page (true) or not (false).
		/// </summary>
		[XmlAttribute("isAddGroupEnabled")]
		public bool IsAddGroupEnabled
		{
			get
			{
				return this.isAddGroupEnabled;
			}
			set
			{
				this.isAddGroupEnabled = value;
			}
		}

		/// <summary>
		/// Determines whether Remove Group item should be shown on member-of page (true) or not (false).
		/// </summary>
		[XmlAttribute("isRemoveGroupEnabled")]
		public bool IsRemoveGroupEnabled
		{
			get
			{
				return this.isRemoveGroupEnabled;
			}
			set
			{
				this.isRemoveGroupEnabled = value;
			}
		}

		/// <summary>
		/// Settings of Show Nested checkbox (determines whether Show Nested checkbox is shown) on the member-of page.
		/// </summary>
		[XmlIgnore]
		public DisplayCheckboxOptions IndirectMembershipOptions
		{
			get
			{
				// Created on first read, so FromDto and ToDto never see null. The Internal
				// property returns the raw field, so an unset value writes no XML element.
				return (indirectMembershipOptions ?? (indirectMembershipOptions = new DisplayCheckboxOptions()));
			}
			set
			{
				indirectMembershipOptions = value;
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
				return this.indirectMembershipOptions;
			}
			set
			{
				indirectMembershipOptions = value;
			}
		}

		/// <summary>
		/// Reads/writes customization options for the columns of the groups list.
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
		/// Reads/writes customization options for the columns of the Add Group picker.
		/// </summary>
		[XmlElement("addGroupColumnsCustomization", Namespace = "http://daldalio.com/adaxes")]
		public ColumnSettingsCustomization AddGroupColumnsCustomization
		{
			get
			{
				return this.addGroupColumnsCustomization;
			}
			set
			{
				this.addGroupColumnsCustomization = value;
			}
		}

		/// <summary>
		/// Groups Criteria
		/// </summary>
		[XmlElement("criteria", Namespace = "http://daldalio.com/adaxes")]
		public CriteriaItemSettings Criteria
		{
			get
			{
				// Created on first read (from the legacy filter when one was loaded), so this getter
				// never returns null. As a result XmlSerializer also writes a criteria element once
				// this has been read.
				return (criteria ?? (criteria = filterSettings?.ToCriteriaSettings() ?? new CriteriaItemSettings()));
			}
			set
			{
				criteria = value;
			}
		}

		/// <summary>
		/// Determines whether to limit the search of groups to the user-selected root containers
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
		/// Defaults to true. When the attribute is missing from the XML, this initializer value is
		/// kept.
		/// </summary>
		private bool multipleSelectionEnabled = true;

		/// <summary>
		/// Same precedence as for group members: BaseContainerSettings, when present, replaces the
		/// root container fields. A base container setting without a container yields enabled false
		/// and null roots.
		/// </summary>
		public ManageMemberOfSettingsDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			bool enabled;
			var rootContainers = default(DirectoryRootDto[]);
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
					enabled = false;
				}
			}
			else
			{
				enabled = RootContainersEnabled;
				rootContainers = DirectoryRoot.ToDto(RootContainers, options);
			}

			return new ManageMemberOfSettingsDto()
			{
				AddGroupEnabled = IsAddGroupEnabled,
				RemoveGroupEnabled = IsRemoveGroupEnabled,
				MultipleSelectionEnabled = MultipleSelectionEnabled,
				IndirectMembershipOptions = IndirectMembershipOptions?.ToDto(),
				Criteria = CriteriaItemSettingsToDto(),
				ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto(),
				AddGroupColumnsSettings = (AddGroupColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto(),
				RootContainersEnabled = enabled,
				RootContainers = rootContainers
			};
		}

		public void FromDto(ManageMemberOfSettingsDto dto)
		{
			IsAddGroupEnabled = dto.AddGroupEnabled;
			IsRemoveGroupEnabled = dto.RemoveGroupEnabled;
			// Nullable in the DTO: a missing value keeps the current setting.
			if (dto.MultipleSelectionEnabled != null)
				MultipleSelectionEnabled = dto.MultipleSelectionEnabled.Value;
			if (dto.IndirectMembershipOptions != null)
				IndirectMembershipOptions.FromDto(dto.IndirectMembershipOptions);
			// Criteria is never null through its getter, so the DTO values can be copied into it
			// directly.
			if (dto.Criteria != null)
				Criteria.FromDto(dto.Criteria);

			if (dto.ColumnsSettings != null)
			{
				if (ColumnsCustomization == null) { ColumnsCustomization = new ColumnSettingsCustomization(); }
				ColumnsCustomization.FromDto(dto.ColumnsSettings);
			}

			if (dto.AddGroupColumnsSettings != null)
			{
				if (AddGroupColumnsCustomization == null) { AddGroupColumnsCustomization = new ColumnSettingsCustomization(); }
				AddGroupColumnsCustomization.FromDto(dto.AddGroupColumnsSettings);
			}

			// Always overwritten, even when the DTO holds no roots.
			RootContainersEnabled = dto.RootContainersEnabled;
			RootContainers = DirectoryRoot.FromDto(dto.RootContainers);
			// Cleared so the root containers just saved take precedence in later ToDto calls over
			// any legacy base container.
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

		#region Helpers

		/// <summary>
		/// Adds base class children, then the base container, then each root container. A null or
		/// empty root array adds nothing.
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

		private CriteriaItemSettingsDto CriteriaItemSettingsToDto()
		{
			// Uses the criteria field itself rather than the lazy property. This lets the legacy
			// filter conversion apply when no criteria were loaded; otherwise empty criteria are
			// used.
			return ((criteria ?? filterSettings?.ToCriteriaSettings()) ?? new CriteriaItemSettings()).ToDto();
		}

		#endregion Helpers

		#region Fields

		//Properties for the displaying into PageViewSupportsRuleBasedMembership page

		/// <summary>
		/// Whether enable Add Group
		/// </summary>
		private bool isAddGroupEnabled;

		/// <summary>
		/// Whether enable Remove Group
		/// </summary>
		private bool isRemoveGroupEnabled;

		/// <summary>
		/// Display show nested checkbox
		/// </summary>
		private DisplayCheckboxOptions indirectMembershipOptions;

		/// <summary>
		/// Users Criteria
		/// </summary>
		private CriteriaItemSettings criteria;

		/// <summary>
		/// Whether to limit the groups query to the specified set of containers (true) 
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
		[Obsolete]
		private GroupFilterSettings filterSettings;

		/// <summary>
		/// Customization options for the columns of group list.
		/// If not configured, the default configuration properties are used.
		/// </summary>
		private ColumnSettingsCustomization columnsCustomization = new ColumnSettingsCustomization();

		/// <summary>
		/// Customization options for the columns of the Add Group picker.
		/// If not configured, the settings of ColumnsCustomization are used. 
		/// </summary>
		private ColumnSettingsCustomization addGroupColumnsCustomization = new ColumnSettingsCustomization();

		/// <summary>
		/// Criteria settings for organizing the list of managed objects.
		/// </summary>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead", false)]
		[XmlIgnore]
		public GroupFilterSettings FilterSettings
		{
			get { return filterSettings; }
			set { this.filterSettings = value; }
		}

		/// <summary>
		/// Always returns null, so the legacy element is only read and never written back. It feeds
		/// the fallback in CriteriaItemSettingsToDto.
		/// </summary>
		[XmlElement("filterSettings", Namespace = "http://daldalio.com/adaxes")]
		public GroupFilterSettings FilterSettingsInternal
		{
			get { return null; }
			set
			{
				this.filterSettings = value;
			}
		}

		#endregion Fields
	}
}
