/*
 * Declares the second version of the search object type interface. It adds a tooltip, a separate
 * configurator display name and a ping method.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search
{
    /// <summary>
    /// Extends <see cref="IAdmWebUISearchObjectType"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("F84AE70A-60D4-5745-9D40-73AD942EAFCA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISearchObjectType2 : IAdmWebUISearchObjectType
    {
        string Tooltip { get; set; }

        /// <summary>
        /// Kept apart from DisplayName, so the configurator label and the displayed name can
        /// differ.
        /// </summary>
        string ConfiguratorDisplayName { get; set; }

        void PingIAdmWebUISearchObjectType2();
    }
}
