using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// A single switch for showing group members.
    /// </summary>
    [ComVisible(true)]
    [Guid("9285F1DB-570B-5DFA-A3B5-F0611ACBFC3B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMembersSettings
    {
        bool Enabled { get; set; }
    }
}
