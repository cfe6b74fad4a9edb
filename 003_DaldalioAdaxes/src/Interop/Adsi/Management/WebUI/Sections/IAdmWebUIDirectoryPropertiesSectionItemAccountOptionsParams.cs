/*
 * Declares a dual COM interface holding the editor options for the account options field, stored
 * as one ADS_USER_FLAG_ENUM value.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Editor options for the account options field.
    /// </summary>
    [ComVisible(true)]
    [Guid("C63905BB-7F76-5218-BCCC-ADF1B271E965")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams
    {
        /// <summary>
        /// A flag enum, so several account options combine into one value.
        /// </summary>
        ADS_USER_FLAG_ENUM AccountOptions { get; set; }
    }
}
