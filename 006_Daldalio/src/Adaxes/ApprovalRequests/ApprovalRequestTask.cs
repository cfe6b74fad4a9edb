using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.ApprovalRequests
{
  /// <summary xml:lang="en">
  /// Represents the task of processing approval requests.
  /// </summary>
  /// <summary xml:lang="ru">
  /// Представляет задачу обработки запросов на одобрение.
  /// </summary>
  public class ApprovalRequestTask : Task
  {
    /// <summary xml:lang="en">
    /// Initializes a new instance of the <see cref="ApprovalRequestTask"/> class.
    /// </summary>
    /// <summary xml:lang="ru">
    /// Инициализирует экземпляр класса <see cref="ApprovalRequestTask"/>.
    /// </summary>
    /// <param name="needToUpdateSuccessors">
    /// <para xml:lang="en">
    /// <see langword="true"/> if the currently waiting requests should be updated according to
    /// the syncroot object successors; otherwise, <see langword="false"/>.
    /// </para>
    /// <para xml:lang="ru">
    /// <see langword="true"/>, если ожидающие запросы на текущем хосте должны быть обновлены
    /// в соответствии с резервными хостами для управляющих объектов; иначе <see langword="false"/>.
    /// </para>
    /// </param>
    /// <param name="needToTakeControlOfUnprocessedRequests">
    /// <para xml:lang="en">
    /// <see langword="true"/> if the waiting requests should take control of unprocessed approval
    /// requests; otherwise, <see langword="false"/>.
    /// </para>
    /// <para xml:lang="ru">
    /// <see langword="true"/>, если ожидающие запросы должны захватить управление необработанными
    /// запросами на одобрение; иначе <see langword="false"/>.
    /// </para>
    /// </param>
    public ApprovalRequestTask(
      bool needToUpdateSuccessors, bool needToTakeControlOfUnprocessedRequests)
      : base()
    {
      // Chosen by the task manager client per poll, so most runs only process decided requests and
      // skip the heavier successor and takeover scans.
      this.needToUpdateSuccessors = needToUpdateSuccessors;
      this.needToTakeControlOfUnprocessedRequests = needToTakeControlOfUnprocessedRequests;
    }

    /// <summary>
    /// Gets dictionary with appropriate monitoring data.
    /// </summary>
    private Dictionary<string, AdaxesServiceMonitoringData> MonitoringDataMap
    {
      get
      {
        // Built once per task instance from a single monitor snapshot, so every liveness check in
        // one run sees the same set of running services.
        if (monitoringDataMap == null)
        {
          AdaxesServiceMonitoringData[] monitoringData = AdaxesServiceMonitor.GetData();
          monitoringDataMap = new Dictionary<string, AdaxesServiceMonitoringData>(
            monitoringData.Length);
          foreach (AdaxesServiceMonitoringData data in monitoringData)
          {
            // Add throws on a duplicate DnsHostName, so the monitor data is expected to hold one
            // entry per host.
            monitoringDataMap.Add(data.DnsHostName, data);
          }
        }
        return monitoringDataMap;
      }
    }

    #region Implementation of Task

    /// <inheritdoc/>
    public override TaskExecutionMode ExecutionMode
    {
      get { return TaskExecutionMode.ThreadPool; }
    }

    /// <inheritdoc/>
    public override void Execute()
    {
      // Decided requests are resumed first, so successor updates and takeovers made later in this
      // run only take effect on a later poll.
      ProcessApprovalRequests();
      if (needToUpdateSuccessors)
        UpdateSuccessorOfApprovalRequests();
      if (needToTakeControlOfUnprocessedRequests)
        TakeControlOfUnprocessedApprovalRequests();
    }
    #endregion

    /// <summary>
    /// Provides processing of approval requests placed in the specified container.
    /// </summary>
    private void ProcessApprovalRequests()
    {
      AdsPath approvalRequestsContainerPath = ((IAdmObject)ApprovalRequestsCommandProcessor.RequestsContainer).ObjectInfo.Path;
      string dnsName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;

      Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria(
        new Dictionary<string, CompoundCriteriaItem>() {
          { "adm-ApprovalRequest", new CompoundCriteriaItem
            {
              LogicalOperator = LogicalOperator.And,
              Items =
              {
                new CompoundCriteriaItem
                {
                  // A request qualifies if it has no owner, is owned by this host, or names this
                  // host as successor; NeedToProcessApprovalRequest then narrows this down per
                  // request.
                  LogicalOperator = LogicalOperator.Or,
                  Items =
                  {
                    new SimpleCriteriaItem
                    {
                      // These five properties are loaded because NeedToProcessApprovalRequest,
                      // CrossServiceSyncRoot and ProcessApprovalRequest read them from the search
                      // result.
                      Property = "adm-SyncRootOwnerDnsHostName",
                      Operator = "empty",
                      Values = { true },
                    },
                    new SimpleCriteriaItem
                    {
                      Property = "adm-SyncRootOwnerDnsHostName",
                      Operator = "eq",
                      Values = { dnsName },
                    },
                    new SimpleCriteriaItem
                    {
                      Property = "adm-SyncRootSuccessorDnsHostName",
                      Operator = "eq",
                      Values = { dnsName }
                    }
                  },
                },
                new SimpleCriteriaItem
                {
                  Property = "adm-ApprovalState",
                  Operator = "ne",
                  Values = { (int)ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING },
                },
                new SimpleCriteriaItem
                {
                  Property = "adm-RequestProcessed",
                  Operator = "ne",
                  Values = { true },
                }
              },
            }
          },
        });

      AdmSearchResultCollection searchResults = DirectorySearcherBuilder.Default(approvalRequestsContainerPath)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
        .DoNotCacheResults()
        .AddPropertiesToLoad("adm-WaitingCommandGuid",
          "adm-ApprovalRequestProcessingTime", "adm-SyncRootOwnerDnsHostName",
          "adm-SyncRootSuccessorDnsHostName", "adm-SyncRootLastChangeOwnerTime")
        .Criteria(criteria)
        .Build();

      // Each request is handled on its own; ProcessApprovalRequest logs its own failures, so one
      // bad request does not stop the rest.
      foreach (AdmSearchResult searchResult in searchResults)
      {
        IAdmObject admObject = AdmObjectBinder.BindToObject(searchResult);
        if (NeedToProcessApprovalRequest(admObject))
          ProcessApprovalRequest(admObject);
      }
    }

    /// <summary>
    /// Provides updating of approval requests placed in the specified container.
    /// </summary>
    private static void UpdateSuccessorOfApprovalRequests()
    {
      AdsPath approvalRequestsContainerPath = ((IAdmObject)ApprovalRequestsCommandProcessor.RequestsContainer).ObjectInfo.Path;
      string dnsName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;

      Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria(
        new Dictionary<string, CompoundCriteriaItem>()
        {
          { "adm-ApprovalRequest",
            new CompoundCriteriaItem
            {
              LogicalOperator = LogicalOperator.And,
              Items =
              {
                new SimpleCriteriaItem
                {
                  // Only still-waiting requests owned by this host are touched, so their successor
                  // is refreshed before any of them is decided.
                  Property = "adm-SyncRootOwnerDnsHostName",
                  Operator = "eq",
                  Values = { dnsName },
                },
                new SimpleCriteriaItem
                {
                  Property = "adm-ApprovalState",
                  Operator = "eq",
                  Values = { (int)ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING },
                },
                new SimpleCriteriaItem
                {
                  Property = "adm-RequestProcessed",
                  Operator = "ne",
                  Values = { true },
                }
              }
            }
          }
        });

      AdmSearchResultCollection searchResults = DirectorySearcherBuilder.Default(approvalRequestsContainerPath)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
        .DoNotCacheResults()
        .Criteria(criteria)
        .Build();

      foreach (AdmSearchResult searchResult in searchResults)
      {
        IAdmObject admObject = AdmObjectBinder.BindToObject(searchResult);
        CrossServiceSyncRoot syncRoot = new CrossServiceSyncRoot(admObject);
        syncRoot.SetSuccessor();
      }
    }

    /// <summary>
    /// Takes control of the approval requests that were not processed by their owner services.
    /// </summary>
    private void TakeControlOfUnprocessedApprovalRequests()
    {
      AdsPath approvalRequestsContainerPath = ((IAdmObject)ApprovalRequestsCommandProcessor.RequestsContainer).ObjectInfo.Path;
      string dnsName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;

      Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria(
        new Dictionary<string, CompoundCriteriaItem>()
        {
          { "adm-ApprovalRequest", new CompoundCriteriaItem
            {
              LogicalOperator = LogicalOperator.And,
              Items =
              {
                new SimpleCriteriaItem
                {
                  // Decided but unprocessed requests owned by other hosts are candidates for
                  // takeover; NeedToTakeControl decides from owner liveness and timestamps.
                  Property = "adm-SyncRootOwnerDnsHostName",
                  Operator = "ne",
                  Values = { dnsName },
                },
                new SimpleCriteriaItem
                {
                  Property = "adm-ApprovalState",
                  Operator = "ne",
                  Values = { (int)ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING },
                },
                new SimpleCriteriaItem
                {
                  Property = "adm-RequestProcessed",
                  Operator = "ne",
                  Values = { true },
                }
              }
            }
          },
        });

      AdmSearchResultCollection searchResults = DirectorySearcherBuilder.Default(approvalRequestsContainerPath)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
        .DoNotCacheResults()
        .AddPropertiesToLoad("adm-SyncRootOwnerDnsHostName", "adm-SyncRootSuccessorDnsHostName",
            "adm-ApprovalRequestProcessingTime")
        .Criteria(criteria)
        .Build();

      foreach (AdmSearchResult searchResult in searchResults)
      {
        IAdmObject admObject = AdmObjectBinder.BindToObject(searchResult);
        CrossServiceSyncRoot syncRoot = new CrossServiceSyncRoot(admObject);
        if (NeedToTakeControl(admObject, syncRoot))
        {
          // Seizing makes this host the owner and resets the owner-change time, which holds back
          // processing here for the 30 minute wait in NeedToProcessApprovalRequest.
          syncRoot.SeizeSyncRoot(false);
          syncRoot.SetSuccessor();
        }
      }
    }

    /// <summary>
    /// Provides processing of the specified approval request.
    /// </summary>
    /// <param name="requestObject">
    /// <para xml:lang="en">The approval request object</para>
    /// <para xml:lang="ru">Объект запроса на одобрение. </para>
    /// </param>
    private static void ProcessApprovalRequest(IAdmObject requestObject)
    {
      // While the pipeline is busy the request is left unprocessed and is picked up again on a
      // later poll.
      if (PipelineProcessor.WorkItemCounter.IsBusy())
      {
        return;
      }

      IAdmApprovalRequest approvalRequest = (IAdmApprovalRequest)requestObject;
      try
      {
        // The GUID is read before the commands are moved because the resume and reference steps
        // below look the command up by it.
        Guid commandGuid = new Guid((byte[])((IADs)requestObject).Get("adm-WaitingCommandGuid"));

        // Move the commands to pipeline container
        PipelineProcessor.MoveCommandsFromContainer(requestObject);

        // Ensure that the corresponding waiting command is referenced by the approval request
        EnsureCommandReferenceCorrectApprovalRequest(commandGuid, approvalRequest);

        // Start current processing chain (just continue execution of command)
        PipelineProcessor.CommandQueue.ResumeCommand(commandGuid);

        // Mark the approval request as processed by the server
        ((IADs)requestObject).Put("adm-RequestProcessed", "TRUE");
        ((IADs)requestObject).SetInfo();
      }
      catch (Exception e)
      {
        // Failures are logged and swallowed; the request keeps adm-RequestProcessed unset and is
        // retried later.
        Logger.Log(LogMessagesService.ErrorProcessApprovalRequest,
          new object[] { requestObject.ObjectInfo.ObjectGuid, approvalRequest.DescriptionOfOperationToApprove },
          new LogMessageOptions { Exception = e }, (object)null);
      }
    }

    /// <summary>
    /// Determines whether the processing of approval request is required.
    /// </summary>
    /// <param name="requestObject">
    /// <para xml:lang="en">The approval request object.</para>
    /// <para xml:lang="ru">Объект запроса.</para>
    /// </param>
    /// <returns>
    /// <para xml:lang="en"><see langword="true"/> if the processing is required; otherwise,
    /// <see langword="false"/>.</para>
    /// <para xml:lang="ru"><see langword="true"/>, если обработка требуется; иначе
    /// <see langword="false"/>.</para>
    /// </returns>
    private bool NeedToProcessApprovalRequest(IAdmObject requestObject)
    {
      byte[] waitingCommandGuidBytes = AdsiHelper.GetAttributeValue<byte[]>(requestObject,
        "adm-WaitingCommandGuid", null, false);
      if (waitingCommandGuidBytes == null)
      {
        // A request without a waiting command has nothing to resume.
        return false;
      }

      Guid waitingCommandGuid = new Guid(waitingCommandGuidBytes);

      // The command must be in this server's queue or stored under the request object; otherwise
      // there is nothing to resume here.
      if (!PipelineProcessor.CommandQueue.Contains(waitingCommandGuid)
          && !IsWaitingCommandContainsInApprovalRequest(requestObject.ObjectInfo.Path, waitingCommandGuid))
      {
        return false;
      }

      CrossServiceSyncRoot syncRoot = new CrossServiceSyncRoot(requestObject);

      // If request is not synchronized or the server is not referenced to this request
      if (syncRoot.OwnerServiceDnsHostName == null)
      {
        // Can process the approval request on the current server
        return true;
      }

      bool isOwnerService = syncRoot.IsCurrentServiceOwner();
      bool isSuccessorService = syncRoot.IsCurrentServiceSuccessor();

      // If current server is not owner and is not successor for it, skip request
      if (!isOwnerService && !isSuccessorService)
      {
        return false;
      }


      // If current server is successor, check owner for is alive
      // If owner is alive, skip request on this server. It will allow owner to process request only by himself.
      string ownerDnsHostName = syncRoot.OwnerServiceDnsHostName;
      // A successor only acts when the owner is missing from the monitor snapshot, so two hosts do
      // not resume the same command.
      if (isSuccessorService && MonitoringDataMap.ContainsKey(ownerDnsHostName))
      {
        return false;
      }

      // Owner is dead or current server is owner for request. Need to check timeout
      TimeSpan timeoutBeforeProcessing = TimeSpan.FromMinutes(timeBeforeProcessingAfterRetakingControlInMinutes);

      // Owner change time plus 30 minutes; for example, a change at 10:00 blocks the owner until
      // 10:30.
      DateTime lastOwnerChangeDateTime = syncRoot.LastChangeOwnerTime.Add(timeoutBeforeProcessing);

      // Only the owner waits out this delay; a successor whose owner is gone processes right away.
      if (isOwnerService && lastOwnerChangeDateTime > DateTime.Now)
      {
        return false;
      }

      return true;
    }

    private static bool IsWaitingCommandContainsInApprovalRequest(AdsPath approvalRequestPath, Guid waitingCommandGuid)
    {
      // One level below the request object, with a limit of one, is enough to show that the
      // command with this GUID is stored there.
      var searchResult = DirectorySearcherBuilder.Default(approvalRequestPath)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
        .SizeLimit(1)
        .DoNotCacheResults()
        .DoNotLoadProperties()
        .Criteria(Directory.Criteria.Criteria.Create("adm-CommandGuid",
          (IEnumerable<Guid>)new[] { waitingCommandGuid }, "*"))
        .Build()
        .GetFirstSearchResult();
      return searchResult != null;
    }

    /// <summary>
    /// Ensures that the command described in the approval request is referenced to it.
    /// </summary>
    /// <param name="waitingCommandId">Id of the server waiting command.</param>
    /// <param name="approvalRequest">Instance of the approval request.</param>
    private static void EnsureCommandReferenceCorrectApprovalRequest(Guid waitingCommandId,
      IAdmApprovalRequest approvalRequest)
    {
      ICommand command = PipelineProcessor.CommandQueue.GetCommand(waitingCommandId);
      // Only approval actions hold a request reference; other commands are left as they are.
      if (!(command.Action is IAdmRequestApprovalAction action))
      {
        return;
      }

      IAdmApprovalRequest referencedRequest = null;
      try
      {
        referencedRequest = action.ApprovalRequest;
      }
      catch (System.Runtime.InteropServices.COMException)
      {
        // wrong or null reference - need to reset anyway
      }

      if (referencedRequest == null || !AdsiHelper.IsEqualObject(referencedRequest, approvalRequest))
      {
        // The command is rewritten only when its reference is missing or points to another object,
        // so an unchanged command is not saved again.
        action.ApprovalRequest = approvalRequest;
        PipelineProcessor.CommandQueue.UpdateCommand(command);
      }
    }

    /// <summary>
    /// Determines whether the current service needs to take control of the approval request.
    /// </summary>
    /// <param name="requestObject">The approval request.</param>
    /// <param name="syncRoot">Specially wrapped sync root object of the approval request.</param>
    /// <returns>
    /// <see langword="True"/> if the current service needs to take control; otherwise, <see langword="false"/>.
    /// </returns>
    private bool NeedToTakeControl(IAdmObject requestObject, CrossServiceSyncRoot syncRoot)
    {
      if (syncRoot.OwnerServiceDnsHostName == null)
      {
        // it's impossible to determine if sync root object is hosted by any service
        return false;
      }

      // Owner not running: take over unless a successor is set and still running, since that
      // successor will take the request itself.
      if (!MonitoringDataMap.ContainsKey(syncRoot.OwnerServiceDnsHostName))
      {
        // owner of sync root is dead, current service needs to take control
        return string.IsNullOrEmpty(syncRoot.SuccessorServiceDnsHostName) ||
               !MonitoringDataMap.ContainsKey(syncRoot.SuccessorServiceDnsHostName);
      }

      // owner of sync root is alive, but has not started processing the request yet
      if (AdmApprovalRequestHelper.GetRequestProcessingDateUtc(requestObject)
        .AddMinutes(timeBeforeTakingControlInMinutes) > DateTime.UtcNow)
      {
        return false;
      }

      // owner of sync root is alive, started processing the request, but did not change sync root
      TimeSpan timeBetweenOwnerChanges = TimeSpan.FromMinutes(timeBeforeTakingControlInMinutes);
      // LastChangeOwnerTime is compared with local time here, while the processing date above is
      // in UTC.
      if (syncRoot.LastChangeOwnerTime.Add(timeBetweenOwnerChanges) > DateTime.Now)
      {
        return false;
      }


      return true;
    }

    /// <summary>
    /// The 60 minute takeover wait is twice the 30 minute delay before a new owner processes.
    /// </summary>
    private const int timeBeforeTakingControlInMinutes = 60;
    private const int timeBeforeProcessingAfterRetakingControlInMinutes = 30;

    private readonly bool needToUpdateSuccessors;
    private readonly bool needToTakeControlOfUnprocessedRequests;

    private Dictionary<string, AdaxesServiceMonitoringData> monitoringDataMap;
  }
}
