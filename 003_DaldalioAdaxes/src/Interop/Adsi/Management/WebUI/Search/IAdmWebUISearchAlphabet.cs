using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search
{
    /// <summary>
    /// One language and its letters, stored as two attributes.
    /// </summary>
    [ComVisible(true)]
    [Guid("294AF7CE-967E-59E5-B7F1-67AF3EC962B2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISearchAlphabet
    {
        string Language { get; set; }

        string Letters { get; set; }
    }
}
