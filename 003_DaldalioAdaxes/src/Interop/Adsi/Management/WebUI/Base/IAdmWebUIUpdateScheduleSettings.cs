/*
 * Exposes to COM whether an update schedule shows and can be edited, with a default recurrence
 * typed by IAdmRecurrencePattern from the imported ScheduledTasks namespace.
 */
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Visibility, editability and default recurrence for an update schedule.
    /// </summary>
    [ComVisible(true)]
    [Guid("D55306B6-2BA2-55DC-8C82-45D7E973AEA9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIUpdateScheduleSettings
    {
        bool IsVisible { get; set; }

        bool IsReadOnly { get; set; }

        IAdmRecurrencePattern DefaultValue { get; set; }
    }
}
