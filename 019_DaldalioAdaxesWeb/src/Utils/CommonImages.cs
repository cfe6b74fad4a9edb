using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// Represents information related to Adaxes images.
    /// </summary>
	internal static class CommonImages
	{
		#region Constants

        /// <summary>
        /// Specifies images folder path.
        /// </summary>
		public const string ImagesDirectoryPath = "~/Images/";

		/// <summary>
        /// Specifies folder with object type icons.
		/// </summary>
		public const string ObjectTypesIconsDirectoryPath = "~/Images/ObjectTypeIcons/";

		/// <summary>
        /// Specifies folder with info message icons.
		/// </summary>
		public const string InfoMessageIconsDirectoryPath = "~/Images/InfoMessageIcons/";

		/// <summary>
        /// Specifies small object type icon width.
		/// </summary>
		public const int ObjectTypeSmallIconWidth = 16;

		/// <summary>
        /// Specifies small object type icon height.
		/// </summary>
		public const int ObjectTypeSmallIconHeight = 16;

		/// <summary>
        /// Specifies big object type icon width.
		/// </summary>
		public const int ObjectTypeBigIconWith = 32;

		/// <summary>
        /// Specifies big object type icon height.
		/// </summary>
		public const int ObjectTypeBigIconHeight = 32;

		/// <summary>
        /// Specifies loading image file name.
		/// </summary>
		public const string LoadingImageFileName = "loading.gif";

		/// <summary>
        /// Specifies loading image height.
		/// </summary>
		public const int LoadingImageHeight = 18;

		/// <summary>
        /// Specifies loading image width.
		/// </summary>
		public const int LoadingImageWidth = 18;

		/// <summary>
        /// Specifies spacer image. It's used to format table.
		/// </summary>
		public const string SpacerImageFileName = "spacer.gif";

		/// <summary>
        /// Represents file name of big unregistered domain icon.
		/// </summary>
		public const string DomainBigUnregisteredIcon = "domain.big.unregistered.png";

		/// <summary>
        /// Represents file name of big unavailable domain icon.
		/// </summary>
		public const string DomainBigUnavailableIcon = "domain.big.unavailable.png";

		/// <summary>
        /// Represents file name of small unregistered domain icon.
		/// </summary>
		public const string DomainSmallUnregisteredIcon = "domain.small.unregistered.png";

		/// <summary>
        /// Represents file name of small unavailable domain icon.
		/// </summary>
		public const string DomainSmallUnavailableIcon = "domain.small.unavailable.png";

		/// <summary>
        /// Represents file name of small icon for unknown object type.
		/// </summary>
		public const string UnknownTypeSmallIcon = "unknown.small.png";

		/// <summary>
        /// Represents file name of small busy icon for unknown object type.
		/// </summary>
		public const string UnknownTypeSmallBusyIcon = "unknown.small.busy.png";

		/// <summary>
        /// Represents file name of big icon for unknown object type.
		/// </summary>
		public const string UnknownTypeBigIcon = "unknown.big.png";

		/// <summary>
        /// Represents file name of create icon for unknown object type.
		/// </summary>
		public const string UnknownTypeCreateIcon = "unknown.create.png";

		/// <summary>
        /// Represents file name of small icon for well-known security principal.
		/// </summary>
		public const string WkPrincipalSmallIcon = "wkprincipals.small.png";

		/// <summary>
        /// Represents file name of small icon for unavailable object.
		/// </summary>
		public const string UnavailableObjectSmallIcon = "object.unavailable.png";

		/// <summary>
        /// Represents file name of small icon for favorites container.
		/// </summary>
		public const string FavoritesContainerSmallIcon = "favoritefolder.small.png";

		/// <summary>
        /// Represents file name of small icon for favorites container (busy).
		/// </summary>
		public const string FavoritesContainerSmallBusyIcon = "favoritefolder.small.busy.png";

		/// <summary>
        /// Represents file name of small error icon.
		/// </summary>
		public const string ErrorSmallIcon = "error.small.png";

		/// <summary>
        /// Represents file name of big error icon.
		/// </summary>
		public const string ErrorBigIcon = "error.big.png";

		/// <summary>
        /// Represents file name of small Active Directory icon.
		/// </summary>
		public const string ActiveDirectorySmallIcon = "activedirectory.small.png";

		/// <summary>
        /// Represents file name of small business unit container icon.
		/// </summary>
		public const string BusinessUnitContainerSmallIcon = "businessunits.small.png";

		/// <summary>
        /// Represents file name of small business unit container busy icon.
		/// </summary>
		public const string BusinessUnitContainerSmallBusyIcon = "businessunits.small.busy.png";

		/// <summary>
        /// Represents file name of red delete icon.
		/// </summary>
		public const string DeleteRedIconFileName = "delete.red.png";

		/// <summary>
        /// Represents file name of black delete icon.
		/// </summary>
		public const string DeleteBlackIconFileName = "delete.black.png";

		/// <summary>
        /// Represents file name of the message type info big icon.
		/// </summary>
		public const string MessageTypeInfoBigIcon = "info.big.png";

		/// <summary>
        /// Represents file name of the message type info small icon.
		/// </summary>
		public const string MessageTypeInfoSmallIcon = "info.small.png";

		/// <summary>
        /// Represents file name of the message type warning big icon.
		/// </summary>
		public const string MessageTypeWarningBigIcon = "warning.big.png";

		/// <summary>
        /// Represents file name of the message type warning small icon.
		/// </summary>
		public const string MessageTypeWarningSmallIcon = "warning.small.png";

		/// <summary>
        /// Represents file name of the message type pending small icon.
		/// </summary>
		public const string MessageTypePendingSmallIcon = "pending.small.png";

		/// <summary>
        /// Represents file name of the message type triggered small icon.
		/// </summary>
		public const string MessageTypeTriggeredSmallIcon = "triggered.small.png";

		/// <summary>
        /// Represents file name of the plus icon.
		/// </summary>
		public const string PlusIcon = "plus.png";

		/// <summary>
        /// Represents file name of the minus icon.
		/// </summary>
		public const string MinusIcon = "minus.png";

		/// <summary>
        /// Represents file name of 'disabled' overlay icon.
		/// </summary>
		public const string OverlayDisabledIcon = "disabled.overlay.png";

		/// <summary>
        /// Represents file name of 'expired' overlay icon.
		/// </summary>
		public const string OverlayExpiredIcon = "expired.overlay.png";

		/// <summary>
        /// Represents file name of 'star' icon.
		/// </summary>
		public const string StarIcon = "star.png";

		/// <summary>
        /// Represents file name of 'active star' icon.
		/// </summary>
		public const string StarActiveIcon = "star.active.png";

		/// <summary>
        /// Represents file name of help tip icon.
		/// </summary>
		public const string HelpTip = "helptip.icon.png";

		/// <summary>
        /// Represents file name of tick icon.
		/// </summary>
		public const string TickIcon = "tick.icon.png";

        /// <summary>
        /// Represents the file name of tenant icon.
        /// </summary>
        public const string O365Tenant = "o365tenant.png";

        /// <summary>
        /// Specifies default user photo file name.
        /// </summary>
        public const string DefaultUserPhotoFileName = "unknown.photo.png";

		#endregion
		
        #region Images url generation

		/// <summary>
        /// Builds server url to get application image using specified file name.
		/// </summary>
        /// <param name="imageFileName">Image file name.</param>
        /// <returns>Server url to get image specified by file name.</returns>
		public static string BuildImageUrl(string imageFileName)
		{
			// The file name is not checked here, unlike the other builders. A null or empty name
			// yields just the "~/Images/" folder path.
			return ImagesDirectoryPath + imageFileName;
		}

		/// <summary>
        /// Builds server url to get object type icon using specified file name.
		/// </summary>
		/// <param name="iconFileName">Icon file name.</param>
		/// <returns>Server url to get the icon specified by file name.</returns>
		public static string BuildObjectTypeIconUrl(string iconFileName)
		{
            ExceptionHelper.ThrowIfNullOrEmpty(iconFileName, "iconFileName");
			// The result is an app-relative "~/" path. It must be resolved, for example with
			// ResolveUrl, before it can be sent to a browser.
			return ObjectTypesIconsDirectoryPath + iconFileName;
		}

		/// <summary>
        /// Builds url to get theme image by theme name and image name.
		/// </summary>
		/// <param name="theme">Theme name.</param>
		/// <param name="imageName">Image name.</param>
		/// <returns>Server url to get image.</returns>
		public static string BuildThemeImageUrl(string theme, string imageName)
		{
            ExceptionHelper.ThrowIfNullOrEmpty(theme, "theme");
            ExceptionHelper.ThrowIfNullOrEmpty(imageName, "imageName");
			// The theme and image names are joined without escaping. For example, ("Blue",
			// "a.png") gives "~/App_Themes/Blue/Images/a.png".
			return "~/App_Themes/" + theme + "/Images/" + imageName;
		}

		/// <summary>
        /// Builds server path to get URL to the message type icon.
		/// </summary>
		/// <param name="iconFileName">Name file of the icon.</param>
		/// <returns>Server URL corresponding to given file name.</returns>
		public static string BuildMessageTypeIconUrl(string iconFileName)
		{
            ExceptionHelper.ThrowIfNullOrEmpty(iconFileName, "iconFileName");
			// This returns an app-relative path under the info message icons folder.
			return InfoMessageIconsDirectoryPath + iconFileName;
		}

		#endregion
	}
}
