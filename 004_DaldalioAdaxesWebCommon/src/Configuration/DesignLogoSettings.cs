/*
 * Holds whether the logo is enabled together with its image bytes. A null or empty array leaves
 * LogoBytes null, and the enabled flag is stored regardless of whether any bytes exist.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class DesignLogoSettings
    {
        private readonly bool logoEnabled;
        private readonly byte[] logoBytes;

        public DesignLogoSettings(bool logoEnabled, byte[] logoBytes)
        {
            this.logoEnabled = logoEnabled;
            if (logoBytes != null && logoBytes.Length != 0)
                this.logoBytes = logoBytes;
        }

        public bool LogoEnabled
        {
            get { return logoEnabled; }
        }

        public byte[] LogoBytes
        {
            get { return logoBytes; }
        }
    }
}
