/*
 * Holds seven plain get/set settings, each stored in its own private field with no checks or side
 * effects.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class GridFavoriteInfo
    {
        private string servicePath;
        private string serviceAddMethod;
        private string serviceRemoveMethod;
        private string onIconUrl;
        private string offIconUrl;

        /// <summary>
        /// Unit is a struct, so both sizes start as Unit.Empty until set; the string fields start
        /// as null.
        /// </summary>
        private Unit iconWidth;
        private Unit iconHeight;

        /// <summary>
        /// UrlProperty marks the value as a URL for ASP.NET markup, and the TypeConverter makes
        /// ServicePathConverter handle conversion of the value.
        /// </summary>
        [UrlProperty]
        [TypeConverter(typeof(ServicePathConverter))]
        public string ServicePath
        {
            get { return servicePath; }
            set { servicePath = value; }
        }

        public string ServiceAddMethod
        {
            get { return serviceAddMethod; }
            set { serviceAddMethod = value; }
        }

        public string ServiceRemoveMethod
        {
            get { return serviceRemoveMethod; }
            set { serviceRemoveMethod = value; }
        }

        /// <summary>
        /// Like ServicePath, this carries UrlProperty, but it has no type converter.
        /// </summary>
        [UrlProperty]
        public string OnIconUrl
        {
            get { return onIconUrl; }
            set { onIconUrl = value; }
        }

        [UrlProperty]
        public string OffIconUrl
        {
            get { return offIconUrl; }
            set { offIconUrl = value; }
        }

        public Unit IconWidth
        {
            get { return iconWidth; }
            set { iconWidth = value; }
        }

        public Unit IconHeight
        {
            get { return iconHeight; }
            set { iconHeight = value; }
        }
    }
}
