/*
 * Settings for user images in browsing lists: a switch for showing them in the grid, a switch with
 * the name of a custom image property, and an image size. The size is not a constructor argument;
 * it is always set to 32 by 32 from the two internal constants.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class BrowsingUserImagesSettings
    {
        /// <summary>
        /// These are internal, so the rest of the assembly can use them.
        /// </summary>
        internal const int ImageWidthDefaultValue = 32;
        internal const int ImageHeightDefaultValue = 32;

        private readonly bool displayInGridEnabled;
        /// <summary>
        /// This field is not readonly, but only the constructor assigns it.
        /// </summary>
        private Size imageSize;
        private bool customUserImagePropertyEnabled;
        private string customUserImageProperty;

        public BrowsingUserImagesSettings(
            bool displayInGridEnabled,
            bool customUserImagePropertyEnabled,
            string customUserImageProperty)
        {
            this.displayInGridEnabled = displayInGridEnabled;

            // The size is fixed here rather than passed in, so every instance reports 32 by 32.
            imageSize = new Size(ImageWidthDefaultValue, ImageHeightDefaultValue);

            this.customUserImagePropertyEnabled = customUserImagePropertyEnabled;
            this.customUserImageProperty = customUserImageProperty;
        }

        public bool DisplayInGridEnabled
        {
            get { return displayInGridEnabled; }
        }

        public Size ImageSize
        {
            get { return imageSize; }
        }

        public bool CustomUserImagePropertyEnabled
        {
            get { return customUserImagePropertyEnabled; }
        }

        public string CustomUserImageProperty
        {
            get { return customUserImageProperty; }
        }
    }
}
