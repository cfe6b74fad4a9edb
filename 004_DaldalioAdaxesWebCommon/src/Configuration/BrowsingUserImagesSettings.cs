/*
 * Holds serializable settings for user images in browsing grids: whether to show them, the image
 * size, and an optional custom property to read the image from. The first constructor takes a
 * nullable width and height and fills gaps with 32. The second, used by Json.NET, takes a ready
 * Size so deserialized values are restored without defaults.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[Serializable]
	public class BrowsingUserImagesSettings
	{
		private const int ImageWidthDefaultValue = 32;
		private const int ImageHeightDefaultValue = 32;

		private readonly bool displayInGridEnabled;
		/// <summary>
		/// These fields are not readonly, but only the constructors assign them.
		/// </summary>
		private bool customUserImagePropertyEnabled;
		private string customUserImageProperty;
		private Size imageSize;

		public BrowsingUserImagesSettings(bool displayInGridEnabled, int? imageWidth, int? imageHeight, bool customUserImagePropertyEnabled, string customUserImageProperty)
		{
			this.displayInGridEnabled = displayInGridEnabled;
			// Each dimension defaults on its own. For example, width null and height 48 give a
			// size of 32 by 48.
			this.imageSize = new Size(imageWidth ?? ImageWidthDefaultValue, imageHeight ?? ImageHeightDefaultValue);
			this.customUserImagePropertyEnabled = customUserImagePropertyEnabled;
			this.customUserImageProperty = customUserImageProperty;
		}

        /// <summary>
        /// Json.NET matches these parameter names to the serialized properties, so ImageSize comes
        /// back exactly as written.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public BrowsingUserImagesSettings(bool displayInGridEnabled, Size imageSize, bool customUserImagePropertyEnabled, string customUserImageProperty)
        {
            this.displayInGridEnabled = displayInGridEnabled;
            this.imageSize = imageSize ;
            this.customUserImagePropertyEnabled = customUserImagePropertyEnabled;
            this.customUserImageProperty = customUserImageProperty;
        }

		public bool DisplayInGridEnabled { get { return displayInGridEnabled; } }
		public Size ImageSize { get { return imageSize; } }
		public bool CustomUserImagePropertyEnabled { get { return customUserImagePropertyEnabled; } }
		public string CustomUserImageProperty { get { return customUserImageProperty; } }
	}
}
