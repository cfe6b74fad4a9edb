using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    /// <summary>
    /// Mangement execution log settings migrator.
    /// </summary>
    internal class ManagementExecutionLogSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// The target.
        /// </summary>
        private IAdmWebUIManagementExecutionLogSettings target;

        /// <summary>
        /// The configuration name.
        /// </summary>
        private string configurationName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementExecutionLogSettingsMigrator"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="configurationName">The configuration name.</param>
        public ManagementExecutionLogSettingsMigrator(
            IAdmWebUIManagementExecutionLogSettings target,
            string configurationName)
        {
            // A null configuration name is accepted and stored as is.
            if (null == target)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
            this.configurationName = configurationName;
        }

        /// <summary>
        /// Migrates the legacy configuration.
        /// </summary>
        /// <param name="source">The source configuration section.</param>
        protected override void MigrateCore(object source)
        {
            // get web interface section from old section
            var sourceWebInterfaceSection = (WebInterfaceSection)source;

            // migrate general display setting for execution log
            if (true == sourceWebInterfaceSection.DoNotShowExecutionLogForSucceededOperation)
            {
                // parameter should be migrated
                this.target.ExecutionLogExpandMode = ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.ADM_WEBUI_EXECUTIONLOGEXPANDMODE_NONSUCCESS;
            }
        }

        /// <summary>
        /// Implementation of setting default values.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            // The log display mode is never set by MigrateCore, so after the defaults it stays
            // disabled whatever the legacy section says.
            this.target.ExecutionLogDisplayMode = ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM.ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_DISABLED;
            this.target.ExecutionLogExpandMode = ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ALWAYS;
        }
    }
}
