using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Represents a folder that contains objects used to manage User Interface of Adaxes Web Application.
    /// </summary>
    [ComVisible(true)]
    [Guid("CFD27F9C-A192-5F90-B423-671C14D842F0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIConfigurationContainer2 : IAdmWebUIConfigurationContainer
    {
        IAdmWebUIConfiguration GetConfiguration(Func<IAdmWebUIConfiguration, bool> predicateArg);

        IAdmWebUIConfiguratorSettings ConfiguratorSettings { get; set; }

        void Ping();
    }
}
