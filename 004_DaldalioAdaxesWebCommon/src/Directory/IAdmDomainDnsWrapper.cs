/*
 * Adds to a directory object a Try-pattern read of the forest functional level.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmDomainDnsWrapper : IAdmTopWrapper
    {
        bool TryGetForestMode(out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode);
    }
}
