using System;
using System.Globalization;
using System.Net;

using Daldalio.Adaxes;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Scripting;

/// <summary>
/// Script context for a command running in the pipeline. It adds cancellation and approval
/// submission on top of the action/condition context.
/// </summary>
public class ExecuteScriptContext : ExecuteScriptContextActionConditionBase
{
    private readonly Guid commandId;

    private bool isExecutionCancelled;
    private string cancellationReason;

    public ExecuteScriptContext(
        IAdmTop targetObject,
        Guid commandId,
        IAdmAction action,
        ClientContext clientContext,
        NetworkCredential runAs)
        : base(targetObject, action, clientContext, runAs)
    {
        // Guid.Empty means the script is not running inside a pipeline command, which makes
        // SubmitForApproval refuse to run.
        this.commandId = commandId;
    }

    /// <summary>
    /// Cancels execution of the pipeline but does not stop execution of the script within which the call to this method is made.
    /// </summary>
    public void Cancel(string reason)
    {
        // Only records the request. The exception is raised in PerformPostExecutionTasks after the
        // script finishes, and a later call replaces the earlier reason.
        this.isExecutionCancelled = true;
        this.cancellationReason = reason;
    }

    internal override void PerformPostExecutionTasks()
    {
        // Base tasks run first, so they are not skipped when a cancellation exception is thrown.
        base.PerformPostExecutionTasks();

        if (this.isExecutionCancelled)
        {
            throw new CancelCommandException(this.cancellationReason);
        }
    }

    /// <summary>
    /// Bundles the operation with a new approval request and a request for approval condition
    /// and puts it in a pipeline for approval.
    /// </summary>
    /// <param name="approverDNs">DNs of users and/or groups designated to be approvers for the request.</param>
    /// <param name="managerOfRequestorIsApprover">Specifies whether approver is the manager of the user requesting the operation.</param>
    /// <param name="ownerOfRequestorOUIsApprover">Specifies whether approver is the owner of the OU containing the user requesting the operation.</param>
    /// <param name="managerOfTargetObjectIsApprover">Specifies whether approver is the manager of the object for which the request for operation is to be submitted.</param>
    /// <param name="ownerOfTargetObjectOUIsApprover">Specifies whether an approver is the owner of the OU containing the object for which the request for operation is to be submitted.</param>
    public void SubmitForApproval(
        String[] approverDNs,
        Boolean managerOfRequestorIsApprover, Boolean ownerOfRequestorOUIsApprover,
        Boolean managerOfTargetObjectIsApprover, Boolean ownerOfTargetObjectOUIsApprover)
    {
        if (this.commandId == Guid.Empty)
        {
            throw new InvalidOperationException(Strings.ErrorCantRequestApprovalOperationNotInPipeline);
        }

        ICommand currentCommand;
        try
        {
            currentCommand = PipelineProcessor.CommandQueue.GetCommand(this.commandId);
        }
        catch (Exception e)
        {
            throw new InvalidOperationException(Strings.ErrorOperationToSubmitForApprovalNotInPipeline, e);
        }

        // Null or empty DNs are skipped. A DN whose object class is "group" (compared ignoring
        // case) becomes an approver group, and every other class becomes an individual approver.
        var approversInfo = new RequestApproversInfo(this.ClientContext, false);

        if (approverDNs != null)
        {
            foreach (String approverDN in approverDNs)
            {
                if (String.IsNullOrEmpty(approverDN))
                {
                    continue;
                }
                var approver = AdmObjectBinder.BindToObject(
                    new AdsPath("Adaxes:", null, approverDN), this.ClientContext, false, null);
                if (StringComparer.OrdinalIgnoreCase.Equals(((IADs)approver).Class, "group"))
                {
                    approversInfo.ApproverGroups.Add((IAdmGroup)approver);
                }
                else
                {
                    approversInfo.ApproverTrustees.Add((IAdmTop)approver);
                }
            }
        }

        approversInfo.ManagerOfTrusteeIsApprover = managerOfRequestorIsApprover;
        approversInfo.OwnerOfRequestorOUIsApprover = ownerOfRequestorOUIsApprover;
        approversInfo.ManagerOfTargetObjectIsApprover = managerOfTargetObjectIsApprover;
        approversInfo.OwnerOfTargetObjectOUIsApprover = ownerOfTargetObjectOUIsApprover;

        // Approval wraps the parent command. A command without a parent cannot be submitted, even
        // though it was found in the queue.
        Guid parentCommandId = PipelineProcessor.CommandQueue.GetParentCommandId(this.commandId);
        if (parentCommandId == Guid.Empty)
        {
            throw new InvalidOperationException(Strings.ErrorCantRequestApprovalOperationNotInPipeline);
        }

        ICommand parentCommand;
        try
        {
            parentCommand = PipelineProcessor.CommandQueue.GetCommand(parentCommandId);
        }
        catch (Exception e)
        {
            throw new InvalidOperationException(Strings.ErrorParentOperationToSubmitForApprovalNotInPipeline, e);
        }

        var approvalAction = (IAdmRequestApprovalAction)BusinessRulesCommandProcessorHelper.CreateRequestApprovalAction(
            parentCommand, approversInfo, null);

        ICommandAction approvalActionAsCommandAction = approvalAction as ICommandAction;
        if (approvalActionAsCommandAction == null)
        {
            throw new InvalidCastException(String.Format(CultureInfo.CurrentCulture,
                Strings.ErrorInvalidCastTemplate, approvalAction.GetType(), typeof(ICommandAction)));
        }

        // The approval command gets a clone of the parent's target so that later changes to the
        // live object do not alter what is being approved.
        IAdmObject objectToApprove = (IAdmObject)((ICloneable)parentCommand.TargetObject).Clone();
        ICommand approvalCommand = approvalActionAsCommandAction.ToCommand(
            objectToApprove, CommandSender.Service, currentCommand.ClientContext);
        // The approval command is inserted relative to the current command and its parent, and the
        // event fires only after the insertion.
        PipelineProcessor.CommandQueue.Insert(approvalCommand, currentCommand.Id, parentCommandId);
        PipelineProcessor.FireCommandInsertedEvent(approvalCommand, currentCommand);
    }
}
