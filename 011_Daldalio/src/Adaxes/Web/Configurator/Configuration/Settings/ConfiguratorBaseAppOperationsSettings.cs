/*
 * Shared base for the configurator's operation settings classes. Its constructor installs the
 * configurator's report restrictions. It overrides the base class's per-operation initialization
 * hooks with empty bodies, so subclasses fill their allowed properties and readable types
 * directly.
 */
using Daldalio.Adaxes.Web.Configurator.AccessControl;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using WebInterfaceConfiguration = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Settings;

abstract class ConfiguratorBaseAppOperationsSettings : HostAppOperationsSettings
{
    protected ConfiguratorBaseAppOperationsSettings()
    {
        // This runs before each subclass constructor body, so every configurator settings object
        // starts with these report settings.
        ReportsSettings = new ConfiguratorConfigurationRestrictorReportsSettings();
    }

    // The configurator's settings are not built from a web interface's operations list (the base's
    // InitFromOperations), so its per-operation steps add nothing here.
    protected override void InitFromCopyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration) { }
    protected override void InitFromCreateOperation(CreateOperationDto operation, WebInterfaceConfiguration configuration) { }
    protected override void InitFromModifyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration) { }
    protected override void InitFromEditExchangePropertiesConfiguration(EditExchangePropertiesOperationDto operation, WebInterfaceConfiguration configuration) { }
    protected override void InitFromRenameOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration) { }
}
