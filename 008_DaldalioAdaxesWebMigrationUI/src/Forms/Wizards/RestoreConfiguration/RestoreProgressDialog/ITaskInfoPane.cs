using System;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    /// <summary>
    /// The pane that shows the state of one migration task.
    /// </summary>
    internal interface ITaskInfoPane
    {
        TaskStates State { get; set; }

        string Text11 { get; set; }

        string Text12 { get; set; }

        string ElapsedText { get; set; }

        Exception Error { get; set; }
    }
}
