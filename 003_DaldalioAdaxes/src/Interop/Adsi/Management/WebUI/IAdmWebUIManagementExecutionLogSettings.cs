/*
 * Holds two independent read-write enum choices for the execution log, one for display and one for
 * expansion. A web interface type configuration exposes them through
 * ManagementExecutionLogSettings.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface management execution log settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("884F7726-7400-50E7-BE43-A7415A53DAB6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManagementExecutionLogSettings
    {
        ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM ExecutionLogDisplayMode { get; set; }

        ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM ExecutionLogExpandMode { get; set; }
    }
}
