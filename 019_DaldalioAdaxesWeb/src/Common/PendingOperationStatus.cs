namespace Daldalio.Adaxes.Web.Common
{
  /// <summary>
  /// Information about the pending operation status.
  /// </summary>
  public sealed class PendingOperationStatus
  {
    #region Members

    /// <summary>
    /// Immutable: a new status object stands for each change in progress.
    /// </summary>
    private readonly bool completed;
    private readonly string message;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PendingOperationStatus"/> class.
    /// </summary>
    /// <param name="completed">
    /// Indicates whether the operation is completed.
    /// </param>
    /// <param name="message">
    /// Operation status message.
    /// </param>
    public PendingOperationStatus(bool completed, string message)
    {
      this.completed = completed;
      this.message = message;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether the operation is completed.
    /// </summary>
    public bool Completed
    {
      // Once true, the manager may drop the operation after its idle lifetime passes.
      get
      {
        return completed;
      }
    }

    /// <summary>
    /// Gets operation status message.
    /// </summary>
    public string Message
    {
      get
      {
        return message;
      }
    }

    #endregion
  }
}
