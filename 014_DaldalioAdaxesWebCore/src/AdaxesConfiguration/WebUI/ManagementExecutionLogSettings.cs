#region

using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

#endregion

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates webworkspace 's settings for execution log.
    /// </summary>
    [Serializable]
    public class ManagementExecutionLogSettings
    {
        private readonly ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM executionLogDisplayMode;
        private readonly ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM executionLogExpandMode;

        /// <summary>
        /// Both modes are stored as given, with no check that they are defined members of their
        /// enums.
        /// </summary>
        public ManagementExecutionLogSettings(ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM executionLogDisplayMode, ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM executionLogExpandMode)
        {
            this.executionLogDisplayMode = executionLogDisplayMode;
            this.executionLogExpandMode = executionLogExpandMode;
        }

        /// <summary>
        /// Gets the execution log display mode.
        /// </summary>
        public ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM ExecutionLogDisplayMode => executionLogDisplayMode;

        /// <summary>
        /// Gets a value indicating how webworkspace  log should be displayed by default.
        /// </summary>
        public ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM ExecutionLogExpandMode => executionLogExpandMode;
    }
}
