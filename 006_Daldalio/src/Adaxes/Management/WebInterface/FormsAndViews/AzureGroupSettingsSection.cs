using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	/// <summary>
	/// Defines a view of a section that displays details about Azure group(s).
	/// </summary>
	public class AzureGroupSettingsSection : DirectoryObjectViewSection
	{
		private bool isEditable;
		private AzureGroupSettings[] groupSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="AzureGroupSettingsSection"/> class.
		/// </summary>
		public AzureGroupSettingsSection()
		{
		}

		/// <summary>
		/// Specifies whether the section content can be edited via web interface.
		/// </summary>
		[XmlAttribute("IsEditable")]
		public bool IsEditable
		{
			get { return isEditable; }
			set { isEditable = value; }
		}
		/// <summary>
		/// Specifies an array with Azure group settings.
		/// </summary>
		[XmlIgnore]
		public AzureGroupSettings[] GroupSettings
		{
			// Reading never returns null; with no stored settings an empty array is returned.
			get { return GetGroupSettings(); }
			set { SetGroupSettings(value); }
		}

		/// <summary>
		/// Specifies an array for serializing/deserializing Azure group settings.
		/// </summary>
		[XmlArray(Namespace = "http://vendor.example/adaxes", ElementName = "groupSettings")]
		[XmlArrayItem("add", typeof(AzureGroupSettings))]
		public AzureGroupSettings[] GroupSettingsInternal
		{
			// Bypasses the null filtering and empty default of GroupSettings so the XML serializer
			// stores exactly what it reads.
			get { return groupSettings; }
			set { groupSettings = value; }
		}

		private AzureGroupSettings[] GetGroupSettings()
		{
			return groupSettings ?? Array.Empty<AzureGroupSettings>();
		}

		private void SetGroupSettings(AzureGroupSettings[] items)
		{
			// Null is stored as null, so the settings element is left out when saving, while the
			// public getter still reports an empty array.
			if (items is null)
			{
				groupSettings = null;
				return;
			}

			// Remove null elements from the array
			groupSettings = items.Where(item => item != null).ToArray();
		}

		/// <summary>
		/// Gets the type of a section.
		/// </summary>
		public override SectionType SectionType
		{
			get { return SectionType.AzureGroupSettings; }
		}

		public override DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			// GroupSettings is never null, so the fallback list is not reached; an item with no
			// settings sends an empty array.
			var settings = this.GroupSettings?.Select(settings => settings.ToDto()).ToList() ?? new List<AzureGroupSettingsDto>();
			AzureGroupSettingsSectionDto dto = new AzureGroupSettingsSectionDto
			{
				Id = this.Id,
				Title = this.Title,
				Description = this.Description,
				HiddenByDefault = this.HiddenByDefault,
				Editable = this.IsEditable,
				GroupSettings = settings.ToArray(),
			};

			return dto;
		}

		public override void FromDto(DirectoryObjectViewSectionDtoBase dto, List<DirectoryPropertiesSectionItem> unknownPropertyItems)
		{
			FromDtoCore(dto);

			var azureGroupSettingsDto = (AzureGroupSettingsSectionDto)dto;
			this.IsEditable = azureGroupSettingsDto.Editable;
			// A null settings array from the transfer object becomes an empty array rather than
			// null.
			var settings = azureGroupSettingsDto.GroupSettings?.Select(groupSettingsDto =>
			{
				var newSettings = new AzureGroupSettings();
				newSettings.FromDto(groupSettingsDto);
				return newSettings;
			}).ToList() ?? new List<AzureGroupSettings>();
			this.GroupSettings = settings.ToArray();
		}
	}
}
