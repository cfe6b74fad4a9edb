using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents a business units page content item.
    /// </summary>
    [Serializable]
    public class BusinessUnitsHomePageContentItem : HomePageContentItem
    {
        /// <summary>
        /// Readonly and unchecked; zero or negative values are kept as given.
        /// </summary>
        private readonly int pageSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessUnitsHomePageContentItem"/>
        /// class with the specified identifier, title, enabled state and page size.
        /// </summary>
        /// <param name="id">The identifier of the business units page content item.</param>
        /// <param name="title">The title of the business units page content item.</param>
        /// <param name="enabled">The value specifying whether the business units page content item is enabled or not.</param>
        /// <param name="pageSize">The page size.</param>
        public BusinessUnitsHomePageContentItem(String id, String title, Boolean enabled, int pageSize)
            : base(id, title, enabled)
        {
            this.pageSize = pageSize;
        }

        #region Public properties

        /// <summary>
        /// Gets the type of the business units page content item.
        /// </summary>
        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.adxwh_BusinessUnitsPage; }
        }

        /// <summary>
        /// Gets the page size.
        /// </summary>
        public int PageSize
        {
            get { return this.pageSize; }
        }

        #endregion Public properties
    }
}
