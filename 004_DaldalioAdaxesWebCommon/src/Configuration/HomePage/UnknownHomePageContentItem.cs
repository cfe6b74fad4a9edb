using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents an unknown home page content item.
    /// </summary>
    [Serializable]
    public class UnknownHomePageContentItem : HomePageContentItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownHomePageContentItem"/>
        /// class with the specified identifier, title and enabled state.
        /// </summary>
        /// <param name="id">The identifier of the unknown page content item.</param>
        /// <param name="title">The title of the unknown page content item.</param>
        /// <param name="enabled">The value specifying whether the unknown page content item is enabled or not.</param>
        public UnknownHomePageContentItem(String id, String title, Boolean enabled)
            : base(id, title, enabled)
        {
        }

        #region Public properties

        /// <summary>
        /// Gets the type of the unknown page content item.
        /// </summary>
        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            // Used for content types with no dedicated subclass; carries only id, title and
            // enabled state, so any type-specific data is not kept.
            get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.adxwh_Unknown; }
        }

        #endregion Public properties
    }
}
