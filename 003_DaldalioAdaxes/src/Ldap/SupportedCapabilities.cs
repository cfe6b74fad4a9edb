/*
 * OIDs a directory server lists in its root DSE supportedCapabilities attribute; finding one there
 * shows which Active Directory version or feature, such as application mode or partial secrets,
 * the server supports.
 */
namespace Daldalio.Adaxes.Ldap
{
    public static class SupportedCapabilities
    {
        public const string ActiveDirectory2000 = "1.2.840.113556.1.4.800";
        public const string ActiveDirectory2003 = "1.2.840.113556.1.4.1670";
        public const string SigningAndSealingOverNtlm = "1.2.840.113556.1.4.1791";
        public const string ActiveDirectoryApplicationMode = "1.2.840.113556.1.4.1851";
        public const string Unknown12840113556141880 = "1.2.840.113556.1.4.1880";
        public const string ActiveDirectory2008 = "1.2.840.113556.1.4.1935";
        public const string PartialSecrets = "1.2.840.113556.1.4.1920";
    }
}
