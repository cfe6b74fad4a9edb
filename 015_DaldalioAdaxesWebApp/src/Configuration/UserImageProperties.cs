/*
 * Decides which directory property holds a user's image. The settings come either from a
 * WebInterfaceConfiguration's UserImages or, for any other configuration type or the internal
 * constructor, from values built here. UserImagePropertyName reads only the custom-property flag
 * and name from them.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.App.Configuration
{
	public class UserImageProperties
	{
		public const string DefaultPropertyName = "thumbnailPhoto";
		readonly Models.WebApp.WebInterfaceConfiguration.Browsing.UserImagesSettingsDto userImagesSettings;

		public UserImageProperties(Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfigurationBase configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			// The as-cast yields null for every other configuration type, which sends it down the
			// all-disabled branch.
			var ssConfiguration = configuration as WebInterfaceConfiguration;
			if (ssConfiguration == null)
			{
				//Set value as false for HelpDesk or SelfService or TelephoneDirectory
				this.userImagesSettings = new Models.WebApp.WebInterfaceConfiguration.Browsing.UserImagesSettingsDto()
				{
					DisplayInLists = false,
					CustomPropertyEnabled = false,
					CustomProperty = null
				};
				return;
			}

			this.userImagesSettings = ssConfiguration.UserImages;
		}

		/// <summary>
		/// Builds the settings directly from the three values, without any configuration object.
		/// </summary>
		internal UserImageProperties(bool displayInGridEnabled, bool customUserImagePropertyEnabled, string customUserImageProperty)
		{
			this.userImagesSettings = new Models.WebApp.WebInterfaceConfiguration.Browsing.UserImagesSettingsDto()
			{
				DisplayInLists = displayInGridEnabled,
				CustomPropertyEnabled = customUserImagePropertyEnabled,
				CustomProperty = customUserImageProperty
			};
		}

		public string UserImagePropertyName
		{
			get
			{
				string imagePropertyName = DefaultPropertyName;
				// CustomPropertyEnabled is nullable, and null, false or an empty name all keep the
				// default. For example, true with "jpegPhoto" yields "jpegPhoto", while true with
				// "" yields "thumbnailPhoto".
				if (userImagesSettings.CustomPropertyEnabled != null)
				{
					if ((bool)userImagesSettings.CustomPropertyEnabled && !String.IsNullOrEmpty(userImagesSettings.CustomProperty))
					{
						imagePropertyName = userImagesSettings.CustomProperty;
					}
				}
				return imagePropertyName;
			}
		}
	}
}
