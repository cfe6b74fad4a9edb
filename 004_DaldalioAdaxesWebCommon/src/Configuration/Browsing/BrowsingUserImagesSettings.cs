using System.Drawing;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Defines browsing user images settings.
	/// </summary>
	public class BrowsingUserImagesSettings
	{
		/// <summary>
		/// Default edge length in pixels of a user picture; the constructor always uses these, so
		/// every instance has a 32 by 32 image size.
		/// </summary>
		internal const int ImageWidthDefaultValue = 32;
		internal const int ImageHeightDefaultValue = 32;

		private readonly bool displayInGridEnabled;
		/// <summary>
		/// Unlike displayInGridEnabled these fields are not readonly, yet nothing in this class
		/// writes them after construction.
		/// </summary>
		private bool customUserImagePropertyEnabled;
		private string customUserImageProperty;
		private Size imageSize;

		/// <summary>
		/// Initializes a new instance of the <see cref="BrowsingUserImagesSettings"/> class.
		/// </summary>
		/// <param name="displayInGridEnabled">Indicates whether user images are displayed in browse grid.</param>
		/// <param name="customUserImagePropertyEnabled">Indicates whether custom user image property is enabled in user image settings.</param>
		/// <param name="customUserImageProperty">The custom user image property.</param>		
		public BrowsingUserImagesSettings(bool displayInGridEnabled, bool customUserImagePropertyEnabled,
			string customUserImageProperty)
		{
			this.displayInGridEnabled = displayInGridEnabled;
			// Image size is not a constructor argument; it is always the default 32 x 32 no matter
			// which settings are passed in.
			this.imageSize = new Size(ImageWidthDefaultValue, ImageHeightDefaultValue);
			this.customUserImagePropertyEnabled = customUserImagePropertyEnabled;
			// Stored as given without any check, so it may be null or empty even when
			// customUserImagePropertyEnabled is true.
			this.customUserImageProperty = customUserImageProperty;
		}

		/// <summary>
		/// Gets a value indicating whether user images are displayed in browse grid.
		/// </summary>
		/// <value>
		/// <c>true</c> if user images are displayed in browse grid; otherwise, <c>false</c>.
		/// </value>
		public bool DisplayInGridEnabled
		{
			get
			{
				return displayInGridEnabled;
			}
		}

		/// <summary>
		/// Gets the size of the image.
		/// </summary>
		public Size ImageSize
		{
			get
			{
				return imageSize;
			}
		}

		/// <summary>
		/// Gets a value indicating whether custom user image property is enabled in user image settings.
		/// </summary>
		public bool CustomUserImagePropertyEnabled
		{
			get
			{
				return customUserImagePropertyEnabled;
			}
		}

		/// <summary>
		/// Gets the custom user image property.
		/// </summary>
		public string CustomUserImageProperty
		{
			get
			{
				return customUserImageProperty;
			}
		}
	}
}
