/*
 * Declares a dual COM interface holding one visibility rule: the display mode an operation uses in
 * one grid view component. IAdmWebUIOperation.GridViewVisibilityCustomizations holds an array of
 * these.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Where an operation shows for one grid view part.
    /// </summary>
    [ComVisible(true)]
    [Guid("4343FE8D-D9BF-5145-B74E-1C62637F5137")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIOperationVisibilityGridViewCustomization
    {
        ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM GridViewComponent { get; set; }

        /// <summary>
        /// Same enum type as IAdmWebUIOperationVisibilityObjectTypeCustomization.DisplayMode.
        /// </summary>
        ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode { get; set; }
    }
}
