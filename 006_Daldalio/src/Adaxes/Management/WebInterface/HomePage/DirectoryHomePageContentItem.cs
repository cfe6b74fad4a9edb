using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
    #region DirectoryHomePageContentItem

    /// <summary>
    /// Home page content item for directory branch.
    /// </summary>
    public class DirectoryHomePageContentItem : HomePageContentItem
    {
        #region Methods

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryHomePageContentItem"/> class.
        /// </summary>
        public DirectoryHomePageContentItem()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryHomePageContentItem"/> class.
        /// </summary>
        /// <param name="enabled">Enabled value.</param>
        /// <param name="title">Content item's title.</param>
        /// <param name="pageSize">Config page size.</param>
        public DirectoryHomePageContentItem(bool enabled, string title, int pageSize)
            : base(enabled, title)
        {
            this.pageSize = pageSize;
        }

        #endregion

        #region HomePageContentItem members

        /// <summary>
        /// Creates dto for this item.
        /// </summary>
        public override HomePageContentItemDtoBase ToDto()
        {
            // The DTO array is sized from Count and filled by index, so its order matches the
            // order of the stored items.
            int count = this.Items.Count;
            DirectoryObjectItemDto[] itemDtos = new DirectoryObjectItemDto[count];

            for (int i = 0; i < count; ++i)
            {
                DirectoryObjectItem item = this.Items.GetItem(i);
                itemDtos[i] = new DirectoryObjectItemDto()
                {
                    ObjectReference = item.ObjectReference?.ToDto(),
                    Scope = item.Scope,
                };
            }

            var ret = new DirectoryHomePageContentItemDto
            {
                Id = this.Id,
                Title = this.Title,
                Enabled = this.Enabled,
                Items = itemDtos,
                PageSize = this.PageSize,
                ColumnsCustomization = this.ColumnsCustomization.ToDto(),
            };
            return ret;
        }

        /// <summary>
        /// Initializes this item properties from dto.
        /// </summary>
        public override void FromDto(HomePageContentItemDtoBase dto)
        {
            base.FromDto(dto);
            var itemDto = (DirectoryHomePageContentItemDto)dto;
            this.PageSize = itemDto.PageSize;
            // A null Items array keeps the current items unchanged. An empty array clears them
            // all.
            if (itemDto.Items != null)
            {
                this.Items.Clear();
                foreach (var item in itemDto.Items)
                {
                    var obj = this.Items.Create();
                    // A fresh reference is built for each entry that has one, so the items never
                    // share reference objects with the DTO.
                    Adaxes.Adsi.AdmObjectReference reference = null;
                    if (item.ObjectReference != null)
                    {
                        reference = new Adaxes.Adsi.AdmObjectReference();
                        reference.FromDto(item.ObjectReference);
                    }
                    obj.ObjectReference = reference;
                    obj.Scope = item.Scope;
                    this.Items.Add(obj);
                }
            }
        }

        #endregion // HomePageContentItem members

        #region Protected

        protected override void AddChildContainers(System.Collections.Generic.IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
                throw new ArgumentNullException(nameof(children));

            base.AddChildContainers(children);
            // Registers the items collection as a child container so that processing which walks
            // the children reaches the items as well.
            children.Add(this.items);
        }

        #endregion

        #endregion // Methods

        #region Properties

        #region Public

        /// <summary>
        /// Gets or sets root objects settings collection.
        /// </summary>
        [XmlArray("items", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(DirectoryObjectItem))]
        public DirectoryObjectItemsCollection Items
        {
            get { return this.items; }
            // Null is replaced with an empty collection, so Items is never null and
            // AddChildContainers never adds null.
            set { this.items = value ?? new DirectoryObjectItemsCollection(); }
        }

        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        [XmlAttribute("pageSize")]
        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        #region HomePageContentItem Members

        /// <summary>
        /// Gets the content type.
        /// </summary>
        /// <value>The content type.</value>
        public override HomePageContentType ContentType
        {
            get
            {
                return HomePageContentType.DirectoryObjects;
            }
        }

        #endregion // HomePageContentItem members

        #endregion // Public

        #endregion // Properties

        #region Fields

        private int pageSize;
        private DirectoryObjectItemsCollection items = new DirectoryObjectItemsCollection();

        #endregion // Fields
    }

    #endregion // DirectoryHomePageContentItem
}
