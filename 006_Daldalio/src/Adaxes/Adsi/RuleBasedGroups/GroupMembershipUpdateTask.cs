/*
 * Recalculates and applies the membership of a rule-based group on a separate thread, as a
 * cross-service sync task. Execute first asks NeedToUpdate whether a run is due. If so, StartTask
 * marks the group as updating, reloads and sorts its rules, and creates a time-limited
 * cancellation source. Execute then diffs the members the rules yield against the current members
 * and applies the adds and removes through pipelined operations. Disposing the ExecutionContext
 * runs FinishTask once, which stores the last update date and duration, clears the updating marker
 * and logs one summary operation holding the capped execution log.
 */
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessUnits;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;

namespace Daldalio.Adaxes.Adsi.RuleBasedGroups
{
  internal class GroupMembershipUpdateTask : CrossServiceSyncTask, IDisposable
  {
    /// <summary>
    /// Group whose members are changed; its extending object, held by the base class, stores the
    /// schedule, rules, flags and timestamps.
    /// </summary>
    private readonly Interop.Adsi.PersistentObjects.IAdmGroup2 group;
    /// <summary>
    /// When true, NeedToUpdate skips the corruption and schedule checks, and StartTask does not
    /// call SetOwnerToGroup.
    /// </summary>
    private readonly bool manualUpdate;
    private readonly Interop.Adsi.ScheduledTasks.IAdmRecurrencePattern groupMembershipUpdateSchedule;

    /// <summary>
    /// Created fresh by StartTask with a timeout from configuration; Abort cancels it early and
    /// Dispose releases it.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource;
    private Interop.Adsi.BusinessUnits.IAdmBusinessUnitMembershipRules groupMembershipRules;
    /// <summary>
    /// Tracks whether SetGroupUpdatingInfo(true) ran, so Dispose removes the host's updating marker
    /// only when one was appended.
    /// </summary>
    private bool isGroupUpdating;
    /// <summary>
    /// Set by FinishTask; it blocks a second FinishTask through ExecutionContext.Dispose and makes
    /// Abort a no-op.
    /// </summary>
    private bool isFinished;
    /// <summary>
    /// Cache for CalculateNextExecutionTime; DateTime.MinValue means nothing is cached, so the
    /// value is computed again.
    /// </summary>
    private DateTime nextExecutionTime;
    /// <summary>
    /// Lazily built by GetGroupPipelined and shared by the member operations and the summary
    /// operation.
    /// </summary>
    private AdmGroupPipelined pipelinedGroupForActions;

    public GroupMembershipUpdateTask(Interop.Adsi.PersistentObjects.IAdmGroup2 group, IAdmObject groupExtendingObject)
      : this(group, groupExtendingObject, false)
    {
    }

    public GroupMembershipUpdateTask(Interop.Adsi.PersistentObjects.IAdmGroup2 group, IAdmObject groupExtendingObject, bool manualUpdate)
      : base(groupExtendingObject)
    {
      ExceptionHelper.ThrowIfNull(group, "group");
      this.group = group;
      this.manualUpdate = manualUpdate;

      // The schedule attribute is loaded into the property cache before AdmGroupHelper reads it,
      // so the recurrence reflects the stored value.
      groupExtendingObject.GetInfoEx(new[] { "adm-GroupMembershipUpdateScheduleXml" }, 0);
      groupMembershipUpdateSchedule = AdmGroupHelper.GetMembershipUpdateSchedule(groupExtendingObject);
    }

    public override TaskExecutionMode ExecutionMode
    {
      get { return TaskExecutionMode.SeparateThread; }
    }

    #region Update
    public override void Execute()
    {
      DateTime nowDateTime = DateTime.Now;
      Stopwatch stopwatch = Stopwatch.StartNew();

      // When no run is due, the method returns before StartTask, so no updating marker,
      // cancellation source or summary log entry is created.
      if (!NeedToUpdate(nowDateTime, out _))
      {
        return;
      }

      // Disposing the context at the end of this block calls FinishTask, so the finish bookkeeping
      // also runs after a caught cancellation or exception.
      using (var context = StartTask(stopwatch))
      {
        try
        {
          CancellationToken cancellationToken = context.CancellationToken;
          cancellationToken.ThrowIfCancellationRequested();

          IAdmObject groupAsAdmObject = (IAdmObject)group;

          // Works on a copy of the rules with value references resolved and self-referencing group
          // rules dropped; the dropped rules come back as error messages.
          var rules = PrepareMembershipRules(groupMembershipRules, out List<string> invalidRuleErrorMessages);

          // The builder returns each wanted member's GUID as a byte array; these are the target
          // membership.
          object[] currentMemberGuids = AdmBusinessUnitHelper.GetMemberListBuilder(groupAsAdmObject, rules, cancellationToken).BuildMemberGuids();
          cancellationToken.ThrowIfCancellationRequested();

          // GroupMembers first marks every current member as unmatched; each match in the loop
          // below ticks one off.
          GroupMembers existingGroupMembers = new GroupMembers(((IDirectoryGroupMemberQueries)groupAsAdmObject.GetPipelined(false)).GetMembers(true, true, false, cancellationToken));

          List<AdsPath> membersToAdd = new List<AdsPath>();
          // Diff example: rules yield {A, B} and the group holds {B, C}; B is matched and ticked
          // off, A is queued for adding, and C stays unmatched and is returned below for removal.
          for (int i = 0; i < currentMemberGuids.Length; i++)
          {
            cancellationToken.ThrowIfCancellationRequested();

            byte[] tmp = (byte[])currentMemberGuids[i];
            Guid guid = new Guid(tmp);
            if (!existingGroupMembers.Remove(guid))
            {
              AdsPath member = new AdsPath(guid);
              membersToAdd.Add(member);
            }
          }

          // Whatever the loop did not match is no longer produced by the rules and will be
          // removed.
          IList<AdsPath> membersToRemove = existingGroupMembers.GetMemberPaths();

          context.UpdatingResult = UpdateGroupMembership(membersToAdd, membersToRemove, cancellationToken);
          // Rule errors are appended after the update, so they also land in a result that stopped
          // early because the group type changed.
          if (!invalidRuleErrorMessages.IsNullOrEmpty())
          {
            for (int i = 0; i < invalidRuleErrorMessages.Count; i++)
            {
              string message = invalidRuleErrorMessages[i];
              var entry = new AdmExecutionLogEntry(1, MessageType.Error, message, null);
              context.UpdatingResult.ErrorResults.Add(entry);
            }
          }
        }
        catch (OperationCanceledException)
        {
          // Covers both an Abort and the configured timeout, since both cancel the same token.
          context.Cancel();
        }
        catch (Exception exception)
        {
          // The exception is not rethrown; FinishTask and the summary log report it.
          context.Exception = exception;
        }
      }
    }

    private ExecutionContext StartTask(Stopwatch stopwatch)
    {
      // Records this host as updating the group before any other step, so Dispose can later remove
      // the marker.
      SetGroupUpdatingInfo(true);

      if (!manualUpdate)
      {
        // Only scheduled runs call SetOwnerToGroup with the sync root; a manual update leaves it
        // as it is.
        RuleBasedGroupManager.SetOwnerToGroup(CrossServiceSyncRoot);
      }

      // Rules are read fresh at each start, not in the constructor, so a run uses the rules stored
      // at that moment.
      GroupExtendingObject.GetInfoEx(new[] { "adm-GroupMembershipRulesXml" }, 0);
      groupMembershipRules = AdmGroupHelper.GetMembershipRules(GroupExtendingObject);

      if (!groupMembershipRules.Sorted)
      {
        groupMembershipRules.Sort();
      }

      // The configured period becomes the token source's timeout; after it elapses, the next
      // ThrowIfCancellationRequested ends the run as cancelled.
      TimeSpan cancellationPeriod = (TimeSpan)ConfigurationParameterCache.Instance.GetParameter("Group.UpdateMembershipCancellationPeriod");

      cancellationTokenSource = new CancellationTokenSource(cancellationPeriod);
      CancellationToken cancellationToken = cancellationTokenSource.Token;

      return new ExecutionContext(this, stopwatch, cancellationToken);
    }

    /// <summary>
    /// Called only through ExecutionContext.Dispose; it stamps the last update date and duration
    /// only for a run that was neither cancelled nor stopped by a group type change, so other runs
    /// leave the schedule anchored at the previous update.
    /// </summary>
    private void FinishTask(ExecutionContext context)
    {
      try
      {
        isFinished = true;
        // The property pattern is false when UpdatingResult is null, as when an exception arose
        // before UpdateGroupMembership returned.
        bool isGroupTypeChanged = context.UpdatingResult is { IsGroupTypeChanged: true };
        if (!context.IsCancelled)
        {
          // The token is checked again because a timeout that fired after the last check never
          // threw, so IsCancelled alone would miss it.
          if (!context.CancellationToken.IsCancellationRequested && !isGroupTypeChanged)
          {
            DateTime currentDateTimeUtc = context.FinishTime.ToUniversalTime();

            GroupExtendingObject.Put("adm-GroupMembershipLastUpdateDate", AdsiConvert.ToAdsLargeInteger(currentDateTimeUtc));
            GroupExtendingObject.Put("adm-GroupMembershipLastUpdateDuration", new AdsLargeInteger(context.ExecutionDuration.Ticks));
            GroupExtendingObject.SetInfo();

            // Only on-premises groups call
            // AzureADSyncedGroupMembershipTypeSynchronizer.TrySynchronizeFrom.
            if (((IAdmObject)Group).DirectoryType == DirectoryType.OnPremise)
            {
              AzureADSyncedGroupMembershipTypeSynchronizer.TrySynchronizeFrom((IAdmObject)Group);
            }
          }
        }
      }
      catch (Exception exception)
      {
        context.Exception = exception;
      }
      finally
      {
        // Dispose runs before the summary is logged, so the updating marker is removed even if
        // logging throws.
        Dispose();
        LogUpdatingSummary(context);
      }
    }

    /// <summary>
    /// Builds and executes one summary operation from the run's counts, logs, duration,
    /// cancellation kind and exception.
    /// </summary>
    private void LogUpdatingSummary(ExecutionContext context)
    {
      var pipelinedGroup = GetGroupPipelined();
      var updatingResult = context.UpdatingResult;

      AdmExecutionLogEntryCollection addedResults, removedResults, errorResults;
      if (updatingResult != null)
      {
        addedResults = updatingResult.AddedResults;
        removedResults = updatingResult.RemovedResults;
        errorResults = updatingResult.ErrorResults;
      }
      else
      {
        // Empty collections stand in when no result exists, so the summary still logs with zero
        // counts and any exception.
        addedResults = new AdmExecutionLogEntryCollection();
        removedResults = new AdmExecutionLogEntryCollection();
        errorResults = new AdmExecutionLogEntryCollection();
      }

      CancellationType? cancellationType = null;
      // A group type change takes precedence over a plain cancellation when the summary's
      // cancellation kind is chosen.
      if (updatingResult is { IsGroupTypeChanged: true })
      {
        cancellationType = CancellationType.GroupTypeChanged;
      }
      else if (context.IsCancelled)
      {
        cancellationType = CancellationType.Default;
      }

      TimeSpan duration = context.ExecutionDuration;
      var updateSummaryOperation = new GroupMembershipUpdateSummaryOperation(pipelinedGroup, addedResults, removedResults, errorResults, duration, cancellationType, context.Exception);
      updateSummaryOperation.Execute(false);
    }

    /// <summary>
    /// Adds first, then removes. The corruption flag is stored as true before any change and as
    /// false only after both loops finish. A cancellation, an exception or an early return for a
    /// type change leaves it true, and NeedToUpdate then treats the group as due regardless of
    /// schedule.
    /// </summary>
    private MembershipUpdatingResult UpdateGroupMembership(IList<AdsPath> membersToAdd, IList<AdsPath> membersToRemove, CancellationToken cancellationToken)
    {
      var updatingResult = new MembershipUpdatingResult();

      // If the group is no longer rule-based, nothing is touched and the result only carries
      // IsGroupTypeChanged.
      if (!IsRuleBasedGroup())
      {
        updatingResult.IsGroupTypeChanged = true;
        return updatingResult;
      }

      SetGroupCorruptionFlag(true);

      var pipelinedGroup = GetGroupPipelined();

      if (!membersToAdd.IsNullOrEmpty())
      {
        cancellationToken.ThrowIfCancellationRequested();

        // Binding in bulk with objectSid loaded gives each add operation a bound member object.
        IList<IAdmObject> membersToBind = AdmObjectBinder.BindToObjects(membersToAdd, null, false, new[] { "objectSid" });

        int count = 0;
        foreach (IAdmObject memberObject in membersToBind)
        {
          cancellationToken.ThrowIfCancellationRequested();

          ModifyGroupMembershipOperation operation = null;
          try
          {
            count++;

            // The group type is checked again on every 10th member (10, 20, ...), so a group
            // switched away from rule-based mid-run stops within ten operations. Changes already
            // made stay, and the flag remains set.
            if (count % 10 == 0 && !IsRuleBasedGroup())
            {
              updatingResult.IsGroupTypeChanged = true;
              return updatingResult;
            }

            operation = new ModifyGroupMembershipOperation(pipelinedGroup, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, memberObject);
            // A failure of one member is caught below and logged as an error entry; the loop goes
            // on with the next member.
            operation.Execute(false);
            AdmOperationInfo operationInfo = operation.OperationInfo;
            // Each success entry takes the operation name as its message and copies the
            // operation's own execution log as sub-entries.
            var successEntry = new AdmExecutionLogEntry(0, MessageType.Information, operationInfo.OperationName, string.Empty);
            operationInfo.ExecutionLog.CopyTo(successEntry.SubEntries);
            updatingResult.AddedResults.Add(successEntry);
          }
          catch (Exception exception)
          {
            AdmOperationInfo operationInfo = operation.OperationInfo;
            // The entry's code comes from ExceptionHelper.ExtractHResult on the exception.
            var error = new AdmExecutionLogEntry(ExceptionHelper.ExtractHResult(exception), MessageType.Error, operationInfo.OperationName, string.Empty);
            operationInfo.ExecutionLog.CopyTo(error.SubEntries);
            updatingResult.ErrorResults.Add(error);
          }
        }
      }

      if (!membersToRemove.IsNullOrEmpty())
      {
        cancellationToken.ThrowIfCancellationRequested();

        // Same flow as the add loop, but with a delete operation and no extra attributes loaded
        // for binding.
        IList<IAdmObject> membersToBind = AdmObjectBinder.BindToObjects(membersToRemove, null, false, null);

        int count = 0;
        foreach (IAdmObject memberObject in membersToBind)
        {
          cancellationToken.ThrowIfCancellationRequested();

          ModifyGroupMembershipOperation operation = null;
          try
          {
            count++;

            if (count % 10 == 0 && !IsRuleBasedGroup())
            {
              updatingResult.IsGroupTypeChanged = true;
              return updatingResult;
            }

            operation = new ModifyGroupMembershipOperation(pipelinedGroup, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, memberObject);
            operation.Execute(false);
            AdmOperationInfo operationInfo = operation.OperationInfo;
            var successEntry = new AdmExecutionLogEntry(0, MessageType.Information, operationInfo.OperationName, string.Empty);
            operationInfo.ExecutionLog.CopyTo(successEntry.SubEntries);
            updatingResult.RemovedResults.Add(successEntry);
          }
          catch (Exception exception)
          {
            AdmOperationInfo operationInfo = operation.OperationInfo;
            var error = new AdmExecutionLogEntry(ExceptionHelper.ExtractHResult(exception), MessageType.Error, operationInfo.OperationName, string.Empty);
            operationInfo.ExecutionLog.CopyTo(error.SubEntries);
            updatingResult.ErrorResults.Add(error);
          }
        }
      }

      SetGroupCorruptionFlag(false);

      return updatingResult;
    }

    /// <summary>
    /// Binds a separate instance of the group by path and sets the service client context on it, so
    /// the actions run with that context. The pipelined wrapper is cached for the rest of the
    /// task's life.
    /// </summary>
    private AdmGroupPipelined GetGroupPipelined()
    {
      if (pipelinedGroupForActions != null)
      {
        return pipelinedGroupForActions;
      }

      var nonPipelinedGroup = (AdmGroup)AdmObjectBinder.BindToObject(((IAdmObject)group).ObjectInfo.Path, null, false, null);
      nonPipelinedGroup.ObjectInfo.ClientContext = PipelineProcessor.ServiceClientContext;
      pipelinedGroupForActions = (AdmGroupPipelined)nonPipelinedGroup.AsPipelined();
      return pipelinedGroupForActions;
    }
    #endregion

    #region Abort, Dispose
    /// <summary>
    /// Cancels the run's token so the worker stops at its next check before the base abort runs;
    /// once the run has finished, nothing is done.
    /// </summary>
    public override void Abort()
    {
      if (isFinished)
      {
        return;
      }

      if (cancellationTokenSource != null)
      {
        cancellationTokenSource.Cancel();
      }

      base.Abort();
    }

    /// <summary>
    /// Can run with no update in progress, as when the task never started; the marker is removed
    /// only if it was set.
    /// </summary>
    public void Dispose()
    {
      if (cancellationTokenSource != null)
      {
        cancellationTokenSource.Dispose();
      }

      if (!isGroupUpdating)
      {
        return;
      }

      SetGroupUpdatingInfo(false);
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Next run is the schedule's next time after the last update date, taken in local time. When
    /// another service owns updates for this group, a random delay of one to two times the
    /// ownership delay is added; for a 60 second delay that falls between 60 and 120 seconds. A
    /// nonzero result is cached for later calls.
    /// </summary>
    public override DateTime CalculateNextExecutionTime()
    {
      if (nextExecutionTime != DateTime.MinValue)
      {
        return nextExecutionTime;
      }

      GroupExtendingObject.GetInfoEx(new[] { "adm-GroupMembershipLastUpdateDate" }, 0);
      DateTime lastUpdateTimeUtc = AdmGroupHelper.GetMembershipLastUpdateDateUtc(GroupExtendingObject);
      DateTime lastUpdateTimeInLocalZone = lastUpdateTimeUtc.ToLocalTime();
      nextExecutionTime = groupMembershipUpdateSchedule.CalcNextRunTime(lastUpdateTimeInLocalZone);

      // The sync root is reloaded so the ownership check sees current data and not a cached owner.
      CrossServiceSyncRoot.Reload();
      if (nextExecutionTime != DateTime.MinValue && !RuleBasedGroupManager.IsGroupUpdateOwnsByCurrentService(CrossServiceSyncRoot))
      {
        TimeSpan delayTimeSpan = RuleBasedGroupHelper.CalculateChangeOwnershipDelay(GroupExtendingObject);
        double delayTimeSpanInDouble = delayTimeSpan.TotalSeconds;

        Random random = new Random();
        double delayInSeconds = (1 + random.NextDouble()) * delayTimeSpanInDouble;

        nextExecutionTime = nextExecutionTime.AddSeconds(delayInSeconds);
      }

      return nextExecutionTime;
    }

    /// <summary>
    /// Typed group handle, exposed to callers of the task.
    /// </summary>
    public Interop.Adsi.PersistentObjects.IAdmGroup2 Group
    {
      get { return group; }
    }
    /// <summary>
    /// Read from the group's object info; PrepareMembershipRules compares group rules against it to
    /// find self-references.
    /// </summary>
    public Guid GroupGuid
    {
      get { return ((IAdmObject)group).ObjectInfo.ObjectGuid; }
    }
    public IAdmObject GroupExtendingObject
    {
      get { return AdmObject; }
    }

    /// <summary>
    /// True once FinishTask has started; set in FinishTask before any other step.
    /// </summary>
    public bool IsFinished
    {
      get { return isFinished; }
    }

    /// <summary>
    /// Checks run in a fixed order: the group must be rule-based and startable, then a manual run
    /// or a set corruption flag forces an update, and otherwise the schedule decides. The out value
    /// is always computed first, even when the method returns false.
    /// </summary>
    public bool NeedToUpdate(DateTime nowDateTime, out DateTime nextExecutionTimeArg)
    {
      nextExecutionTimeArg = CalculateNextExecutionTime();

      if (!IsRuleBasedGroup())
      {
        return false;
      }

      if (!RuleBasedGroupManager.Instance.IsUpdateCanBeStarted(GroupGuid, GroupExtendingObject, CrossServiceSyncRoot))
      {
        return false;
      }

      if (manualUpdate)
      {
        return true;
      }

      if (IsGroupCorrupted())
      {
        return true;
      }

      // MinValue means the schedule gives no next run; a time later than now means the run is not
      // yet due.
      if (nextExecutionTimeArg == DateTime.MinValue || nextExecutionTimeArg > nowDateTime)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Unlike CalculateNextExecutionTime, this takes the next time from a given moment, not from
    /// the last update, and uses no cache or ownership delay.
    /// </summary>
    public DateTime CalculateNextExecutionTimeAfterNow(DateTime nowDateTime)
    {
      return groupMembershipUpdateSchedule.CalcNextRunTime(nowDateTime);
    }

    /// <summary>
    /// Without GetInfoEx the value comes from the property cache as it is; SetGroupCorruptionFlag
    /// writes it through SetInfoEx.
    /// </summary>
    private bool IsGroupCorrupted()
    {
      return GroupExtendingObject.GetAttributeValue("adm-GroupCorruptionFlag", false, false);
    }

    /// <summary>
    /// The membership type is reloaded on every call, so a change made while the task runs is seen
    /// at each check.
    /// </summary>
    private bool IsRuleBasedGroup()
    {
      GroupExtendingObject.GetInfoEx(new[] { "adm-GroupMembershipType" }, 0);
      // Value 1 is the only one treated as rule-based; a missing value falls back to 0.
      return GroupExtendingObject.GetAttributeValue("adm-GroupMembershipType", 0, false) == 1;
    }

    /// <summary>
    /// The marker is keyed by this service host's DNS name, so hosts add and remove only their own
    /// entry.
    /// </summary>
    private void SetGroupUpdatingInfo(bool value)
    {
      isGroupUpdating = value;

      string currentDnsHostName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;

      if (value)
      {
        RuleBasedGroupHelper.AppendUpdatingInfo(currentDnsHostName, GroupExtendingObject);
      }
      else
      {
        RuleBasedGroupHelper.RemoveUpdatingInfo(currentDnsHostName, GroupExtendingObject);
      }
    }

    private void SetGroupCorruptionFlag(bool value)
    {
      GroupExtendingObject.Put("adm-GroupCorruptionFlag", value);
      // Only this attribute is written, leaving other pending cached changes on the extending
      // object unsent.
      GroupExtendingObject.SetInfoEx(new[] { "adm-GroupCorruptionFlag" });
    }

    /// <summary>
    /// Builds a new sorted rule set and leaves the caller's rules unchanged. A query rule is
    /// rebuilt with its flags, base path and scope, but with criteria whose value references are
    /// already resolved. A group rule naming this group is dropped, and the matching include or
    /// exclude message goes into errors.
    /// </summary>
    private Interop.Adsi.BusinessUnits.IAdmBusinessUnitMembershipRules PrepareMembershipRules(Interop.Adsi.BusinessUnits.IAdmBusinessUnitMembershipRules rules, out List<string> errors)
    {
      errors = new List<string>();
      var newRules = new BusinessUnitMembershipRules(null, null, false);
      // Replace the rule by diving rule of the same type but with different criteria and scope
      for (int i = 0; i < rules.Count; i++)
      {
        var currentRule = rules.GetObject(i);
        if (currentRule.Type == Interop.Adsi.BusinessUnits.ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY)
        {
          var ruleCast = (BusinessUnitQueryRule)currentRule;
          var ctx = CreateResolveValueReferenceContext();
          // Value references in the criteria are replaced with concrete values through the context
          // built below.
          var ruleCriteria = ((Directory.Criteria.Criteria)ruleCast.GetCriteria()).ResolveValueReferences(ctx, CriteriaResolveValueReferenceOptions.None, out _);

          BusinessUnitQueryRule newRule = (BusinessUnitQueryRule)newRules.Create(Interop.Adsi.BusinessUnits.ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY);
          newRule.Exclude = ruleCast.Exclude;
          newRule.Disabled = ruleCast.Disabled;
          newRule.BaseObjectPath = ruleCast.BaseObjectPath;
          newRule.SetCriteria(ruleCriteria);
          newRule.Scope = ruleCast.Scope;
          currentRule = newRule;
        }
        var groupRule = currentRule as BusinessUnitGroupRule;
        // A rule that includes or excludes this group's own members is left out of newRules.
        if (groupRule != null && groupRule.GroupGuid == GroupGuid)
        {
          errors.Add(groupRule.Exclude ? Strings.CanNotExcludeMembersOfRuleBasedGroupFromItself : Strings.CanNotIncludeMembersOfRuleBasedGroupToItself);
          continue;
        }

        newRules.Add(currentRule);
      }
      // Sorted again, since the rebuilt set is filled in original order and the builder may rely
      // on rule order.
      newRules.Sort();
      return newRules;
    }

    /// <summary>
    /// Bundles an alias resolver over the cached attribute aliases, a retriever that supplies
    /// adm-CurrentDateTime, and a syntax detector from the service schema.
    /// </summary>
    private static ResolveValueReferenceContext CreateResolveValueReferenceContext()
    {
      var aliasResolver = new PlainPropertyAliasResolver(AttributeAliasCache.Instance.GetAttributeAliases());
      var valueRetriever = new CustomPropertyValueRetriever();
      valueRetriever.AddCustomValue("adm-CurrentDateTime",
        Adsi.AdmObject.CurrentDateTime);

      var propertyTypeDetector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);

      return new ResolveValueReferenceContext(aliasResolver, valueRetriever, propertyTypeDetector);
    }
    #endregion

    #region Nested Classes
    /// <summary>
    /// Holds one run's timing, token, result, exception and cancellation state; its Dispose is what
    /// ends the run.
    /// </summary>
    private class ExecutionContext : IDisposable
    {
      private readonly GroupMembershipUpdateTask task;
      private readonly Stopwatch stopwatch;
      private readonly CancellationToken cancellationToken;

      private Exception exception;
      private MembershipUpdatingResult updatingResult;
      private bool isCancelled;

      private DateTime finishTime;
      private TimeSpan executionDuration;

      public ExecutionContext(GroupMembershipUpdateTask task, Stopwatch stopwatch, CancellationToken cancellationToken)
      {
        this.task = task;
        this.stopwatch = stopwatch;
        this.cancellationToken = cancellationToken;
      }

      public void Dispose()
      {
        // Guard so FinishTask runs once even if Dispose is called again.
        if (task.isFinished)
        {
          return;
        }

        // Finish time and duration are captured before FinishTask reads them to store the last
        // update date and duration.
        finishTime = DateTime.Now;
        stopwatch.Stop();
        executionDuration = stopwatch.Elapsed;

        task.FinishTask(this);
      }

      public CancellationToken CancellationToken
      {
        get { return cancellationToken; }
      }
      public DateTime FinishTime
      {
        get { return finishTime; }
      }
      public TimeSpan ExecutionDuration
      {
        get { return executionDuration; }
      }
      public Exception Exception
      {
        get { return exception; }
        set { exception = value; }
      }
      public MembershipUpdatingResult UpdatingResult
      {
        get { return updatingResult; }
        set { updatingResult = value; }
      }
      public bool IsCancelled
      {
        get { return isCancelled; }
      }
      /// <summary>
      /// Only sets the flag; it does not touch the token source.
      /// </summary>
      public void Cancel()
      {
        isCancelled = true;
      }
    }

    /// <summary>
    /// One pipelined add or delete of a single member, carried out as a rule-based membership
    /// action sent by the service.
    /// </summary>
    private class ModifyGroupMembershipOperation : PipelinedObjectOperation
    {
      private readonly Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM operationType;
      private readonly IAdmObject objectToAdd;

      public ModifyGroupMembershipOperation(AdmObjectPipelined parentObject, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM operationType, IAdmObject objectToAdd) : base(parentObject)
      {
        this.operationType = operationType;
        this.objectToAdd = objectToAdd;
      }

      /// <summary>
      /// The operation name comes from a command built with resolveValueRefs set to false.
      /// </summary>
      protected override string BuildOperationNameWithoutCommand()
      {
        var commandTemplate = CreateCommand(false);
        return BuildOperationName(commandTemplate);
      }

      protected override ICommand CreateCommand(bool resolveValueRefs)
      {
        var clientContext = ParentObject.ObjectInfo.ClientContext;
        var action = new ModifyRuleBasedGroupMembershipAction(operationType, objectToAdd, clientContext, false);
        return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Service, clientContext);
      }
    }

    /// <summary>
    /// Pipelined operation that logs one summary command with counts, duration, a cancellation flag
    /// and the run's log entries.
    /// </summary>
    private class GroupMembershipUpdateSummaryOperation : PipelinedObjectOperation
    {
      private readonly AdmExecutionLogEntryCollection addedResults;
      private readonly AdmExecutionLogEntryCollection removedResults;
      private readonly AdmExecutionLogEntryCollection errorResults;
      private readonly TimeSpan lastUpdateDuration;
      private readonly CancellationType? cancellationType;
      private readonly Exception exception;

      public GroupMembershipUpdateSummaryOperation(AdmObjectPipelined parentObject,
        AdmExecutionLogEntryCollection addedResults,
        AdmExecutionLogEntryCollection removedResults,
        AdmExecutionLogEntryCollection errorResults,
        TimeSpan lastUpdateDuration,
        CancellationType? cancellationType,
        Exception exception = null
        ) : base(parentObject)
      {
        this.addedResults = addedResults;
        this.removedResults = removedResults;
        this.errorResults = errorResults;
        this.lastUpdateDuration = lastUpdateDuration;
        this.cancellationType = cancellationType;
        this.exception = exception;
      }

      protected override string BuildOperationNameWithoutCommand()
      {
        var commandTemplate = CreateCommand();
        return BuildOperationName(commandTemplate);
      }

      /// <summary>
      /// The logs are copied only into the command being executed, not into the one built just for
      /// the operation name.
      /// </summary>
      protected override ICommand CreateCommand(bool resolveValueRefs)
      {
        var command = CreateCommand();
        CopyExecutionLogsIntoCommand(command);
        return command;
      }

      private ICommand CreateCommand()
      {
        // A null collection counts as zero.
        int addedChangesCount = addedResults?.Count ?? 0;
        int removedChangesCount = removedResults?.Count ?? 0;
        int errorChangesCount = errorResults?.Count ?? 0;

        // A run-level exception counts as one extra error, matching the entry
        // CopyExecutionLogsIntoCommand adds for it.
        if (exception != null)
        {
          errorChangesCount++;
        }

        var clientContext = ParentObject.ObjectInfo.ClientContext;
        var action = new GroupMembershipUpdateSummaryAction(addedChangesCount, removedChangesCount, errorChangesCount,
          lastUpdateDuration, cancellationType.HasValue, clientContext, false);
        return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Service, clientContext);
      }

      private void CopyExecutionLogsIntoCommand(ICommand command)
      {
        if (exception != null)
        {
          // The exception message goes first in the log, under a fixed error code.
          AdmExecutionLogEntry entry = new AdmExecutionLogEntry(unchecked((int)0x80004005), MessageType.Error, exception.Message, string.Empty);
          command.ExecutionLog.Add(entry);
        }

        int addedChangesCount = addedResults?.Count ?? 0;
        int removedChangesCount = removedResults?.Count ?? 0;
        int errorChangesCount = errorResults?.Count ?? 0;
        int allChangesCount = addedChangesCount + removedChangesCount + errorChangesCount;

        try
        {
          if (errorResults != null)
          {
            // Entries are copied in the order errors, adds, removes under a 1000 limit. Example:
            // 400 errors and 900 adds give 1300, over the limit, so adds are copied with 1000 -
            // 400 = 600 passed and a message reporting 1000 of 1700 changes is added, assuming 400
            // removes. Removes are then skipped by the return.
            if (errorChangesCount > 1000)
            {
              errorResults.CopyTo(command.ExecutionLog, 1000);
              AddLimitationMessage(command.ExecutionLog, 1000, allChangesCount);
              return;
            }
            else
            {
              errorResults.CopyTo(command.ExecutionLog);
            }
          }

          if (addedResults != null)
          {
            if (errorChangesCount + addedChangesCount > 1000)
            {
              int fromIndex = 1000 - errorChangesCount;
              addedResults.CopyTo(command.ExecutionLog, fromIndex);
              AddLimitationMessage(command.ExecutionLog, 1000, allChangesCount);
              return;
            }
            else
            {
              addedResults.CopyTo(command.ExecutionLog);
            }
          }

          if (removedResults != null)
          {
            if (errorChangesCount + addedChangesCount + removedChangesCount > 1000)
            {
              int fromIndex = 1000 - (errorChangesCount + addedChangesCount);
              removedResults.CopyTo(command.ExecutionLog, fromIndex);
              AddLimitationMessage(command.ExecutionLog, 1000, allChangesCount);
              return;
            }
            else
            {
              removedResults.CopyTo(command.ExecutionLog);
            }
          }
        }
        finally
        {
          // In finally, so the cancellation message is added even after an early return at the
          // limit.
          if (cancellationType.HasValue)
          {
            string message = Strings.OperationWasCanceled;
            if (CancellationType.GroupTypeChanged == cancellationType.Value)
            {
              message += ". " + Strings.ErrorGroupIsNotRuleBased;
            }
            command.ExecutionLog.Add(new AdmExecutionLogEntry(0, MessageType.Information, message, string.Empty));
          }
        }
      }

      /// <summary>
      /// Formats the current-culture notice that only the first limit of all changes is shown.
      /// </summary>
      private static void AddLimitationMessage(Interop.IAdmExecutionLogEntryCollection executionLog, int limit, int allChangesCount)
      {
        string formattedMessage = string.Format(CultureInfo.CurrentCulture, Strings.FirstOperationsShownTemplate, limit, allChangesCount);
        executionLog.Add(new AdmExecutionLogEntry(0, MessageType.Information, formattedMessage, string.Empty));
      }
    }

    /// <summary>
    /// Logs of one membership pass plus a flag set when the group stopped being rule-based during
    /// it.
    /// </summary>
    private class MembershipUpdatingResult
    {
      private readonly AdmExecutionLogEntryCollection addedResults;
      private readonly AdmExecutionLogEntryCollection removedResults;
      private readonly AdmExecutionLogEntryCollection errorResults;
      private bool isGroupTypeChanged;

      public MembershipUpdatingResult()
      {
        addedResults = new AdmExecutionLogEntryCollection();
        removedResults = new AdmExecutionLogEntryCollection();
        errorResults = new AdmExecutionLogEntryCollection();
      }

      public AdmExecutionLogEntryCollection AddedResults
      {
        get { return addedResults; }
      }
      public AdmExecutionLogEntryCollection RemovedResults
      {
        get { return removedResults; }
      }
      public AdmExecutionLogEntryCollection ErrorResults
      {
        get { return errorResults; }
      }
      public bool IsGroupTypeChanged
      {
        get { return isGroupTypeChanged; }
        set { isGroupTypeChanged = value; }
      }
    }

    /// <summary>
    /// Existing members keyed by GUID, each with a matched flag. Members in Azure AD domains are
    /// also reachable through their onPremisesObjectGuid, so a rule result carrying the on-premises
    /// GUID ticks off the cloud member.
    /// </summary>
    private class GroupMembers
    {
      private readonly Dictionary<Guid, bool> memberMap;
      private readonly Dictionary<Guid, Guid> syncSource2MemberMap;

      public GroupMembers(IDictionary<Guid, AdsPath> memberMap)
      {
        this.memberMap = new Dictionary<Guid, bool>(memberMap.Count);

        List<AdsPath> adSyncedUserPaths = new List<AdsPath>(memberMap.Count);
        foreach (KeyValuePair<Guid, AdsPath> member in memberMap)
        {
          this.memberMap.Add(member.Key, false);
          // A member without a path is kept in the map but cannot be looked up by on-premises
          // GUID.
          if (member.Value == null)
          {
            continue;
          }
          var managedDomain = ManagedDomainServices.GetManagedDomainFor(member.Value, false);
          if (managedDomain != null && managedDomain.DirectoryType == DirectoryType.AzureAD)
          {
            adSyncedUserPaths.Add(member.Value);
          }
        }

        this.syncSource2MemberMap = new Dictionary<Guid, Guid>(adSyncedUserPaths.Count);
        if (adSyncedUserPaths.Count > 0)
        {
          var objects = AdmObjectBinder.BindToObjects(adSyncedUserPaths, null, false, new[]
          {
            "onPremisesObjectGuid"
          });

          foreach (var user in objects)
          {
            Guid? onPremisesObjectGuid = ((Interop.Adsi.Cache.IADsPropertyList)user).GetGuidAttributeValue("onPremisesObjectGuid");
            // The first member with a given on-premises GUID is kept; later duplicates are
            // ignored.
            if (onPremisesObjectGuid.HasValue && !syncSource2MemberMap.ContainsKey(onPremisesObjectGuid.Value))
            {
              syncSource2MemberMap.Add(onPremisesObjectGuid.Value, user.ObjectInfo.ObjectGuid);
            }
          }
        }
      }

      /// <summary>
      /// Maps an on-premises GUID to its cloud member first, then marks the member as matched.
      /// Returns false only when neither GUID is a current member.
      /// </summary>
      public bool Remove(Guid objectGuid)
      {
        if (syncSource2MemberMap.TryGetValue(objectGuid, out var memberGuid))
        {
          objectGuid = memberGuid;
        }

        if (memberMap.ContainsKey(objectGuid))
        {
          memberMap[objectGuid] = true;
          return true;
        }

        return false;
      }

      /// <summary>
      /// Unmatched members, returned as GUID-based paths, are the ones the rules no longer produce.
      /// </summary>
      public IList<AdsPath> GetMemberPaths()
      {
        var memberPaths = new List<AdsPath>();
        foreach (var member in memberMap)
        {
          if (!member.Value)
          {
            memberPaths.Add(new AdsPath(member.Key));
          }
        }

        return memberPaths;
      }
    }
    /// <summary>
    /// Kind of stop reported in the summary; GroupTypeChanged adds the not-rule-based message to
    /// the cancellation text.
    /// </summary>
    private enum CancellationType
    {
      Default = 0,
      GroupTypeChanged = 1,
    }
    #endregion
  }
}
