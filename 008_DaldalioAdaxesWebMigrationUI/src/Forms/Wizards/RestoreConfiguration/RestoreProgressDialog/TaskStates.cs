namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    /// <summary>
    /// State of one migration task (one row of the progress list).
    /// </summary>
    internal enum TaskStates
    {
        Pending,
        InProgress,
        Cancelling,
        Cancelled,
        Failed,
        Success
    }
}
