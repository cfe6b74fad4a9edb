/*
 * Carries a location name, a nullable sign-in-blocked flag and an array of license modifications;
 * the class is marked obsolete.
 */
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    [Obsolete]
    public class M365PropertiesModificationLegacyDto
    {
        public string LocationName { get; set; }

        public bool? SignInBlocked { get; set; }

        public M365LicenseModificationLegacy[] LicenseModifications { get; set; }
    }
}
