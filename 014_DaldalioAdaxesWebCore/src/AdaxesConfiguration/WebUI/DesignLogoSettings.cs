#region

using System;

#endregion

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates webworkspace  logo settings for designing the web site.
    /// </summary>
    [Serializable]
    public class DesignLogoSettings
    {
        private readonly bool logoEnabled;
        /// <summary>
        /// Null when no image was supplied or the supplied array was empty. It may be null even
        /// while LogoEnabled is true.
        /// </summary>
        private readonly byte[] logoBytes;

        public DesignLogoSettings(bool logoEnabled, byte[] logoBytes)
        {
            this.logoEnabled = logoEnabled;

            // An empty array is treated the same as null, so LogoBytes is never an empty array.
            if (logoBytes is { Length: > 0})
            {
                this.logoBytes = logoBytes;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the logo on the webworkspace  should be visible or not.
        /// </summary>
        public bool LogoEnabled => logoEnabled;

        /// <summary>
        /// Serialized data of logo custom image.
        /// </summary>
        public byte[] LogoBytes => logoBytes;
    }
}
