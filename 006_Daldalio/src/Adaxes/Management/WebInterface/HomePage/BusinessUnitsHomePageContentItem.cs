using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
    #region BusinessUnitsHomePageContentItem

    /// <summary>
    /// Home page content item for business unit grid.
    /// </summary>
    public class BusinessUnitsHomePageContentItem : HomePageContentItem
    {
        #region Methods

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessUnitsHomePageContentItem"/> class.
        /// </summary>
        public BusinessUnitsHomePageContentItem()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessUnitsHomePageContentItem"/> class.
        /// </summary>
        /// <param name="enabled">Enabled value.</param>
        /// <param name="title">Content item's title.</param>
        public BusinessUnitsHomePageContentItem(bool enabled, string title)
            : base(enabled, title)
        {
        }

        #endregion // Public

        #endregion // Methods

        #region Methods

        #region Public

        #region HomePageContentItem Members

        /// <summary>
        /// Creates dto for this item.
        /// </summary>
        public override HomePageContentItemDtoBase ToDto()
        {
            // The item list is not part of this DTO; only the page size and column customization
            // are added to the common fields.
            var ret = new BusinessUnitsHomePageContentItemDto
            {
                Id = this.Id,
                Title = this.Title,
                Enabled = this.Enabled,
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
            // The base call restores the enabled flag, title and column customization first. A DTO
            // of any other type makes the cast below throw InvalidCastException.
            base.FromDto(dto);
            var itemDto = (BusinessUnitsHomePageContentItemDto)dto;
            // ColumnsCustomization is already handled in the base, so only the page size is left
            // to copy here.
            this.PageSize = itemDto.PageSize;
        }

        #endregion

        #endregion // Public

        #endregion // Methods

        #region Properties

        #region Public

        #region HomePageContentItem Members

        /// <summary>
        /// Gets the content type.
        /// </summary>
        /// <value>The content type.</value>
        public override HomePageContentType ContentType
        {
            get
            {
                return HomePageContentType.BusinessUnits;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        [XmlAttribute("pageSize")]
        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        #endregion // Public

        #endregion // Properties

        #region Fields

        /// <summary>
        /// The field defaults to zero until it is set or read from the "pageSize" attribute; no
        /// range is enforced here.
        /// </summary>
        private int pageSize;

        #endregion // Fields
    }

    #endregion // BusinessUnitsHomePageContentItem
}
