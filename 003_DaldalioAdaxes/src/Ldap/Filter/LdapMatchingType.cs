/*
 * Comparison kinds of an LDAP filter item; (cn=a*) is Substring, (cn=*) is Present.
 */
namespace Daldalio.Adaxes.Ldap.Filter
{
    internal enum LdapMatchingType
    {
        EqualityMatch,
        GreaterOrEqual,
        LessOrEqual,
        ApproximateMatch,
        ExtensibleMatch,
        Substring,
        Present
    }
}
