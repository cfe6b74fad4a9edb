/*
 * Holds the settings of a view section that lists an object's child objects. The settings are read
 * and written as XML attributes and elements and converted to and from a DTO. ToDto merges the
 * current fields with an older filter-settings element that still loads from XML, so a
 * configuration that holds only that element still yields criteria and the indirect-children flag.
 * FromDto copies the common section fields through the base class, then updates the criteria and
 * column settings in place, creating them only when the DTO supplies them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	public class ChildObjectsSection : DirectoryObjectViewSection
	{
		private bool showIndirectChildrenEnabled;
		private CriteriaSettings criteriaSettings;
		private ColumnSettingsCustomization columnsCustomization;

		#region Xml Properties

		[XmlAttribute("showIndirectChildrenEnabled")]
		public bool ShowIndirectChildrenEnabled
		{
			get { return showIndirectChildrenEnabled; }
			set { showIndirectChildrenEnabled = value; }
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

		#endregion

		#region Overrides

		public override SectionType SectionType => SectionType.ChildObjects;

		public override DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ChildObjectsSectionDto
			{
				Id = Id,
				Title = Title,
				Description = Description,
				HiddenByDefault = HiddenByDefault,
				ShowIndirectChildrenEnabled = ShowIndirectChildrenEnabledToDto(),
				ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto(),
				CriteriaSettings = CriteriaSettingsToDto()
			};
			return dto;
		}

		public override void FromDto(DirectoryObjectViewSectionDtoBase dto, List<DirectoryPropertiesSectionItem> unknownPropertyItems)
		{
			FromDtoCore(dto);

			var childObjectsSectionDto = (ChildObjectsSectionDto)dto;

			ShowIndirectChildrenEnabled = childObjectsSectionDto.ShowIndirectChildrenEnabled;

			// A null CriteriaSettings in the DTO leaves the stored criteria as they were.
			// Otherwise the existing instance is reused and updated, or one is created first.
			if (childObjectsSectionDto.CriteriaSettings != null)
			{
				if (CriteriaSettings == null)
					CriteriaSettings = new CriteriaSettings();
				CriteriaSettings.FromDto(childObjectsSectionDto.CriteriaSettings);
			}

			if (childObjectsSectionDto.ColumnsSettings != null)
			{
				// As with criteria, a missing column part in the DTO keeps the current
				// customization rather than resetting it.
				if (ColumnsCustomization == null)
					ColumnsCustomization = new ColumnSettingsCustomization();
				ColumnsCustomization.FromDto(childObjectsSectionDto.ColumnsSettings);
			}
		}

		#endregion

		/// <remarks>
		/// Deprecated since Adaxes 2022. Use Criteria Settings instead.
		/// </remarks>
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead.")]
		private ChildObjectsFilterSettings filterSettings;

		#region Internal methods

		private CriteriaSettingsDto CriteriaSettingsToDto()
		{
			// Precedence is stored criteria first, then the legacy filter settings converted to
			// criteria, then an empty default, so the DTO gets criteria built from one of the
			// three.
			return (criteriaSettings ?? filterSettings?.ToCriteriaSettings() ?? new CriteriaSettings()).ToDto();
		}

		private bool ShowIndirectChildrenEnabledToDto()
		{
			// The flag is true if either the legacy filter settings or the current field has it
			// set. For example, legacy true and field false gives true.
			return (filterSettings?.ShowIndirectChildrenEnabled ?? false)
				|| showIndirectChildrenEnabled;
		}

		#endregion

		#region Xml serialization properties

		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead.")]
		[XmlIgnore]
		public ChildObjectsFilterSettings FilterSettings
		{
			get => filterSettings;
			set => filterSettings = value;
		}

		/// <summary>
		/// Both properties share the one legacy field. XML reads and writes the filterSettings
		/// element through this one, while FilterSettings is excluded from XML.
		/// </summary>
		[XmlElement("filterSettings", Namespace = AdaxesXml.NamespaceUri)]
		public ChildObjectsFilterSettings FilterSettingsInternal
		{
			get => filterSettings;
			set => filterSettings = value;
		}

		#endregion
	}
}
