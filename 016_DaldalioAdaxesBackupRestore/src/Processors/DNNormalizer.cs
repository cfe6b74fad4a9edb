using System.Text.RegularExpressions;

using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// Provides functionality for conversion of DNs of conflict (CNF) objects into normal DNs.
    /// </summary>
    /// <remarks>
    /// Replaces the "\0ACNF:" characters in the CNF object pattern
    /// with ":CNF:" string and truncates RDN values that are longer
    /// than the maximum name attribute length.
    /// </remarks>
    internal static class DNNormalizer
    {
        /// <summary>
        /// Returns true only for a valid DN containing the escaped CNF marker; otherwise the output
        /// equals the input.
        /// </summary>
        public static bool Normalize(string value, out string normalizedValue)
        {
            normalizedValue = value;

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            if (!cnfObjectPattern.IsMatch(value) || !DN.IsValid(value))
            {
                return false;
            }

            // The marker is replaced before parsing so the converted DN is built from the plain
            // ":CNF:" form.
            DN dn = new DN(cnfObjectPattern.Replace(value, cnfObjectReplacement));
            DN normalizedDN = new DN();

            foreach (Rdn rdn in dn.Rdns)
            {
                Rdn normalizedRdn = rdn;
                string nameAttributeValue = rdn.Value;

                // An RDN value of 70 characters is cut to its first 64.
                if (nameAttributeValue.Length > nameAttributeMaxLength)
                {
                    string truncatedNameAttributeValue = nameAttributeValue.Substring(0, nameAttributeMaxLength);
                    normalizedRdn = new Rdn(rdn.Type, truncatedNameAttributeValue);
                }

                // RDNs are read from leaf to root, so each is added as a parent of those already
                // added.
                normalizedDN.AddParent(normalizedRdn);
            }

            normalizedValue = normalizedDN.ToString();

            return true;
        }

        private const string cnfObjectReplacement = ":CNF:";
        private const int nameAttributeMaxLength = 64;

        static readonly Regex cnfObjectPattern = new Regex(@"\\0ACNF:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }
}
