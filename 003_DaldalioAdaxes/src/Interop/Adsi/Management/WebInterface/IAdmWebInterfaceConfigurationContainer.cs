using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    // Summary:
    //     Provides access to objects of web interface configuration in Adaxes.
    [Guid("D2906C41-9510-4950-ACD3-BD93978263FD")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebInterfaceConfigurationContainer : IAdmTop, IADs
    {
        // Summary:
        //     Retrieves the "changes tracker" object associated with the container.
        //
        // Returns:
        //     A reference to the IAdmDirectoryChangesTracker interface of the "changes tracker"
        //     object.
        IAdmDirectoryChangesTracker GetChangesTracker();
        //
        // Summary:
        //     Retrieves the "common sign-in configuration" object associated with the
        //     container.
        //
        // Returns:
        //     A reference to the IAdmCommonSignInConfiguration interface of the
        //     "common sign-in configuration" object.
        IAdmCommonSignInConfiguration GetCommonSignInConfig();
        //
        // Summary:
        //     Retrieves all web interface configurations associated with the container.
        //
        // Returns:
        //     An array of IAdmWebInterfaceConfiguration objects that represent web interface
        //     configurations associated with the container.
        IAdmWebInterfaceConfiguration[] GetAllWebInterfaceConfigs();
        //
        // Summary:
        //     Returns Adaxes object by its name or id.
        //
        // Parameters:
        //   nameOrIdArg:
        //     Name or id of a Adaxes object.
        //
        // Returns:
        //     An IAdmTop interface.
        IAdmTop GetConfig(string nameOrIdArg);

        //
        // Summary:
        //     Configurator settings.
        //
        // Returns:
        //     Configurator settings.
        IAdmWebInterfaceConfiguratorSettings ConfiguratorConfig { get; set; }
    }
}
