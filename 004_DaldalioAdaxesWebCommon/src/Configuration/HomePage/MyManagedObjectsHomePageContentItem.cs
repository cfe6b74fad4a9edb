using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents a my managed objects page content item.
    /// </summary>
    [Serializable]
    public class MyManagedObjectsHomePageContentItem : HomePageContentItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyManagedObjectsHomePageContentItem"/>
        /// class with the specified identifier, title and enabled state.
        /// </summary>
        /// <param name="id">The identifier of the my managed objects page content item.</param>
        /// <param name="title">The title of the my managed objects page content item.</param>
        /// <param name="enabled">The value specifying whether the my managed objects page content item is enabled or not.</param>
        public MyManagedObjectsHomePageContentItem(String id, String title, Boolean enabled)
            : base(id, title, enabled)
        {
        }

        #region Public properties

        /// <summary>
        /// Gets the type of the my managed objects page content item.
        /// </summary>
        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            // Fixed per type; this value identifies the item as the my managed objects content
            // when written back.
            get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.adxwh_MyManagedObjects; }
        }

        #endregion Public properties
    }
}
