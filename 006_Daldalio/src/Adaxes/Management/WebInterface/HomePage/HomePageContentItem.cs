/*
 * Provides the abstract base for home page content items, a holder that maps items to XML
 * elements, and a collection of items. The base keeps a lazily created id, an enabled flag, a
 * title and column customization. Each subclass supplies ContentType and ToDto. The holder chooses
 * the element name from the concrete type. It captures any element it does not recognize into an
 * UnknownHomePageContentItem so that the element is written back on save. The collection keeps
 * items in a list, converts to and from holder arrays for serialization, reports each item as a
 * child container, and offers a factory that maps a content type to a new item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
    #region HomePageContentItem

    /// <summary>
    /// Basic class for home page content item.
    /// </summary>
    public abstract class HomePageContentItem : ConfigurationSettingsContainer
    {
        #region Constants

        /// <summary>
        /// Attribute names shared with code that reads item XML by name.
        /// </summary>
        internal const string IdAttrName = "id";
        internal const string EnabledAttrName = "enabled";
        internal const string TitleAttrName = "title";

        #endregion // Constants

        #region Methods

        #region Protected

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentItem"/> class.
        /// </summary>
        protected HomePageContentItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentItem"/> class.
        /// </summary>
        /// <param name="enabled">Enabled value.</param>
        /// <param name="title">Content item's title.</param>
        protected HomePageContentItem(bool enabled, string title)
        {
            // The id is left unset here and is generated on first read of IdInternal.
            this.enabled = enabled;
            this.title = title;
        }

        #endregion // Protected

        #region Public

        /// <summary>
        /// Gets the content type.
        /// </summary>
        /// <value>The content type.</value>
        public abstract HomePageContentType ContentType { get; }

        /// <summary>
        /// Creates dto for this item.
        /// </summary>
        public abstract HomePageContentItemDtoBase ToDto();

        /// <summary>
        /// Initializes this item properties from dto.
        /// </summary>
        public virtual void FromDto(HomePageContentItemDtoBase dto)
        {
            // Id is not taken from the DTO, so the item keeps its own identity.
            this.Enabled = dto.Enabled;
            this.Title = dto.Title;
            // When the DTO carries no column customization, the current customization is left
            // unchanged rather than reset.
            if (dto.ColumnsCustomization != null)
            {
                this.ColumnsCustomization ??= new ColumnSettingsCustomization();
                this.ColumnsCustomization.FromDto(dto.ColumnsCustomization);
            }
        }

        #endregion // Public

        #endregion // Methods

        #region Properties

        #region Public

        /// <summary>
        /// Reading Id goes through IdInternal, so it creates an id if none exists yet; the string
        /// is in hyphenated "D" form.
        /// </summary>
        public string Id
        {
            get { return this.IdInternal.ToString("D", System.Globalization.CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The node is enabled.
        /// </summary>
        [XmlAttribute(EnabledAttrName)]
        public virtual bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>
        /// Title.
        /// </summary>
        [XmlAttribute(TitleAttrName)]
        public virtual string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        #endregion // Public

        #region Internal

        /// <summary>
        /// The id is generated lazily. Because the XmlSerializer reads this property when saving,
        /// every saved item gets an id, and later loads keep that id.
        /// </summary>
        [XmlAttribute(IdAttrName)]
        public Guid IdInternal
        {
            get
            {
                if (!this.id.HasValue)
                {
                    this.id = Guid.NewGuid();
                }
                return this.id.Value;
            }
            set { this.id = value; }
        }

        #endregion // Internal

        /// <summary>
        /// Gets or sets columns preferences.
        /// </summary>
        /// <value>Column settings.</value>
        [XmlElement("columnsCustomization", Namespace = AdaxesXml.NamespaceUri)]
        public ColumnSettingsCustomization ColumnsCustomization
        {
            // Never returns null; the setter also replaces null with an empty customization.
            get { return this.columnsCustomization ?? new ColumnSettingsCustomization(); }
            set { this.columnsCustomization = value ?? new ColumnSettingsCustomization(); }
        }

        #endregion // Properties

        #region Fields

        private Guid? id;
        private bool enabled;
        private string title;

        private ColumnSettingsCustomization columnsCustomization = new ColumnSettingsCustomization();

        #endregion // Fields
    }

    #endregion // HomePageContentItem

    #region HomePageContentItemHolder

    /// <summary>
    /// Wraps one content item for XML. The element name selects the concrete type, and unknown
    /// elements are kept verbatim.
    /// </summary>
    public class HomePageContentItemHolder
    {
        #region Methods

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentItemHolder"/> class.
        /// </summary>
        public HomePageContentItemHolder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentItemHolder"/> class.
        /// </summary>
        /// <param name="contentItem">The content item.</param>
        public HomePageContentItemHolder(HomePageContentItem contentItem)
        {
            this.contentItem = contentItem
                ?? throw new ArgumentNullException(nameof(contentItem));
        }

        #endregion // Public

        #endregion // Methods

        #region Properties

        #region Public

        [XmlIgnore]
        public HomePageContentItem ContentItem { get { return this.contentItem; } }

        /// <summary>
        /// On read, the element name picks the subclass to create; on write, the item's runtime
        /// type picks the element name.
        /// </summary>
        [XmlElement("activeDirectoryItem", typeof(DirectoryHomePageContentItem))]
        [XmlElement("businessUnitsItem", typeof(BusinessUnitsHomePageContentItem))]
        [XmlElement("reportItem", typeof(ReportHomePageContentItem))]
        [XmlElement("managedDomainItem", typeof(ManagedDomainsHomePageContentItem))]
        [XmlElement("myTeamItem", typeof(MyTeamHomePageContentItem))]
        [XmlElement("myDepartmentItem", typeof(MyDepartmentHomePageContentItem))]
        [XmlElement("myManagedObjectsItem", typeof(MyManagedObjectsHomePageContentItem))]
        public HomePageContentItem SupportedContentItem
        {
            get
            {
                // Unknown items yield null here, so they are written only through UknownElements.
                if (contentItem is UnknownHomePageContentItem)
                    return null;

                return this.contentItem;
            }
            set
            {
                // A null value is ignored, so it never clears an item that is already held.
                if (value != null)
                {
                    this.contentItem = value;
                }
            }
        }

        [XmlAnyElement]
        public XmlElement[] UknownElements
        {
            get
            {
                var unknownContentItem = contentItem as UnknownHomePageContentItem;

                if (unknownContentItem != null)
                {
                    // Returns the element that the unknown item holds, so content from an
                    // unrecognized element is saved back as it was read.
                    return new[] { unknownContentItem.XmlElement };
                }

                return null;
            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    // Only the first unrecognized element becomes the item; any further ones are
                    // dropped.
                    this.contentItem = UnknownHomePageContentItem.Create(value[0]);
                }
            }
        }

        #endregion // Public

        #endregion // Properties

        #region Fields

        private HomePageContentItem contentItem;

        #endregion // Fields
    }

    #endregion // HomePageContentItemHolder

    #region HomePageContentItemsCollection

    /// <summary>
    /// Ordered list of content items that serializes through holder arrays and exposes its items as
    /// child containers.
    /// </summary>
    public class HomePageContentItemsCollection : ConfigurationSettingsContainer, System.Collections.IEnumerable
    {
        #region Methods

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentItemsCollection"/> class.
        /// </summary>
        public HomePageContentItemsCollection()
        {
        }

        public int Count
        {
            get
            {
                return this.container.Count;
            }
        }

        /// <summary>
        /// Null items are rejected, so ToItemHolders never passes null to the holder constructor.
        /// </summary>
        public void Add(HomePageContentItem itemArg)
        {
            if (itemArg == null)
                throw new ArgumentNullException(nameof(itemArg));

            this.container.Add(itemArg);
        }

        public void Clear()
        {
            this.container.Clear();
        }

        public HomePageContentItem GetItem(int indexArg)
        {
            // An out-of-range index raises a COM-style exception built from
            // InvalidArgumentErrorCode rather than ArgumentOutOfRangeException.
            if (indexArg < 0 || indexArg >= this.container.Count)
                throw new ComExceptionBuilder(InvalidArgumentErrorCode, null).CreateException();

            return this.container[indexArg];
        }

        public void Remove(int indexArg)
        {
            if (indexArg < 0 || indexArg >= this.container.Count)
                throw new ComExceptionBuilder(InvalidArgumentErrorCode, null).CreateException();

            this.container.RemoveAt(indexArg);
        }

        /// <summary>
        /// Returns a new empty item for each listed content type. Any other value, unknown items
        /// included, throws ArgumentOutOfRangeException.
        /// </summary>
        public static HomePageContentItem Create(HomePageContentType typeArg)
        {
            switch (typeArg)
            {
                case HomePageContentType.DirectoryObjects:
                    return new DirectoryHomePageContentItem();
                case HomePageContentType.BusinessUnits:
                    return new BusinessUnitsHomePageContentItem();
                case HomePageContentType.Report:
                    return new ReportHomePageContentItem();
                case HomePageContentType.ManagedDomains:
                    return new ManagedDomainsHomePageContentItem();
                case HomePageContentType.MyTeam:
                    return new MyTeamHomePageContentItem();
                case HomePageContentType.MyDepartment:
                    return new MyDepartmentHomePageContentItem();
                case HomePageContentType.MyManagedObjects:
                    return new MyManagedObjectsHomePageContentItem();
                default:
                    throw new ArgumentOutOfRangeException(nameof(typeArg));
            }
        }

        /// <summary>
        /// Produces one holder per item, in list order.
        /// </summary>
        internal HomePageContentItemHolder[] ToItemHolders()
        {
            return this.container.Select(x => new HomePageContentItemHolder(x)).ToArray();
        }

        internal void RestoreFromHolders(HomePageContentItemHolder[] holders)
        {
            // The list is cleared first, so a null array leaves the collection empty.
            this.container.Clear();

            if (holders == null)
                return;

            foreach (var holder in holders)
            {
                // Holders that are null or carry no item are skipped; for example, an array of
                // three holders with one empty gives two items.
                if (holder != null && holder.ContentItem != null)
                {
                    this.container.Add(holder.ContentItem);
                }
            }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Reports every item as a child, so processing that walks child containers reaches each
        /// item.
        /// </summary>
        protected override void AddChildContainers(System.Collections.Generic.IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
                throw new ArgumentNullException("children");

            base.AddChildContainers(children);

            foreach (var item in this.container)
            {
                children.Add(item);
            }
        }

        #endregion

        #endregion // Methods

        #region IEnumerable

        /// <summary>
        /// Enumerates the underlying list; adding or removing items during enumeration makes the
        /// enumerator throw.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.container.GetEnumerator();
        }

        #endregion // IEnumerable

        #region Constants

        private const int InvalidArgumentErrorCode = unchecked((int)0x80005008);

        #endregion // Constants

        #region Fields

        private readonly List<HomePageContentItem> container = new List<HomePageContentItem>();

        #endregion // Fields
    }

    #endregion // HomePageContentItemsCollection
}
