using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
  /// <summary>
  /// Represents a client of the task manager responsible for performing
  /// the approval request processing tasks.
  /// </summary>
  public class ApprovalRequestTaskManagerClient : SingleTaskManagerClient
  {
    /// <summary xml:lang="en">
    /// Initializes a new instance of the <see cref="ApprovalRequestTaskManagerClient"/>
    /// class.
    /// </summary>
    /// <summary xml:lang="ru">
    /// Инициализирует новый экземпляр класса <see cref="ApprovalRequestTaskManagerClient"/>.
    /// </summary>
    public ApprovalRequestTaskManagerClient()
      : base(ProcessRequestsInterval, ProcessRequestsInterval)
    {
    }

    /// <summary xml:lang="en">
    /// Gets the date and time of the first poll.
    /// </summary>
    /// <summary xml:lang="ru">
    /// Дата и время первого опроса.
    /// </summary>
    public override DateTime FirstPollDateTime
    {
      // The first poll runs as soon as the client starts.
      get { return DateTime.Now; }
    }

    /// <inheritdoc/>
    protected override ITask CreateTask()
    {
      // processingCount is reset at 120, a multiple of 60, so at 30 second polls takeover runs
      // every 30 minutes and successor updates every hour, both on the same poll as the reset.
      processingCount++;
      bool needToUpdateSuccessors = processingCount % processUpdatingSuccessorsCount == 0;
      bool needToTakeControlOfUnprocessedRequests = processingCount % processTakingControlOfUnprocessedRequestsCount == 0;
      if (needToUpdateSuccessors)
        processingCount = 0;
      return new ApprovalRequestTask(needToUpdateSuccessors, needToTakeControlOfUnprocessedRequests);
    }

    private const int processUpdatingSuccessorsCount = 120; // every 120 * 30 seconds = 1 hour
    private const int processTakingControlOfUnprocessedRequestsCount = 60; // every 60 * 30 seconds = 30 minutes
    internal static TimeSpan ProcessRequestsInterval = TimeSpan.FromSeconds(30);
    private int processingCount;
  }
}
