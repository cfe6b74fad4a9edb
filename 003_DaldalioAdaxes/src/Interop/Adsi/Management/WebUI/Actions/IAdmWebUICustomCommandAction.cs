using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which executes a custom command specified by the its id.
    /// </summary>
    [ComVisible(true)]
    [Guid("4B2FE346-6230-50F5-BF67-37432B492FB2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandAction : IAdmWebUIAction
    {
        /// <summary>
        /// The object the action is performed on.
        /// </summary>
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }

        string CustomCommandId { get; set; }

        IAdmWebUICustomCommandSettingsCustomization SettingsCustomization { get; set; }
    }
}
