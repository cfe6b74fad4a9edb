/*
 * Abstract base for home page content items, holding an id, a title and an enabled flag. Each
 * subclass returns a fixed ContentType, and the JSON converter uses that value to choose the
 * concrete class.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    public abstract class HomePageContentItem
    {
        private readonly string id;
        private readonly string title;
        private readonly bool enabled;

        #region Properties

        /// <summary>
        /// Each subclass returns a constant. HomePageContentItemJsonConverter maps these values
        /// back to classes.
        /// </summary>
        public abstract ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            get;
        }

        public string Id => id;

        public string Title => title;

        public bool Enabled => enabled;

        #endregion
        protected HomePageContentItem(string id, string title, bool enabled)
        {
            this.id = id;
            this.title = title;
            this.enabled = enabled;
        }

        /// <summary>
        /// Copy constructor for subclasses. It throws on a null prototype before reading any field.
        /// </summary>
        protected HomePageContentItem(HomePageContentItem prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            id = prototype.id;
            title = prototype.title;
            enabled = prototype.enabled;
        }
    }
}
