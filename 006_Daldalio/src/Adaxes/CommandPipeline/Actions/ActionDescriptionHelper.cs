/*
 * Picks localized action-name templates for group-membership and rename actions from two flags:
 * whether the text starts capitalized and which variant of the action applies. Each method is a
 * stateless two-level choice that returns the template unformatted, so callers fill in its
 * placeholders themselves.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

static class ActionDescriptionHelper
{
    /// <summary>
    /// Only the REMOVE value selects a remove template; every other enum value falls through to the
    /// add template. For example, (REMOVE, true) yields RemoveMemberFromPresentSpecificCapitalized
    /// and (any other value, false) yields AddMemberToPresentSpecific.
    /// </summary>
    public static string GetChangeGroupMembershipTemplate(ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM actionType, bool isCapitalized)
    {
        return isCapitalized
            ? actionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE
                ? ActionNameTemplates.RemoveMemberFromPresentSpecificCapitalized
                : ActionNameTemplates.AddMemberToPresentSpecificCapitalized
            : actionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE
                ? ActionNameTemplates.RemoveMemberFromPresentSpecific
                : ActionNameTemplates.AddMemberToPresentSpecific;
    }

    /// <summary>
    /// Same selection rule as GetChangeGroupMembershipTemplate, applied to the template set without
    /// From/To in its names; non-REMOVE values again map to the add template.
    /// </summary>
    public static string GetChangeTheObjToGroupMembershipTemplate(ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM actionType, bool isCapitalized)
    {
        return isCapitalized
            ? actionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE
                ? ActionNameTemplates.RemoveMemberPresentSpecificCapitalized
                : ActionNameTemplates.AddMemberPresentSpecificCapitalized
            : actionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE
                ? ActionNameTemplates.RemoveMemberPresentSpecific
                : ActionNameTemplates.AddMemberPresentSpecific;
    }

    /// <summary>
    /// Chooses among the "this group" templates by the same rule: REMOVE gives a remove template,
    /// and anything else gives an add template.
    /// </summary>
    public static string GetChangeThisGroupMembershipTemplate(ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM actionType, bool isCapitalized)
    {
        return isCapitalized
            ? actionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE
                ? ActionNameTemplates.RemoveMemberFromThisGroupPresentSpecificCapitalized
                : ActionNameTemplates.AddMemberToThisGroupPresentSpecificCapitalized
            : actionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE
                ? ActionNameTemplates.RemoveMemberFromThisGroupPresentSpecific
                : ActionNameTemplates.AddMemberToThisGroupPresentSpecific;
    }

    /// <summary>
    /// includeObjectName true picks the Rename templates and false picks the RenameTo templates.
    /// For example, (false, true) returns RenameToPresentSpecificCapitalized.
    /// </summary>
    public static string GetRenameTemplate(bool includeObjectName, bool isCapitalized)
    {
        return isCapitalized
            ? (includeObjectName
                ? ActionNameTemplates.RenamePresentSpecificCapitalized
                : ActionNameTemplates.RenameToPresentSpecificCapitalized)
            : (includeObjectName
                ? ActionNameTemplates.RenamePresentSpecific
                : ActionNameTemplates.RenameToPresentSpecific);
    }
}
