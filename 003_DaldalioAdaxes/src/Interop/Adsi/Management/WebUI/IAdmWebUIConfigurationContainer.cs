using Daldalio.Adaxes.Interop.Adsi.Utils;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Represents a folder that contains objects used to manage User Interface of Adaxes Web Application.
    /// </summary>
    [ComVisible(true)]
    [Guid("ADDD63B1-88E0-5953-B557-3FE853E85684")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIConfigurationContainer : IAdmTop
    {
        IAdmDirectoryChangesTracker GetChangesTracker();

        IAdmWebUICommonSignInConfiguration GetCommonSignInPage();

        IAdmWebUITypeConfiguration[] GetWebUITypes();

        IAdmWebUIConfiguration GetBuiltInConfiguration(string configurationIdArg);

        IAdmWebUIConfiguration GetConfiguration(string configurationNameArg);
    }
}
