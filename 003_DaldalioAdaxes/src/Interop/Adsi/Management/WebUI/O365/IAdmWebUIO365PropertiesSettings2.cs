/*
 * Adds one switch, for the last directory sync time, and keeps the inherited fields and license
 * settings.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIO365PropertiesSettings"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("B7B510EF-3715-52AC-97E6-6D8661F772A2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365PropertiesSettings2 : IAdmWebUIO365PropertiesSettings
    {
        bool LastDirSyncTimeEnabled { get; set; }
    }
}
