using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Logging;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.ScheduledTasks
{
    /// <summary>
    /// IAdmScheduledTask interface provides access to scheduled task properties.
    /// </summary>
    [ComVisible(true)]
    public class AdmScheduledTaskPipelined : AdmBusinessRulePipelined, IAdmScheduledTask, IActionLogAwareObject
    {
        /// <summary>
        /// Wraps the non-pipelined task; reads and writes through this object go through the
        /// pipeline, while TaskName is taken from the wrapped object.
        /// </summary>
        public AdmScheduledTaskPipelined(AdmScheduledTask nonPipelinedObject)
            : base(nonPipelinedObject)
        { }

        #region Properties

        /// <summary>
        /// Task name (RO).
        /// </summary>
        public string TaskName
        {
            get
            {
                return ((IAdmScheduledTask)this.NonPipelinedObject).TaskName;
            }
        }

        /// <summary>
        /// Task ID (RO).
        /// </summary>
        public string TaskID
        {
            get
            {
                // The stored ID is a raw GUID byte array; "B" formats it as hex groups in braces.
                Guid taskId = new Guid((byte[])this.Get("adm-ScheduledTaskID"));
                return taskId.ToString("B");
            }
        }

        /// <summary>
        /// Delete task after it has been executed.
        /// Used for non-recurring tasks (RW).
        /// </summary>
        public bool DeleteTaskAfterExecution
        {
            get
            {
                // The cast throws if the attribute is missing.
                return (bool)this.Get("adm-ScheduleDeleteTaskAfterExecution");
            }
            set
            {
                this.Put("adm-ScheduleDeleteTaskAfterExecution", value);
            }
        }

        /// <summary>
        /// See IAdmScheduledTask.OwnerServiceDnsHostName for details.
        /// </summary>
        public string OwnerServiceDnsHostName
        {
            get
            {
                // Ownership is kept in the task's cross-service sync root, which the helper builds
                // anew on each call.
                return AdmScheduledTaskHelper.GetOwnerServiceDnsHostName(this);
            }
            set
            {
                AdmScheduledTaskHelper.SetOwnerServiceDnsHostName(this, value);
            }
        }

        /// <summary>
        /// See IAdmScheduledTask.IsOwnerServicePermanent for details.
        /// </summary>
        public bool IsOwnerServicePermanent
        {
            get
            {
                return AdmScheduledTaskHelper.GetIsOwnerServicePermanent(this);
            }
            set
            {
                AdmScheduledTaskHelper.SetIsOwnerServicePermanent(this, value);
            }
       }

        /// <summary>
        /// Time when task was last started (RO).
        /// </summary>
        public DateTime LastRunStartDateTime
        {
            get
            {
                // Derived from the stored start time; DateTime.MinValue means it never started.
                return AdmScheduledTaskHelper.GetLastRunStartDateTime(this);
            }
        }

        /// <summary>
        /// Time when task was last finished (RO).
        /// </summary>
        public DateTime LastRunFinishDateTime
        {
            get
            {
                // DateTime.MinValue while a run is in progress or after no run at all.
                return AdmScheduledTaskHelper.GetLastRunFinishDateTime(this);
            }
        }

        #endregion

        /// <summary>
        /// Task execution log (RO).
        /// </summary>
        public IAdmActionLog GetActionLog()
        {
            return AdmScheduledTaskHelper.GetActivityLog(this);
        }

        /// <summary>
        /// Get task recurrence pattern (time when tast should be started, pattern antyty,
        /// time after which the task is permitted to run).
        /// </summary>
        public IAdmRecurrencePattern GetRecurrencePattern()
        {
            return AdmScheduledTaskHelper.GetRecurrencePattern(this);
        }

        /// <summary>
        /// Set task recurrence pattern (time when tast should be started, pattern antyty,
        /// time after which the task is permitted to run).
        /// </summary>
        public void SetRecurrencePattern(IAdmRecurrencePattern recurrencePatternArg)
        {
            AdmScheduledTaskHelper.SetRecurrencePattern(this, recurrencePatternArg);
        }

        /// <summary>
        /// Schedule execution of the task ASAP.
        /// </summary>
        public void RunNow()
        {
            // Sets the run-now flag and commits it at once.
            AdmScheduledTaskHelper.RunNow(this);
        }

        /// <summary>
        /// Schedule abortion of the task ASAP.
        /// </summary>
        public void Abort()
        {
            // Also forwards the abort to the owning service when another host owns the task.
            AdmScheduledTaskHelper.Abort(this);
        }

        #region IActionLogAwareObject Members

        /// <summary>
        /// Explicit implementation so log-aware callers get the same log as the public method.
        /// </summary>
        IAdmActionLog IActionLogAwareObject.GetActionLog()
        {
            return GetActionLog();
        }

        #endregion
    }
}
