namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// Numbers mirror the Win32 EXTENDED_NAME_FORMAT values; the gaps at 4, 5 and 11 are
    /// intentional, so do not renumber to close them.
    /// </summary>
    enum ExtendedNameFormat
    {
        Unknown         = 0,
        FullyQualifiedDN = 1, // AD   W2K
        SamCompatible   = 2, // AD   NT4
        Display         = 3, // AD       Display name
        UniqueId        = 6, // AD                                       GUID
        Canonical       = 7, // AD   W2K
        UserPrincipal   = 8, // AD   W2K                                current logged-on user
        CanonicalEx     = 9, // AD   W2K
        ServicePrincipal = 10, // AD   W2K
        DnsDomain        = 12, // AD   W2K
    }
}
