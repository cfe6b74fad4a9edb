/*
 * Contract for storing a forest's functional level by name and looking it up without throwing when
 * the name is absent.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory
{
    public interface IForestModeStorage
    {
        void Add(string forestName, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode);
        bool TryGetValue(string forestName, out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode);
    }
}
