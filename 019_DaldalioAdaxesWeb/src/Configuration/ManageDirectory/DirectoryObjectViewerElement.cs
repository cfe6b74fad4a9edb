using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
    /// <summary>
    /// A <see cref="ConfigurationElement"/> that configures the object viewer.
    /// </summary>
    public class DirectoryObjectViewerElement : DirectoryObjectControlElement
    {
        /// <summary>
        /// Configures the object details view.
        /// </summary>
        [ConfigurationProperty("detailsView")]
        public DirectoryObjectDetailsViewElement DetailsView
        {
            get
            {
                // The details view is the only setting this class adds to its base element.
                return (DirectoryObjectDetailsViewElement)this["detailsView"];
            }
            set
            {
                this["detailsView"] = value;
            }
        }
    }
}
