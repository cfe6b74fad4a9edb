/*
 * Gives access to built-in operations, looked up by type, and to custom command operations held in
 * a separate getter-only collection.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Settings of the management operations the Web interface offers.
    /// </summary>
    [ComVisible(true)]
    [Guid("F92E4DED-CA7B-5DD1-BD69-BFF9475799EC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManagementOperationsSettings
    {
        /// <summary>
        /// The result is typed as the base IAdmWebUIOperation, so a caller casts it, for example to
        /// IAdmWebUIChangePasswordOperation, to reach extra members.
        /// </summary>
        IAdmWebUIOperation GetOperation(ADM_WEBUI_OPERATION_TYPE_ENUM operationTypeArg);

        IAdmWebUICustomCommandOperationCollection CustomCommandOperations { get; }
    }
}
