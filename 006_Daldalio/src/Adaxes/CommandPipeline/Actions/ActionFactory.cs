/*
 * Maps the directory object class name of a pipeline action to the .NET type that implements it,
 * and builds instances of that type by reflection. GetActionType is the lookup table. Create
 * passes its result to Activator together with the client context and the pipelined flag, so every
 * mapped type needs a public constructor that accepts those two arguments.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

static class ActionFactory
{
    /// <summary>
    /// Matching is an exact, case-sensitive string comparison, so "adm-searchaction" does not match
    /// "adm-SearchAction". Any name not in the table, including null, reaches the discard arm and
    /// throws NotImplementedException instead of returning null. Some names differ from their type
    /// names: "adm-ModifyO365AccountAction" maps to ModifyM365AccountAction and
    /// "adm-CreateObjectAction" maps to CreateObjectActionEx.
    /// </summary>
    public static Type GetActionType(string objectClass)
    {
        return objectClass switch
        {
            "adm-CreateObjectAction" => typeof(CreateObjectActionEx),
            "adm-SetPropertiesAction" => typeof(SetPropertiesAction),
            "adm-CopyMoveAction" => typeof(CopyMoveAction),
            "adm-ChangeGroupMembershipAction" => typeof(ChangeGroupMembershipAction),
            "adm-CancelOperationAction" => typeof(CancelOperationAction),
            "adm-ComparePropertyAction" => typeof(ComparePropertyAction),
            "adm-DeleteObjectAction" => typeof(DeleteObjectAction),
            "adm-GetPropertiesAction" => typeof(GetPropertiesAction),
            "adm-ApprovalRequestInfoAction" => typeof(ApprovalRequestInfoAction),
            "adm-RequestApprovalAction" => typeof(RequestApprovalAction),
            "adm-SearchAction" => typeof(SearchAction),
            "adm-ProcessSearchResultsAction" => typeof(ProcessSearchResultsAction),
            "adm-CreateHomeDirectoryAction" => typeof(CreateHomeDirectoryAction),
            "adm-DeleteHomeDirectoryAction" => typeof(DeleteHomeDirectoryAction),
            "adm-MoveHomeDirectoryAction" => typeof(MoveHomeDirectoryAction),
            "adm-ShareHomeDirectoryAction" => typeof(ShareHomeDirectoryAction),
            "adm-DeleteHomeDirectoryShareAction" => typeof(DeleteHomeDirectoryShareAction),
            "adm-ArchiveHomeDirectoryAction" => typeof(ArchiveHomeDirectoryAction),
            "adm-ResetPasswordAction" => typeof(ResetPasswordAction),
            "adm-ChangePasswordAction" => typeof(ChangePasswordAction),
            "adm-RunScriptAction" => typeof(RunScriptAction),
            "adm-ExchangeTaskAction" => typeof(ExchangeTaskAction),
            "adm-SendMailNotificationAction" => typeof(SendMailNotificationAction),
            "adm-CustomCommandAction" => typeof(CustomCommandAction),
            "adm-SendSmsAction" => typeof(SendSmsAction),
            "adm-ScheduledTaskAction" => typeof(ScheduledTaskAction),
            "adm-SetAccountOptionsAction" => typeof(SetAccountOptionsAction),
            "adm-SetExchangeMailParametersAction" => typeof(SetExchangeMailParametersAction),
            "adm-MoveExchangeMailboxAction" => typeof(MoveExchangeMailboxAction),
            "adm-ExportExchangeMailboxAction" => typeof(ExportExchangeMailboxAction),
            "adm-LyncEnableDisableAction" => typeof(LyncEnableDisableAction),
            "adm-ModifyO365AccountAction" => typeof(ModifyM365AccountAction),
            "adm-GenerateReportAction" => typeof(GenerateReportAction),
            "adm-BuildReportOverviewAction" => typeof(BuildReportOverviewAction),
            "adm-ReportDocumentAction" => typeof(ReportDocumentAction),
            "adm-RestoreDeletedObjectAction" => typeof(RestoreDeletedObjectAction),
            "adm-SelfScheduleReportAction" => typeof(SelfScheduleReportAction),
            "adm-CancelMeetingsAction" => typeof(CancelMeetingsAction),
            "adm-ConvertMailboxAction" => typeof(ConvertMailboxAction),
            "adm-UnlockAccountAction" => typeof(UnlockAccountAction),
            "adm-RevokeM365SignInSessionsAction" => typeof(RevokeM365SignInSessionsAction),
            "adm-ResetMfaAction" => typeof(ResetMfaAction),
            _ => throw new NotImplementedException()
        };
    }

    /// <summary>
    /// Exceptions from GetActionType propagate unchanged. Activator.CreateInstance picks the
    /// constructor from the runtime argument types, so a mapped type without a matching
    /// (ClientContext, bool) constructor fails with MissingMethodException. The cast then requires
    /// the instance to implement IAdmAction, or it throws InvalidCastException.
    /// </summary>
    public static IAdmAction Create(string objectClass, ClientContext clientContext, bool pipelined)
    {
        return (IAdmAction)Activator.CreateInstance(GetActionType(objectClass), clientContext, pipelined)!;
    }
}
