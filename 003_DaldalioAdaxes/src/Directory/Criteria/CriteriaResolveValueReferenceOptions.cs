using System;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// These are bit flags. For example, ResolveInPlace | SkipEscapeForLdapFilter = 3 both resolves
    /// references and leaves the pre-existing references unescaped.
    /// </summary>
    [Flags]
    public enum CriteriaResolveValueReferenceOptions
    {
        None                    = 0,// Don't resolve and replace value references
        ResolveInPlace          = 1,// Replace value references with real values
        SkipEscapeForLdapFilter = 2 // Skip escaping for LDAP filter (%var-path% and @variable, existing before resolve)
    }
}
