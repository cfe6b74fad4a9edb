/*
 * Adds to the column settings an array of available column names, and column settings read and
 * written per grid view component through a Get and Set pair keyed by
 * ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM. It also adds a parameterless ping and a parameterless call
 * that copies settings to the legacy parameters. Its slots follow Columns and GetTagHash from the
 * base interface.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIBrowsingColumnsSettings"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("1353ECC7-6392-594C-8483-D98D8444BC81")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIBrowsingColumnsSettings2 : IAdmWebUIBrowsingColumnsSettings
    {
        string[] AvailableColumns { get; set; }

        IAdmColumnSettings GetSettingsFor(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM componentArg);

        void SetSettingsFor(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM componentArg, IAdmColumnSettings settingsArg);

        void PingIAdmWebUIBrowsingColumnsSettings2();

        void CopySettingsToLegacyParameters();
    }
}
