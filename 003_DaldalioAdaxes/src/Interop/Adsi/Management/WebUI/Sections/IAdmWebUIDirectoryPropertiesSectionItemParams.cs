/*
 * Dual COM interface for a section item's editor parameters, as returned by the item's
 * CreateParameters for a given parameters type.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface directory properties section item params.
    /// </summary>
    [ComVisible(true)]
    [Guid("EB4AEA14-90EC-555C-89F2-2C13C9DDA662")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemParams
    {
        /// <summary>
        /// Read-only here; tells callers which kind of parameters this object holds.
        /// </summary>
        ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType { get; }
    }
}
