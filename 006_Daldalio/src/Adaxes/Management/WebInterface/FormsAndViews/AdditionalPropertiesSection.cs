using System;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	/// <summary>
	/// Defines a view of section that displays properties that are not shown on any other section.
	/// </summary>
	public class AdditionalPropertiesSection : DirectoryObjectViewSection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdditionalPropertiesSection"/> class.
		/// </summary>
		public AdditionalPropertiesSection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdditionalPropertiesSection"/> class.
		/// </summary>
		/// <param name="title">Specifies the section header.</param>
		/// <param name="description">Specifies the section description.</param>
		/// <param name="hiddenByDefault">Specifies whether the section is collapsed by default.</param>
		public AdditionalPropertiesSection(String title, String description, Boolean hiddenByDefault)
			: base(title, description, hiddenByDefault)
		{
		}

		/// <summary>
		/// Gets the type of a section.
		/// </summary>
		public override SectionType SectionType
		{
			// Marks this as the section for properties that appear in no other section.
			get { return SectionType.AdditionalProperties; }
		}

		/// <summary>
		/// The options are not used; this section holds only the common fields.
		/// </summary>
		public override DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			AdditionalPropertiesSectionDto dto = new AdditionalPropertiesSectionDto();
			dto.Id = this.Id;
			dto.Title = this.Title;
			dto.Description = this.Description;
			dto.HiddenByDefault = this.HiddenByDefault;
			return dto;
		}

		/// <summary>
		/// The list of unknown property items is ignored; only the common fields are read from the
		/// transfer object.
		/// </summary>
		public override void FromDto(DirectoryObjectViewSectionDtoBase dto, System.Collections.Generic.List<DirectoryPropertiesSectionItem> unknownPropertyItems)
		{
			FromDtoCore(dto);
		}
	}
}
