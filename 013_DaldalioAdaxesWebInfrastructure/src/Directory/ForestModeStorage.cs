/*
 * Keeps a lookup of forest functional levels keyed by forest name. Every read and write takes a
 * lock on the same dictionary, so concurrent callers can share one instance.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.Directory
{
    using System.Collections.Generic;
    using Core.Utils.DI;
    using Interop.Adsi.PersistentObjects;

    [ServiceRegistration(typeof(IForestModeStorage), ServiceRegistrationScope.SingleInstance)]
    public class ForestModeStorage : IForestModeStorage
    {
        private readonly Dictionary<string, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM> container;

        public ForestModeStorage()
        {
            container =  new Dictionary<string, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM>();
        }

        public void Add(string forestName, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode)
        {
            lock (container)
            {
                // Dictionary.Add throws if the name is already stored, so each forest's level can
                // be set only once; names are matched case-sensitively.
                container.Add(forestName, forestMode);
            }
        }

        public bool TryGetValue(string forestName, out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode)
        {
            lock (container)
            {
                return container.TryGetValue(forestName, out forestMode);
            }
        }
    }
}
