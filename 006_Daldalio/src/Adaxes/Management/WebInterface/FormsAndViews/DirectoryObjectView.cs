/*
 * Holds a directory object view: a navigation-links flag, an ordered collection of sections, and
 * optional nested views of the same type for Azure and on-premises objects. XML serialization
 * passes the sections through holder objects, and the nested views are written as child elements.
 * ToDto builds a DTO with a default part taken from this view plus one part per nested view.
 * FromDto applies those parts back, reusing existing section objects whose Id matches a section
 * DTO so that parameters of unrecognized property items survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	public class DirectoryObjectView : ConfigurationSettingsContainer
	{
		/// <summary>
		/// These are the element names for the sections array and for each of its items in XML.
		/// </summary>
		internal const string SectionElemName = "sections";
		internal const string AddElemName = "add";

		#region Xml Properties

		[XmlAttribute("navigationLinksEnabled")]
		public bool NavigationLinksEnabled
		{
			get { return navigationLinksEnabled; }
			set { navigationLinksEnabled = value; }
		}

		[XmlIgnore]
		public DirectoryObjectViewSectionCollection Sections
		{
			get { return sections; }
		}

		[XmlArray(SectionElemName, Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem(AddElemName)]
		public DirectoryObjectViewSectionHolder[] SectionsInternal
		{
			// Each read builds a new holder array and each write replaces the collection's
			// contents, so changes must go through Sections, not through an array returned here.
			get { return sections.ToHolders(); }
			set { sections.RestoreFromHolders(value); }
		}

		private bool navigationLinksEnabled;
		private readonly DirectoryObjectViewSectionCollection sections = new DirectoryObjectViewSectionCollection();

		[XmlIgnore]
		public DirectoryObjectView Azure { get => azure; set => azure = value; }
		[XmlIgnore]
		public DirectoryObjectView OnPrem { get => onPrem; set => onPrem = value; }

		[XmlElement("azure", Namespace = AdaxesXml.NamespaceUri)]
		public DirectoryObjectView AzureInternal { get => azure; set => azure = value; }
		[XmlElement("onPrem", Namespace = AdaxesXml.NamespaceUri)]
		public DirectoryObjectView OnPremInternal { get => onPrem; set => onPrem = value; }

		private DirectoryObjectView azure;
		private DirectoryObjectView onPrem;

		#endregion

		#region Dto converters

		public DirectoryObjectViewDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			// A nested view that is null becomes a null part in the DTO.
			return new DirectoryObjectViewDto
			{
				Default = SettingsToDto(this, options),
				Azure = SettingsToDto(Azure, options),
				OnPrem = SettingsToDto(OnPrem, options)
			};
		}

		public void FromDto(DirectoryObjectViewDto dto)
		{
			SettingsFromDto(dto.Default, this);

			// A null nested part leaves the existing nested view unchanged. A nested view is
			// created only when the DTO carries its part.
			if (dto.Azure != null)
			{
				if (Azure == null)
					Azure = new DirectoryObjectView();

				SettingsFromDto(dto.Azure, Azure);
			}

			if (dto.OnPrem != null)
			{
				if (OnPrem == null)
					OnPrem = new DirectoryObjectView();

				SettingsFromDto(dto.OnPrem, OnPrem);
			}
		}

		#endregion

		#region Public Methods

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
				throw new ArgumentNullException(nameof(children));

			base.AddChildContainers(children);

			// The sections and any nested views are reported as child containers after those the
			// base class adds.
			children.Add(sections);

			if (Azure != null)
				children.Add(Azure);

			if (OnPrem != null)
				children.Add(OnPrem);
		}

		#endregion

		private static DirectoryObjectViewSettingsDto SettingsToDto(DirectoryObjectView view, WebInterfaceConvertToDtoOptions options)
		{
			if (view == null)
				return null;

			// Null entries are skipped. The collection is non-generic, so it needs Cast before the
			// LINQ calls.
			var sections = view.Sections
							.Cast<DirectoryObjectViewSection>()
							.Where(section => section != null)
							.Select(section => section.ToDto(options));

			var dto = new DirectoryObjectViewSettingsDto
			{
				NavigationLinksEnabled = view.NavigationLinksEnabled,
				Sections = sections.ToArray()
			};

			return dto;
		}

		private static void SettingsFromDto(DirectoryObjectViewSettingsDto dto, DirectoryObjectView view)
		{
			// A missing DTO, or one with no sections, resets the view: the flag is cleared even if
			// the DTO set it, and all sections are removed.
			if (dto is null || dto.Sections.IsNullOrEmpty())
			{
				view.NavigationLinksEnabled = false;
				view.Sections.Clear();
				return;
			}

			// Both lookups read the current sections before they are cleared below, so reused
			// sections and unknown property items come from the old state.
			List<DirectoryPropertiesSectionItem> unknownPropertySectionItems = GetUnknownPropertySectionItems(view.Sections);
			Dictionary<string, DirectoryObjectViewSection> sections = view.Sections.Cast<DirectoryObjectViewSection>().ToDictionary(admSection => admSection.Id);

			view.NavigationLinksEnabled = dto.NavigationLinksEnabled;
			view.Sections.Clear();

			foreach (DirectoryObjectViewSectionDtoBase sectionDto in dto.Sections)
			{
				if (sectionDto is null)
					continue;

				DirectoryObjectViewSection section = null;
				// A section DTO with no Id, or with an Id not among the old sections, gets a new
				// section of its type. That new section keeps its own generated Id, since FromDto
				// does not copy Id.
				if (sectionDto.Id == null || !sections.TryGetValue(sectionDto.Id, out section))
				{
					try
					{
						section = DirectoryObjectViewSectionCollection.Create(sectionDto.Type);
					}
					catch (ArgumentOutOfRangeException)
					{
						// Section types that Create does not handle reach the caller as
						// NotSupportedException.
						throw new NotSupportedException();
					}
				}

				section.FromDto(sectionDto, unknownPropertySectionItems);

				// Sections are added in the DTO's order, which replaces the old order. Old
				// sections that the DTO does not name are dropped.
				view.Sections.Add(section);
			}
		}

		private static List<DirectoryPropertiesSectionItem> GetUnknownPropertySectionItems(DirectoryObjectViewSectionCollection sections)
		{
			var items = new List<DirectoryPropertiesSectionItem>(sections.Count);

			foreach (DirectoryObjectViewSection section in sections)
			{
				if (section.SectionType != SectionType.Properties)
					continue;

				foreach (DirectoryPropertiesSectionItem item in ((DirectoryPropertiesSection)section).Items)
				{
					if (item.Parameters == null)
						continue;

					PropertiesSectionItemType parametersType = item.Parameters.ParametersType;
					// Items whose parameters type value lies outside 1 to 8 are collected. Items
					// without parameters and items from other section types are not.
					if ((int)parametersType is < 1 or > 8)
					{
						items.Add(item);
					}
				}
			}

			return items;
		}
	}
}
