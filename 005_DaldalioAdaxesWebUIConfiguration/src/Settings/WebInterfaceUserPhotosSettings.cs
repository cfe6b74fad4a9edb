using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Gathers the configuration of user photos
    /// of the web interface
    /// </summary>
    internal class WebInterfaceUserPhotosSettings : 
        WebInterfaceSettingsImpl
    {
        private UserPhotosElement userPhotosElement;

        #region Properties

        /// <summary>
        /// Indicates whether user photos
        /// should be enabled
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
            }
        }
        private bool enabled;

        /// <summary>
        /// Creates new instance of use photos settings
        /// </summary>
        /// <param name="configurationType">configuration type</param>
        public WebInterfaceUserPhotosSettings(string configurationType)
            : base(configurationType)
        { }

        /// <summary>
        /// Gets or sets width of user photos
        /// </summary>
        public int Width
        {
            get { return width; }
            set
            {
                width = value;
            }
        }
        private int width;

        /// <summary>
        /// Gets or sets height of user photos
        /// </summary>
        public int Height
        {
            get { return height; }
            set
            {
                height = value;
            }
        }
        private int height;

        #endregion

        /// <summary>
        /// Gets or sets configuration element
        /// to store the settings to
        /// </summary>
        public override object ConfigurationObject
        {
            get
            {
                return userPhotosElement;
            }
            set
            {
                userPhotosElement = value as UserPhotosElement;
                if (userPhotosElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(UserPhotosElement));
            }
        }

        /// <summary>
        /// Gets or sets default configuration element
        /// where default settings should be stored
        /// </summary>
        public override object DefaultConfigurationObject 
        {
            set
            {
                ExceptionThrowHelper.ThrowIfFailedToCastConfigElement(
                    value, 
                    typeof(UserPhotosElement));

                base.DefaultConfigurationObject = value;
            }
        }

        /// <summary>
        /// Check if the settings has been changed
        /// </summary>
        /// <returns>true if settings was changed</returns>
        public override bool IsModified()
        {
            // The element must have been set through ConfigurationObject before the check, Load or
            // Save.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(userPhotosElement);

            // Width and height count only while photos are enabled. Example: stored Enabled=false,
            // Width=100; local enabled=false, width=200 gives false.
            return 
                userPhotosElement.Enabled != enabled ||
                (
                  enabled &&
                  (
                    userPhotosElement.Width != width ||
                    userPhotosElement.Height != height
                  )
                );
        }

        /// <summary>
        /// Get settings from the configuration object
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(userPhotosElement);
            
            enabled = userPhotosElement.Enabled;
            width = userPhotosElement.Width;
            height = userPhotosElement.Height;
        }

        /// <summary>
        /// Save settings to the configuration object
        /// </summary>
        public override void Save()
        {
            // All three values are written even when photos are disabled, so sizes that IsModified
            // ignores still replace the stored ones.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(userPhotosElement);

            userPhotosElement.Enabled = enabled;
            // Width and height are not range-checked here; zero or negative values are stored as
            // given.
            userPhotosElement.Width = width;
            userPhotosElement.Height = height;
        }

        /// <summary>
        /// Copy settings to another instance
        /// </summary>
        /// <param name="copy">an object to copy settings to</param>
        public override void CopyTo(object copy)
        {
            WebInterfaceUserPhotosSettings copySettings =
                copy as WebInterfaceUserPhotosSettings;

            // A copy of a different type is ignored.
            if (copySettings == null)
                return;

            copySettings.Enabled = this.enabled;
            copySettings.Width = this.width;
            copySettings.Height = this.height;
        }
    }
}
