/*
 * A domain object that can report its forest functional level, following the Try pattern.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface IDirectoryDomainDns : IDirectoryObject
    {
        bool TryGetForestMode(out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM result);
    }
}
