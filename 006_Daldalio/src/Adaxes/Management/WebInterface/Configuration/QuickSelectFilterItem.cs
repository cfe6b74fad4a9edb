/*
 * Holds one quick-select filter entry, made of an identifier, an enabled flag, a priority and an
 * in-more flag, and converts it to and from QuickSelectFilterItemDto. The entry is stored as XML
 * attributes. The enum identifier is written as its integer through ItemIdInternal, because ItemId
 * itself is excluded from XML. FromDto compares an incoming DTO with the default that has the same
 * Id and builds an item only when the two differ, so callers keep just the entries that were
 * changed.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using System.Linq;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Configuration
{
    public class QuickSelectFilterItem
    {
        public QuickSelectFilterItem()
        {
        }

        public QuickSelectFilterItem(QuickSelectQuickFilterItem itemId, bool enabled, int priority, bool inMore)
        {
            this.itemId = itemId;
            this.enabled = enabled;
            this.priority = priority;
            this.inMore = inMore;
        }

        /// <summary>
        /// Copies all four values from another item, so the new item can be changed without
        /// affecting the prototype; a null prototype throws ArgumentNullException.
        /// </summary>
        public QuickSelectFilterItem(QuickSelectFilterItem prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            itemId = prototype.ItemId;
            enabled = prototype.Enabled;
            priority = prototype.Priority;
            inMore = prototype.InMore;
        }

        private QuickSelectQuickFilterItem itemId;
        private bool enabled;
        private int priority;
        private bool inMore;

        [XmlIgnore]
        public QuickSelectQuickFilterItem ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        [XmlAttribute("priority")]
        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        [XmlAttribute("inMore")]
        public bool InMore
        {
            get { return inMore; }
            set { inMore = value; }
        }

        #region Serialization

        /// <summary>
        /// Stores the enum identifier as its underlying integer; on read, the integer is cast back
        /// to the enum as it is.
        /// </summary>
        [XmlAttribute("itemId")]
        public int ItemIdInternal
        {
            get { return (int)itemId; }
            set { itemId = (QuickSelectQuickFilterItem)value; }
        }

        #endregion

        public QuickSelectFilterItemDto ToDto()
        {
            return new QuickSelectFilterItemDto
            {
                Id = ItemId,
                Enabled = Enabled,
                Priority = Priority,
                InMore = InMore
            };
        }

        /// <summary>
        /// Returns null in two cases: no default shares the DTO's Id, or the DTO equals that
        /// default. Otherwise it returns a new item carrying the DTO's four values. defaultItems
        /// must not be null.
        /// </summary>
        public static QuickSelectFilterItem FromDto(QuickSelectFilterItemDto dto,
            QuickSelectFilterItemDto[] defaultItems)
        {
            QuickSelectFilterItemDto defaultItem = defaultItems.FirstOrDefault(item => dto.Id == item.Id);
            if (defaultItem == null)
            {
                return null;
            }

            // Equality here is the DTO type's own Equals, so an entry whose values all match its
            // default is treated as unchanged and produces null.
            if (defaultItem.Equals(dto))
            {
                return null;
            }

            return new QuickSelectFilterItem
            {
                ItemId = dto.Id, Enabled = dto.Enabled, Priority = dto.Priority, InMore = dto.InMore
            };
        }
    }
}
