/*
 * Describes a translation entry. It inherits from IAdmWebUIKeyStringItem and adds only a
 * read-write comment string, which translations hold in their ResourceItems array.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface translation item.
    /// </summary>
    [ComVisible(true)]
    [Guid("83BAF4F7-DE18-5140-8EA8-1993157B9438")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITranslationItem : IAdmWebUIKeyStringItem
    {
        string Comment { get; set; }
    }
}
