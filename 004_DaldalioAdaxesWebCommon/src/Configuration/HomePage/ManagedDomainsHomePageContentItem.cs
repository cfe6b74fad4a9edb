using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents a managed domains page content item.
    /// </summary>
    [Serializable]
    public class ManagedDomainsHomePageContentItem : HomePageContentItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagedDomainsHomePageContentItem"/>
        /// class with the specified identifier, title and enabled state.
        /// </summary>
        /// <param name="id">The identifier of the managed domains page content item.</param>
        /// <param name="title">The title of the managed domains page content item.</param>
        /// <param name="enabled">The value specifying whether the managed domains page content item is enabled or not.</param>
        public ManagedDomainsHomePageContentItem(String id, String title, Boolean enabled)
            : base(id, title, enabled)
        {
        }

        #region Public properties

        /// <summary>
        /// Gets the type of the managed domains page content item.
        /// </summary>
        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            // Fixed per type; the converter presumably picks this subclass from the stored content
            // type, so the two must stay in step.
            get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.adxwh_AdaxesManagedDomains; }
        }

        #endregion Public properties
    }
}
