/*
 * Holds one restore task's record: its Id, state, start time, any error, the
 * ConfigurationTypeMapItem it works on and the ITaskInfoPane that shows it.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    internal class TaskInfo
    {
        public int Id { get; set; }
        public TaskStates State { get; set; }
        public DateTime WhenStarted { get; set; }

        public string Error1Text
        {
            get 
            { 
                // With no error, this returns an empty string rather than null.
                if (Error == null)
                {
                    return string.Empty;
                }

                return Error.Message;
            }
        }

        public Exception Error { get; set; }
        public ConfigurationTypeMapItem PayloadData { get; set; }
        public ITaskInfoPane Pane { get; set; }
    }
}
