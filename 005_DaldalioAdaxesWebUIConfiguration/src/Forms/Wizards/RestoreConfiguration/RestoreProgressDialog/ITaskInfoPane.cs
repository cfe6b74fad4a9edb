/*
 * Declares progress states for one restore task and for the whole process. It also declares the
 * contract for a pane that shows one task's state, texts, elapsed time and error.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    enum TaskStates
    {
        Pending,
        InProgress,
        Cancelling,
        Cancelled,
        Failed,
        Success
    }

    enum ProcessState
    {
        None,
        Init,
        InProgress,
        Cancelling,
        Cancelled,
        Completed,
        Failed,
    }

    interface ITaskInfoPane
    {
        TaskStates State { get; set; }

        string Text11 { get; set; }

        string Text12 { get; set; }

        string Text13 { get; set; }

        string StateText { get; set; }

        string ElapsedText { get; set; }


        /// <summary>
        /// Get-only while Error below is settable, so callers set Error and only read this text.
        /// </summary>
        string Error1Text
        {
            get;
        }

        Exception Error { get; set; }
    }
}
