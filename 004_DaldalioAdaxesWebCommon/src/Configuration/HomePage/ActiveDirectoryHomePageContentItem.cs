using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents an Active Directory page content item.
    /// </summary>
    [Serializable]
    public class ActiveDirectoryHomePageContentItem : HomePageContentItem
    {
        private ReadOnlyCollection<ActiveDirectoryObjectItem> items;
        private Int32 pageSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveDirectoryHomePageContentItem"/> class with
        /// the specified  identifier, title, enabled state, items and page size.
        /// </summary>
        /// <param name="id">The identifier of the Active Directory page content item.</param>
        /// <param name="title">The title of the Active Directory page content item.</param>
        /// <param name="enabled">The enabled state of the Active Directory page content item.</param>
        /// <param name="items">The Active Directory items displayed by the page.</param>
        /// <param name="pageSize">The page size.</param>
        public ActiveDirectoryHomePageContentItem(String id, String title, Boolean enabled,
            ActiveDirectoryObjectItem[] items, Int32 pageSize)
            : base(id, title, enabled)
        {
            // A null array becomes an empty list, so Items is never null. The wrapper does not
            // copy the array, so later changes to the caller's array show through.
            this.items = new ReadOnlyCollection<ActiveDirectoryObjectItem>(items ?? new ActiveDirectoryObjectItem[0]);
            // Stored without range checks; zero or negative values pass through unchanged.
            this.pageSize = pageSize;
        }

        #region Public properties

        /// <summary>
        /// Gets the type of the Active Directory page content item.
        /// </summary>
        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.adxwh_AdObjectsPage; }
        }

        /// <summary>
        /// Gets the Active Directory items displayed by the page.
        /// </summary>
        public ReadOnlyCollection<ActiveDirectoryObjectItem> Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Gets the page size.
        /// </summary>
        public Int32 PageSize
        {
            get { return this.pageSize; }
        }

        #endregion Public properties
    }
}
