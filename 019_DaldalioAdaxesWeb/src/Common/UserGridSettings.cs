using System.Xml.Serialization;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Grid settings.
    /// </summary>
    [XmlRoot("gridSettings")]
    public class UserGridSettings
    {
        private string viewName;
        private int pageSize;
        private string[] visibleColumnNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserGridSettings"/> class.
        /// </summary>
        public UserGridSettings() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserGridSettings"/> class.
        /// </summary>
        /// 
        /// <param name="viewName">Name of the view.</param>
        public UserGridSettings(string viewName)
        {
            // Only this constructor checks the name; the ViewName setter accepts null or empty
            // values.
            ExceptionHelper.ThrowIfNullOrEmpty(viewName, "viewName");
            this.viewName = viewName;
        }

        /// <summary>
        /// Gets or sets the name of the view.
        /// </summary>
        /// 
        /// <value>The name of the view.</value>
        [XmlAttribute("viewName")]
        public string ViewName
        {
            get
            {
                return viewName;
            }
            set
            {
                viewName = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// 
        /// <value>The size of the page.</value>
        [XmlAttribute("pageSize")]
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the visible columns.
        /// </summary>
        /// 
        /// <value>The visible columns.</value>
        [XmlElement("visibleColumn")]
        public string[] VisibleColumnNames
        {
            get
            {
                return visibleColumnNames;
            }
            set
            {
                visibleColumnNames = value;
            }
        }
    }
}
