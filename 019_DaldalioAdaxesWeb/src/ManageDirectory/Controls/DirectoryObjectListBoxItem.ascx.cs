namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
    /// <summary>
    /// Represents an item in a directory objects list Box
    /// </summary>
    public class DirectoryObjectListBoxItem : Web.Common.Controls.ListBoxItem
    {
        /// <summary>
        /// Extension to name of the directory object
        /// </summary>
        private string nameExtension;

        /// <summary>
        /// The URL to navigate to when the list item is clicked
        /// </summary>
        private string navigateUrl;

        /// <summary>
        /// List item's description tooltip text
        /// </summary>
        private string nameExtensionToolTip;

        /// <summary>
        /// Extension to name of the directory object
        /// </summary>
        public string NameExtension
        {
            get
            {
                // Returns null until a value is assigned; the item does not supply a default
                // extension.
                return nameExtension;
            }
            set
            {
                // Stored as given; null and empty strings are kept unchanged.
                nameExtension = value;
            }
        }

        /// <summary>
        /// The URL to navigate to when the list item is clicked
        /// </summary>
        public string NavigateUrl
        {
            get
            {
                // Null until set; the item does not check or alter the URL.
                return navigateUrl;
            }
            set
            {
                navigateUrl = value;
            }
        }

        /// <summary>
        /// List item's description tooltip text
        /// </summary>
        public string NameExtensionToolTip
        {
            get
            {
                // Null until set, just like the extension it describes.
                return nameExtensionToolTip;
            }
            set
            {
                nameExtensionToolTip = value;
            }
        }
    }
}
