/*
 * Three modes for handling containers; Default is 0 and so is the type's default value.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public enum IncludeContainersMode
    {
        Default,
        Exclude,
        IncludeAtEnd
    }
}
