namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    /// <summary>
    /// State of the whole migration run.
    /// </summary>
    internal enum ProcessState
    {
        None,
        Init,
        InProgress,
        Cancelling,
        Cancelled,
        Completed,
        Failed
    }
}
