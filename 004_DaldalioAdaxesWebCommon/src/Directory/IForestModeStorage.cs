/*
 * Stores forest functional levels by forest name. Add stores a level, and TryGetValue returns a
 * bool saying whether a level was found.
 */
using System.Collections.Concurrent;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IForestModeStorage
    {
        void Add(
            string forestName,
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode);

        bool TryGetValue(
            string forestName,
            out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode);
    }
}
