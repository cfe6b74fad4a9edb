using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents a base home page content item.
    /// </summary>
    public abstract class HomePageContentItem
    {
        private readonly string id;
	    private readonly string title;
		private readonly bool enabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentItem"/>
        /// class with the specified id and visibility.
        /// </summary>
        protected HomePageContentItem(string id, string title, bool enabled)
        {
			this.id = id;
			this.title = title;
            this.enabled = enabled;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentItem"/>
        /// class with the specified home page content item.
        /// </summary>
        /// <param name="prototype">The home page content item from which to get initial values.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="prototype"/> argument is a null reference.
        /// </exception>
        protected HomePageContentItem(HomePageContentItem prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.id = prototype.id;
            this.title = prototype.title;
            this.enabled = prototype.enabled;
        }

        #region Public properties

        /// <summary>
        /// Gets the type of the home page content item.
        /// </summary>
        public abstract ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            get;
        }

        /// <summary>
        /// Gets the ID of the home page content item.
        /// </summary>
        public string Id
        {
			get { return this.id; }
        }

		/// <summary>
        /// Gets the title of the home page content item.
        /// </summary>
        public string Title
        {
			get { return this.title; }
        }

        /// <summary>
        /// Gets a value specifying whether the content item is visible.
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
        }
        #endregion Public properties
    }
}
