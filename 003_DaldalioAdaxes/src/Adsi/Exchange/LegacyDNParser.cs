using System;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Reads Exchange legacy distinguished names such as
    /// "/o=Org/ou=Exchange Administrative Group (FYDIBOHF23SPDLT)/cn=Configuration/cn=Servers/cn=EX01":
    /// a slash before each component, each component a key, an equals sign and a value.
    /// </summary>
    public static class LegacyDNParser
    {
        private const string OrganizationKey = "o";
        private const string AdministrativeGroupKey = "ou";
        private const string CommonNameKey = "cn";

        /// <summary>
        /// Splits a legacy DN into its organization, its administrative group and the value of its last
        /// common name (for a server DN, the server name).
        /// </summary>
        /// <returns>false if the string is not a legacy DN that starts with the organization and ends with a common name.</returns>
        public static bool TryParse(string legacyDN, out string organization, out string administrativeGroup, out string commonName)
        {
            organization = null;
            administrativeGroup = null;
            commonName = null;

            if (string.IsNullOrEmpty(legacyDN) || legacyDN[0] != '/')
            {
                return false;
            }

            string[] components = legacyDN.Substring(1).Split('/');
            for (int i = 0; i < components.Length; i++)
            {
                string key;
                string value;
                if (!TrySplitComponent(components[i], out key, out value))
                {
                    return false;
                }

                if (i == 0)
                {
                    if (!string.Equals(key, OrganizationKey, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    organization = value;
                }
                else if (administrativeGroup == null && string.Equals(key, AdministrativeGroupKey, StringComparison.OrdinalIgnoreCase))
                {
                    administrativeGroup = value;
                }
                else if (i == components.Length - 1 && string.Equals(key, CommonNameKey, StringComparison.OrdinalIgnoreCase))
                {
                    commonName = value;
                }
            }

            return commonName != null;
        }

        /// <summary>
        /// The value of the administrative group component ("ou=") of a legacy DN, or null if it has none.
        /// </summary>
        public static string GetAdministrativeGroupName(string legacyDN)
        {
            if (string.IsNullOrEmpty(legacyDN))
            {
                return null;
            }

            foreach (string component in legacyDN.Split('/'))
            {
                string key;
                string value;
                if (TrySplitComponent(component, out key, out value) &&
                    string.Equals(key, AdministrativeGroupKey, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Whether a name can stand as a common name in a legacy DN: printable ASCII without the
        /// component separators '/' and '='.
        /// </summary>
        public static bool IsValidLegacyCommonName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            foreach (char ch in name)
            {
                if (ch < 0x20 || ch > 0x7E || ch == '/' || ch == '=')
                {
                    return false;
                }
            }

            return true;
        }

        private static bool TrySplitComponent(string component, out string key, out string value)
        {
            int index = component.IndexOf('=');
            if (index <= 0)
            {
                key = null;
                value = null;
                return false;
            }

            key = component.Substring(0, index);
            value = component.Substring(index + 1);
            return true;
        }
    }
}
