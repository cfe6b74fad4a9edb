/*
 * Stores the home page content items for XML serialization and converts them to and from DTOs. The
 * serializer reads and writes the items through ContentItemsInternal as an array of holder
 * objects, while other code works on ContentItems directly. ToDto collects each item's own DTO and
 * skips items that yield null. FromDto rebuilds the collection in the DTO's order, reusing stored
 * items whose Id matches and creating typed items otherwise, then lets each item apply its own
 * DTO.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("homepageContentSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class HomePageContentSettings : ConfigurationSettingsContainer
    {
        private HomePageContentItemsCollection contentItems = new HomePageContentItemsCollection();

        /// <summary>
        /// Hidden from XML because the same data is serialized through ContentItemsInternal. With
        /// no setter, the instance stays the one registered in AddChildContainers.
        /// </summary>
        [XmlIgnore]
        public HomePageContentItemsCollection ContentItems
        {
            get
           {
                return contentItems;
            }
        }

        [XmlArray(ElementName = "items", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add")]
        public HomePageContentItemHolder[] ContentItemsInternal
        {
            // Each get builds a new holder array from the collection, and the serializer's set
            // restores the collection from the array it supplies.
            get
            {
                return contentItems.ToItemHolders();
            }
            set
            {
                contentItems.RestoreFromHolders(value);
            }
        }

        public HomePageContentSettingsDto ToDto()
        {
            var ccontentItemDtos = new List<HomePageContentItemDtoBase>(ContentItems.Count);

            for (int i = 0; i < ContentItems.Count; i++)
            {
                HomePageContentItem contentItem = ContentItems.GetItem(i);
                HomePageContentItemDtoBase contentItemDto = contentItem.ToDto();
                
                // Items whose ToDto returns null are left out of the result.
                if (contentItemDto != null)
                {
                    ccontentItemDtos.Add(contentItemDto);
                }
            }

            return new HomePageContentSettingsDto { Items = ccontentItemDtos.ToArray() };
        }

        public void FromDto(HomePageContentSettingsDto dto)
        {
            var existingItems = new Dictionary<string, HomePageContentItem>(ContentItems.Count);
            foreach (HomePageContentItem item in ContentItems)
            {
                existingItems.Add(item.Id, item);
            }

            ContentItems.Clear();

            foreach (var hpContentItemDto in dto.Items)
            {
                HomePageContentItem targetContentItem;
                try
                {
                    HomePageContentItem oldContentItem;
                    // A null Id, or an Id not in the snapshot, creates a new item of the DTO's
                    // Type. A matched item is reused as is, without checking the DTO's Type
                    // against it.
                    if ((hpContentItemDto.Id == null) || !existingItems.TryGetValue(hpContentItemDto.Id, out oldContentItem))
                    {
                        targetContentItem = HomePageContentItemsCollection.Create(hpContentItemDto.Type);
                    }
                    else
                    {
                        targetContentItem = oldContentItem;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // An ArgumentOutOfRangeException from Create, such as for an unrecognized
                    // Type, is turned into the NotSupportedException below.
                    targetContentItem = null;
                }
                
                if (targetContentItem == null)
                {
                    // Throwing here stops the rebuild after ContentItems was cleared, so the
                    // collection then holds only the items processed before this one.
                    throw new NotSupportedException();
                }
                
                targetContentItem.FromDto(hpContentItemDto);
                ContentItems.Add(targetContentItem);
            }
        }

        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }

            base.AddChildContainers(children);
            // The content item collection is registered as a child after the base class's
            // children.
            children.Add(contentItems);
        }
    }
}
