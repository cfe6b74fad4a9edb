namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System.ComponentModel;
    using Daldalio.Adaxes.Web.UI.Core;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The favorite information container class.
    /// </summary>
    public class GridFavoriteInfo
    {
        /// <summary>
        /// Path to the service.
        /// </summary>
        private string servicePath;

        /// <summary>
        /// Value where to keep the name of the ADD service method.
        /// </summary>
        private string serviceAddMethod;

        /// <summary>
        /// Value where to keep the name of the REMOVE service method.
        /// </summary>
        private string serviceRemoveMethod;

        /// <summary>
        /// Rating icon when the service is favorite.
        /// </summary>
        private string onIconUrl;

        /// <summary>
        /// Rating icon when the service is not favorite.
        /// </summary>
        private string offIconUrl;

        /// <summary>
        /// Width of the icon.
        /// </summary>
        private Unit iconWidth;

        /// <summary>
        /// Height of the icon.
        /// </summary>
        private Unit iconHeight;

        /// <summary>
        /// Gets or sets the path to the service.
        /// </summary>
        /// <value>The path to the service.</value>
        [TypeConverter(typeof(ServicePathConverter))]
        [UrlProperty]
        public string ServicePath
        {
            // The type converter and UrlProperty attributes affect only design-time and markup
            // handling; the stored value is not resolved here.
            get { return servicePath; }
            set { servicePath = value; }
        }

        /// <summary>
        /// Gets or sets the name of the ADD service method.
        /// </summary>
        /// <value>The name of the ADD service method.</value>
        public string ServiceAddMethod
        {
            get { return this.serviceAddMethod; }
            set { this.serviceAddMethod = value; }
        }

        /// <summary>
        /// Gets or sets the name of the REMOVE service method.
        /// </summary>
        /// <value>The name of the REMOVE service method.</value>
        public string ServiceRemoveMethod
        {
            get { return this.serviceRemoveMethod; }
            set { this.serviceRemoveMethod = value; }
        }

        /// <summary>
        /// Gets or sets the URL for the rating icon when the object is a favorite.
        /// </summary>
        /// <value>The URL for the rating icon when the object is a favorite.</value>
        [UrlProperty]
        public string OnIconUrl
        {
            get
            {
                return onIconUrl;
            }
            set
            {
                this.onIconUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL for the rating icon when the object is not a favorite.
        /// </summary>
        /// <value>The URL for the rating icon when the object is not a favorite.</value>
        [UrlProperty]
        public string OffIconUrl
        {
            get
            {
                return offIconUrl;
            }
            set
            {
                this.offIconUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets width of the icon.
        /// </summary>
        /// <value>The width of the icon.</value>
        public Unit IconWidth
        {
            // The icon size is a Unit, so it can be given in pixels, percentages or other CSS
            // units; the default Unit is empty.
            get
            {
                return this.iconWidth;
            }
            set
            {
                this.iconWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets height of the icon.
        /// </summary>
        /// <value>The height of the icon.</value>
        public Unit IconHeight
        {
            get
            {
                return this.iconHeight;
            }
            set
            {
                this.iconHeight = value;
            }
        }
    }
}
