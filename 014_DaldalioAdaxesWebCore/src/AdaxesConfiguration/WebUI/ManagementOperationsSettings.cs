using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// High level container for settings related to operations.
    /// </summary>
    [Serializable]
    public class ManagementOperationsSettings
    {
        private ReadOnlyCollection<OperationConfiguration> operations;
        private CustomCommandsSettings customCommandsSettings;
        /// <summary>
        /// A null operations array becomes an empty collection. customCommandsSettings is not
        /// checked and may be null.
        /// </summary>
        public ManagementOperationsSettings(OperationConfiguration[] operations, CustomCommandsSettings customCommandsSettings)
        {
            this.operations = new ReadOnlyCollection<OperationConfiguration>(operations ?? Array.Empty<OperationConfiguration>());
            this.customCommandsSettings = customCommandsSettings;
        }

        /// <summary>
        /// Gets a read-only collection that contains settings for different operations.
        /// </summary>
        public ReadOnlyCollection<OperationConfiguration> Operations => operations;

        /// <summary>
        /// Gets an instance that contains settings for custom commands if any.
        /// </summary>
        public CustomCommandsSettings CustomCommandsSettings => customCommandsSettings;
    }
}
