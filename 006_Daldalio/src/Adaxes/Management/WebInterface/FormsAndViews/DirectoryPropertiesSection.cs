/*
 * Defines the view section that lists directory properties as an ordered item collection plus an
 * editable flag. The items are serialized as an XML array and exposed as a child container. ToDto
 * turns every item into an item DTO by index. FromDto rebuilds the items from the DTO, restoring
 * the stored parameters of items that the view gathered as unknown whenever the DTO reports them
 * with the Unknown type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	public class DirectoryPropertiesSection : DirectoryObjectViewSection
	{
		#region Xml Properties

		[XmlAttribute("isEditable")]
		public bool IsEditable
		{
			get { return isEditable; }
			set { isEditable = value; }
		}

		[XmlIgnore]
		public DirectoryPropertiesSectionItemCollection Items
		{
			get { return items; }
		}

		[XmlArray("items", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Type = typeof(DirectoryPropertiesSectionItem))]
		public DirectoryPropertiesSectionItemCollection ItemsInternal
		{
			get { return items; }
			// Null becomes an empty collection, so Items is not null after XML assigns it.
			set { items = value ?? new DirectoryPropertiesSectionItemCollection(); }
		}

		/// <summary>
		/// The parameterless constructor leaves sections editable. The constructors that take items
		/// or names but no editable argument pass false.
		/// </summary>
		private bool isEditable = true;
		private DirectoryPropertiesSectionItemCollection items = new DirectoryPropertiesSectionItemCollection();

		#endregion

		public DirectoryPropertiesSection()
		{
		}

		public DirectoryPropertiesSection(string title, string description, bool hiddenByDefault)
			: base(title, description, hiddenByDefault)
		{
		}

		public DirectoryPropertiesSection(string title, string description, bool hiddenByDefault, DirectoryPropertiesSectionItem[] items)
			: this(title, description, hiddenByDefault, false, items)
		{
		}

		public DirectoryPropertiesSection(string title, string description, bool hiddenByDefault, bool isEditable, DirectoryPropertiesSectionItem[] items)
			: base(title, description, hiddenByDefault)
		{
			this.isEditable = isEditable;

			if (items != null)
				items.ToList().ForEach(item => this.items.Add(item));
		}

		public DirectoryPropertiesSection(string title, string description, bool hiddenByDefault, string[] itemNames)
			: this(title, description, hiddenByDefault, false, itemNames)
		{
		}

		public DirectoryPropertiesSection(string title, string description, bool hiddenByDefault, bool isEditable, string[] itemNames)
			: base(title, description, hiddenByDefault)
		{
			this.isEditable = isEditable;

			if (itemNames != null)
				itemNames.ToList().ForEach(name => items.Add(new DirectoryPropertiesSectionItem(name)));
		}

		#region Overrides

		public override SectionType SectionType => SectionType.Properties;

		public override DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			// A null collection gives an empty DTO item array.
			var itemDtos = new DirectoryPropertiesSectionItemDto[Items?.Count ?? 0];
			if (Items != null)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					itemDtos[i] = Items.GetItem(i).ToDto(options);
				}
			}

			var dto = new DirectoryPropertiesSectionDto
			{
				Id = Id,
				Title = Title,
				Description = Description,
				HiddenByDefault = HiddenByDefault,
				Editable = IsEditable,
				Items = itemDtos
			};

			return dto;
		}

		public override void FromDto(DirectoryObjectViewSectionDtoBase dto, List<DirectoryPropertiesSectionItem> unknownPropertyItems)
		{
			FromDtoCore(dto);

			var propertiesSectionDto = (DirectoryPropertiesSectionDto)dto;
			IsEditable = propertiesSectionDto.Editable;

			// A null item list leaves the current items untouched. Otherwise the items are cleared
			// and rebuilt in DTO order.
			if (propertiesSectionDto.Items != null)
			{
				this.Items.Clear();

				foreach (DirectoryPropertiesSectionItemDto propertyDto in propertiesSectionDto.Items)
				{
					DirectoryPropertiesSectionItem item = this.Items.Create();

					// Every section shares this list during one view update, so a matched item is
					// removed and cannot be reused. When nothing matches, Remove gets null and
					// changes nothing. For example, with two DTO items named x and one stored
					// unknown x, only the first gets its old parameters back.
					DirectoryPropertiesSectionItem unknownPropertyItem = unknownPropertyItems.Find(x => x.Name == propertyDto.Name);
					unknownPropertyItems.Remove(unknownPropertyItem);

					item.Name = propertyDto.Name;

					if (propertyDto.Parameters != null)
					{
						// Save unknown special item parameters:
						if (
							unknownPropertyItem?.Parameters != null
							&& propertyDto.Parameters.Type == PropertiesSectionItemType.Unknown
						)
						{
							item.Parameters = unknownPropertyItem.Parameters;
						}
						// Save new item parameters:
						else
						{
							item.Parameters = DirectoryPropertiesSectionItem.CreateParameters(propertyDto.Parameters.Type);
							item.Parameters.FromDto(propertyDto.Parameters);
						}
					}
					else
					{
						// A DTO item without parameters yields an item with no parameters.
						item.Parameters = null;
					}

					this.Items.Add(item);
				}
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
				throw new ArgumentNullException("children");

			base.AddChildContainers(children);

			// The items collection is reported as a child container after the base class's
			// children.
			children.Add(items);
		}

		#endregion
	}
}
