/*
 * Base class for a view section. It defines the section type and the DTO conversions that each
 * concrete section implements. It also keeps the title, description, hidden-by-default flag and
 * identifier that all sections share. The identifier is a GUID created on first read unless XML or
 * a setter supplies one, and Id exposes it as text for DTOs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	public abstract class DirectoryObjectViewSection : ConfigurationSettingsContainer
	{
		[XmlIgnore]
		public abstract SectionType SectionType { get; }

		public abstract DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options);
		public abstract void FromDto(DirectoryObjectViewSectionDtoBase dto, List<DirectoryPropertiesSectionItem> unknownPropertyItems);

		protected DirectoryObjectViewSection()
		{ }

		protected DirectoryObjectViewSection(string title, string description, bool hiddenByDefault)
		{
			this.title = title;
			this.description = description;
			this.hiddenByDefault = hiddenByDefault;
		}

		/// <summary>
		/// Format D gives the 32 hex digits in hyphen-separated groups. Reading Id fixes the GUID
		/// if none was set.
		/// </summary>
		public string Id => IdInternal.ToString("D", CultureInfo.InvariantCulture);

		#region Xml Properties

		internal const string IdAttrName = "id";
		internal const string TitleAttrName = "title";
		internal const string DescriptionAttrName = "description";
		internal const string HiddenByDefaultAttrName = "hiddenByDefault";

		[XmlAttribute(TitleAttrName)]
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		[XmlAttribute(DescriptionAttrName)]
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		[XmlAttribute(HiddenByDefaultAttrName)]
		public bool HiddenByDefault
		{
			get { return hiddenByDefault; }
			set { hiddenByDefault = value; }
		}

		[XmlAttribute(IdAttrName)]
		public Guid IdInternal
		{
			// The first read stores a new GUID in the field, so later reads return the same value.
			get => id ?? (Guid)(id = Guid.NewGuid());
			set => id = value;
		}

		#endregion

		/// <summary>
		/// Id is not copied here, so a section keeps the identifier it already has.
		/// </summary>
		protected void FromDtoCore(DirectoryObjectViewSectionDtoBase dto)
		{
			Title = dto.Title;
			Description = dto.Description;
			HiddenByDefault = dto.HiddenByDefault;
		}

		#region Private fields

		private Guid? id;
		private string title;
		private string description;
		private bool hiddenByDefault;

		#endregion
	}
}
