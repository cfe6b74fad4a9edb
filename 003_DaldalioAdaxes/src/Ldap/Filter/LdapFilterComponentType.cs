/*
 * Node kinds of an LDAP search filter; And, Or, Not group other nodes.
 */
namespace Daldalio.Adaxes.Ldap.Filter
{
    internal enum LdapFilterComponentType
    {
        And,
        Or,
        Not,
        Match
    }
}
