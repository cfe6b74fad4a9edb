/*
 * Declares a dual COM interface holding one visibility rule keyed by object type name.
 * IAdmWebUIOperation.ObjectTypeVisibilityCustomizations holds an array of these.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface operation visibility object type customization.
    /// </summary>
    [ComVisible(true)]
    [Guid("25D8FF83-E18A-5089-9CFD-0300D14EB108")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIOperationVisibilityObjectTypeCustomization
    {
        /// <summary>
        /// A plain string rather than an enum, so the type system does not check its values.
        /// </summary>
        string ObjectType { get; set; }

        ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode { get; set; }
    }
}
