/*
 * Declares configuration queries: the effective property pattern for a target object, keyed by
 * string, with a flag for an object still being created, plus custom command information,
 * optionally limited to enabled commands, and a tracker for their changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmConfigurationQueriesWrapper
    {
        Task<Dictionary<string, PropertyPatternItem>> GetEffectivePropertyPattern(IAdmTopWrapper targetObject, bool isCreatingNewObject = false);

        DirectoryChangesTracker GetCustomCommandsChangesTracker();
        AdmCustomCommandInfoWrapper[] GetCustomCommandsInfo(bool onlyEnabledCommands);
    }
}
