/*
 * Chooses which directory property holds user images. LoadFrom returns the shared Default
 * ("thumbnailPhoto") unless the configuration is a WebInterfaceConfiguration with a custom image
 * property both enabled and named. Any other configuration gets the same Default instance.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class UserImagePropertySettings
    {
        public const string DefaultPropertyName = "thumbnailPhoto";

        public UserImagePropertySettings(string propertyName)
        {
            // The name is passed to ThrowIfNullOrEmpty before it is stored.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName);
            this.propertyName = propertyName;
        }

        public string PropertyName => propertyName;

        public static UserImagePropertySettings LoadFrom(WebInterfaceConfigurationBase configuration)
        {
            ExceptionHelper.ThrowIfNull(configuration);

            if (!(configuration is WebInterfaceConfiguration config))
            {
                return Default;
            }

            // An unset CustomPropertyEnabled counts as false. Even when it is enabled, a null or
            // empty CustomProperty falls back to Default.
            if (!config.UserImages.CustomPropertyEnabled.GetValueOrDefault() || string.IsNullOrEmpty(config.UserImages.CustomProperty))
            {
                return Default;
            }

            return new UserImagePropertySettings(config.UserImages.CustomProperty);
        }

        private readonly string propertyName;

        /// <summary>
        /// LoadFrom returns this single instance in every fallback case, so callers may receive the
        /// same object repeatedly.
        /// </summary>
        public static readonly UserImagePropertySettings Default = new UserImagePropertySettings(DefaultPropertyName);
    }
}
