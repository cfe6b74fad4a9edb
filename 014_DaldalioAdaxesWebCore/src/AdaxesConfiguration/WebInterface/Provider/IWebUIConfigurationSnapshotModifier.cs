using System;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
    /// <summary>
    /// Encapsulates WebUI configuration modification mechanism.
    /// </summary>
    public interface IWebUIConfigurationSnapshotModifier
    {
        /// <summary>
        /// Unique identifier of the modifier.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Order priority of the modifier. Implementations with lower values are applied first.
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// Retirieves a changes tracker for Web UI configuration objects.
        /// </summary>
        IDirectoryChangesTracker GetChangesTracker();

        /// <summary>
        /// Modifies the specified <see cref="WebInterfaceConfigurationBase"/> 
        /// and all the children according to the changed part of the configuration.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="configuration"/> is null.
        /// </exception>
        void ModifyConfiguration(WebInterfaceConfigurationBase configuration);
    }
}
