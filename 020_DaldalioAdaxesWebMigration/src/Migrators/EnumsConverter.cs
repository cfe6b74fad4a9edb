/*
 * Translates the migration's legacy Web UI settings, given as enum values or string names, into
 * the matching ADM_WEBUI_* interop enumeration values. Each public method is a self-contained
 * switch over one source type, so the methods share no state and can be called in any order. Any
 * input with no matching case goes to the default branch, which throws
 * InvalidEnumArgumentException. Its message is built from Strings.ErrorConvertEnumTemplate, the
 * rejected input and the full name of the target enum type. The string constants are case labels
 * in ConvertActionName, and six of them are also case labels in ConvertOperationName, so each of
 * those literals drives two mappings.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange;

namespace Daldalio.Adaxes.Web.Migration.Migrators {
   /// <summary>
   /// Stateless lookup tables written as switches: a new legacy value needs its own case here, or
   /// the converter throws for it during migration.
   /// </summary>
   static class EnumsConverter {
      /// <summary>
      /// Action names as they appear in the legacy configuration. They are const so they can serve
      /// as switch case labels. ConvertActionName uses every one of them, and ConvertOperationName
      /// reuses the change-password, disable, enable, reset-password, send-SMS and unlock names, so
      /// editing one of those values changes both conversions at once.
      /// </summary>
      internal const string CreateObjectActionName = "createObject";
      internal const string DisableAccountActionName = "disableAccount";
      internal const string EnableAccountActionName = "enableAccount";
      internal const string UnlockAccountActionName = "unlockAccount";
      internal const string AddGroupMemberActionName = "addGroupMember";
      internal const string RemoveGroupMemberActionName = "removeGroupMember";
      internal const string ManageGroupMembershipActionName = "manageGroupMembership";
      internal const string ModifyObjectActionName = "modifyObject";
      internal const string ResetPasswordActionName = "resetPassword";
      internal const string ChangePasswordActionName = "changePassword";
      internal const string DeleteObjectActionName = "deleteObject";
      internal const string CustomCommandActionName = "customCommand";
      internal const string CreateExchangeMailboxActionName = "createExchangeMailbox";
      internal const string MoveExchangeMailboxActionName = "moveExchangeMailbox";
      internal const string ModifyExchangePropertiesActionName = "modifyExchangeProperties";
      internal const string MoveObjectActionName = "moveObject";
      internal const string CopyObjectActionName = "copyObject";
      internal const string ExternalLinkActionName = "externalLink";
      internal const string SendSmsActionName = "sendSms";
      internal const string ViewObjectActionName = "viewObject";
      internal const string ModifyO365PropertiesActionName = "modifyO365Properties";

      /// <summary>
      /// Maps each of the four named distortion levels one to one by name; the order of the cases
      /// has no effect. A value that is not one of these members, such as an integer cast to the
      /// enum, matches no case and throws.
      /// </summary>
      public static ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM ConvertFontDistortionLevel(FontDistortionLevel fontDistortionLevel) {
         switch (fontDistortionLevel) {
            case FontDistortionLevel.None:
               return ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.ADM_WEBUI_FONTDISTORTION_NONE;
            case FontDistortionLevel.High:
               return ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.ADM_WEBUI_FONTDISTORTION_HIGH;
            case FontDistortionLevel.Low:
               return ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.ADM_WEBUI_FONTDISTORTION_LOW;
            case FontDistortionLevel.Medium:
               return ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.ADM_WEBUI_FONTDISTORTION_MEDIUM;
            default:
               // The rejected value is formatted into the message with the current culture. For an
               // enum argument this prints the member name, or the bare number when the value has
               // no name.
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, fontDistortionLevel, typeof( ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// System.Drawing.FontStyle is a flags enum, but this switch accepts only the five single
      /// values. A combination such as Bold (1) | Italic (2) = 3 matches no case and throws.
      /// Regular is 0, so a default-initialised FontStyle converts to the regular style instead of
      /// failing.
      /// </summary>
      public static ADM_WEBUI_FONTSTYLE_ENUM ConvertFontStyle(FontStyle fontStyle) {
         switch (fontStyle) {
            case FontStyle.Bold:
               return ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_BOLD;
            case FontStyle.Italic:
               return ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_ITALIC;
            case FontStyle.Regular:
               return ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_REGULAR;
            case FontStyle.Strikeout:
               return ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_STRIKEOUT;
            case FontStyle.Underline:
               return ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_UNDERLINE;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, fontStyle, typeof( ADM_WEBUI_FONTSTYLE_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// One-to-one mapping of the four noise levels. None has its own case, so a "no noise"
      /// setting converts instead of throwing.
      /// </summary>
      public static ADM_WEBUI_NOISELEVEL_ENUM ConvertNoiseLevel(NoiseLevel noiseLevel) {
         switch (noiseLevel) {
            case NoiseLevel.High:
               return ADM_WEBUI_NOISELEVEL_ENUM.ADM_WEBUI_NOISELEVEL_HIGH;
            case NoiseLevel.Low:
               return ADM_WEBUI_NOISELEVEL_ENUM.ADM_WEBUI_NOISELEVEL_LOW;
            case NoiseLevel.Medium:
               return ADM_WEBUI_NOISELEVEL_ENUM.ADM_WEBUI_NOISELEVEL_MEDIUM;
            case NoiseLevel.None:
               return ADM_WEBUI_NOISELEVEL_ENUM.ADM_WEBUI_NOISELEVEL_NONE;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, noiseLevel, typeof( ADM_WEBUI_NOISELEVEL_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// Maps where a directory grid view is used to the interop grid-view component value.
      /// Unspecified has an explicit case, so an unset usage converts instead of throwing. Several
      /// target names are shortened forms of the source names, for example BusinessUnitViewer maps
      /// to the BUSSUNITVIEWER value and SelectObjectControl to SELECTOBJECTCTRL.
      /// </summary>
      public static ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM ConvertDirectoryGridViewUsage(DirectoryGridViewUsage directoryGridViewUsage) {
         switch (directoryGridViewUsage) {
            case DirectoryGridViewUsage.Unspecified:
               return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_UNSPECIFIED_GRIDVIEW;
            case DirectoryGridViewUsage.BasketComponent:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_BASKETCOMPONENT_GRIDVIEW;
            case DirectoryGridViewUsage.BrowseActiveDirectory:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_BROWSE_GRIDVIEW;
            case DirectoryGridViewUsage.BusinessUnitViewer:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_BUSSUNITVIEWER_GRIDVIEW;
            case DirectoryGridViewUsage.FavoritesComponent:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_FAVORITESCOMPONENT_GRIDVIEW;
            case DirectoryGridViewUsage.GroupMembersSection:
               return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GROUPMEMBERSSECTION_GRIDVIEW;
            case DirectoryGridViewUsage.MyDepartmentComponent:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_MYDEPARTMENTCOMPONENT_GRIDVIEW;
            case DirectoryGridViewUsage.MyManagedObjectsComponent:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_MYMANAGEDOBJECTS_GRIDVIEW;
            case DirectoryGridViewUsage.MyTeamComponent:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_MYTEAMCOMPONENT_GRIDVIEW;
            case DirectoryGridViewUsage.ParentGroupSection:
               return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_PARENTGROUPSECTION_GRIDVIEW;
            case DirectoryGridViewUsage.ReportsComponent:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_REPORTSCOMPONENT_GRIDVIEW;
            case DirectoryGridViewUsage.SearchComponent:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_SEARCHCOMPONENT_GRIDVIEW;
            case DirectoryGridViewUsage.SelectObjectControl:
                    return ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_SELECTOBJECTCTRL_GRIDVIEW;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, directoryGridViewUsage, typeof( ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// Matches the operation name as an exact, case-sensitive string. For example
      /// "changePassword" converts, but "ChangePassword" reaches the default branch and throws. A
      /// null name matches no case and also throws. Six labels reuse the action-name constants and
      /// the rest are literals, so the legacy spelling of those six must stay in step with the
      /// actions mapping.
      /// </summary>
      public static ADM_WEBUI_OPERATION_TYPE_ENUM ConvertOperationName(string operationName) {

         switch (operationName) {
            case "addMembers":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_MEMBERS;
            case "addToGroup":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_TO_GROUP;
            // Shares its literal with ConvertActionName, where the same name yields
            // ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD instead of the operation value.
            case ChangePasswordActionName:
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE_PASSWORD;
            case "copy":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_COPY;
            case "custom":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CUSTOM;
            case "delete":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DELETE;
            case DisableAccountActionName:
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DISABLE_ACCOUNT;
            case "edit":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT;
            case "editUserAdvancedParameters":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_USER_ADVANCED_PARAMETERS;
            case EnableAccountActionName:
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ENABLE_ACCOUNT;
            case "exchangeTasks":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_TASKS;
            case "export":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXPORT;
            case "move":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE;
            case "print":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_PRINT;
            case "rename":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME;
            case "resetAccount":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_ACCOUNT;
            case ResetPasswordActionName:
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_PASSWORD;
            case "sendMail":
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SEND_MAIL;
            case SendSmsActionName:
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SEND_SMS;
            case UnlockAccountActionName:
               return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_UNLOCK_ACCOUNT;
            default:
               // For a null operationName, string.Format inserts an empty string, so the message
               // shows no name at all.
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, operationName, typeof( ADM_WEBUI_OPERATION_TYPE_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// Three mailbox move modes map one to one by name. Any other value throws.
      /// </summary>
      public static ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM ConvertMoveMailboxMode(MoveMailboxMode moveMailboxMode) {
         switch (moveMailboxMode) {
            case MoveMailboxMode.ArchiveOnly:
               return ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM.ADM_WEBUI_MOVE_MAILBOX_MODE_ARCHIVE_ONLY;
            case MoveMailboxMode.PrimaryOnly:
               return ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM.ADM_WEBUI_MOVE_MAILBOX_MODE_PRIMARY_ONLY;
            case MoveMailboxMode.PrimaryAndArchive:
               return ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM.ADM_WEBUI_MOVE_MAILBOX_MODE_PRIMARY_AND_ARCHIVE;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, moveMailboxMode, typeof( ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// Converts a legacy section element name, matched exactly and case-sensitively, to the
      /// interop section type. Null or an unlisted name throws.
      /// </summary>
      public static ADM_WEBUI_SECTION_TYPE_ENUM ConvertSectionTypeName(string sectionTypeName) {
         switch (sectionTypeName) {
            case "exchangeSection":
               return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_EXCHANGE;
            case "fieldsSection":
               return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_FIELDS;
            case "memberOfSection":
               return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBEROF;
            case "membersSection":
               return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBERS;
            // The names do not line up here: the legacy additional-properties section becomes the
            // OTHERFIELDS section type.
            case "additionalPropertiesSection":
               return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_OTHERFIELDS;
            case "o365Section":
               return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_O365;
            // The Exchange e-mail creation section maps to the XEMAILCREATION value, which is a
            // separate entry from the plain Exchange section above.
            case "exchangeEmailCreationSection":
               return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_XEMAILCREATION;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, sectionTypeName, typeof( ADM_WEBUI_SECTION_TYPE_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// Maps the three ways of editing a boolean field. SimpleCheckbox becomes the two-state
      /// checkbox value and TristateCheckbox the three-state one.
      /// </summary>
      public static ADM_WEBUI_BOOL_EDITOR_MODE_ENUM ConvertBooleanEditorMode(BooleanEditorMode booleanEditorMode) {
         switch (booleanEditorMode) {
            case BooleanEditorMode.DropDown:
               return ADM_WEBUI_BOOL_EDITOR_MODE_ENUM.ADM_WEBUI_BOOL_EDITOR_DROPDOWN;
            case BooleanEditorMode.SimpleCheckbox:
               return ADM_WEBUI_BOOL_EDITOR_MODE_ENUM.ADM_WEBUI_BOOL_EDITOR_CHECKBOX;
            case BooleanEditorMode.TristateCheckbox:
               return ADM_WEBUI_BOOL_EDITOR_MODE_ENUM.ADM_WEBUI_BOOL_EDITOR_3STATE_CHECKBOX;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, booleanEditorMode, typeof( ADM_WEBUI_BOOL_EDITOR_MODE_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// Only the two listed prompt frequencies are accepted. Any other value of the enum throws.
      /// </summary>
      public static ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM ConvertUserPssPromptFrequency(UserPssPromptFrequency userPssPromptFrequency) {
         switch (userPssPromptFrequency) {
            case UserPssPromptFrequency.EveryTime:
               return ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM.ADM_WEBUI_PSSPROMPT_EVERYTIME;
            case UserPssPromptFrequency.OnceADay:
               return ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM.ADM_WEBUI_PSSPROMPT_ONCEADAY;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, userPssPromptFrequency, typeof( ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM ).FullName ) );
         }
      }

      /// <summary>
      /// Every case label is one of the class constants, and each of the 21 constants appears
      /// exactly once, so each known action name maps to exactly one action type. Matching is exact
      /// and case-sensitive, and null or an unknown name throws.
      /// </summary>
      public static ADM_WEBUI_ACTION_TYPE_ENUM ConvertActionName(string actionName) {
         switch (actionName) {
            case CreateObjectActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT;
            case DisableAccountActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DISABLE_ACCOUNT;
            case EnableAccountActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ENABLE_ACCOUNT;
            case UnlockAccountActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT;
            case AddGroupMemberActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER;
            case RemoveGroupMemberActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER;
            case ManageGroupMembershipActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS;
            case ModifyObjectActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT;
            case ResetPasswordActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD;
            case ChangePasswordActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD;
            case DeleteObjectActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT;
            // The custom-command action name is "customCommand". The literal "custom" is handled
            // only by ConvertOperationName.
            case CustomCommandActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND;
            case CreateExchangeMailboxActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX;
            case MoveExchangeMailboxActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX;
            case ModifyExchangePropertiesActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES;
            case MoveObjectActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT;
            case CopyObjectActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT;
            case ExternalLinkActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK;
            case SendSmsActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SEND_SMS;
            case ViewObjectActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT;
            case ModifyO365PropertiesActionName:
               return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format( CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, actionName, typeof( ADM_WEBUI_ACTION_TYPE_ENUM ).FullName ) );

         }
      }

      /// <summary>
      /// Converts how an action's target object is chosen into the interop selection value. Any
      /// value outside the three cases throws.
      /// </summary>
      public static ADM_WEBUI_TARGETOBJECTSELECTION_ENUM ConvertTargetObjectSelectionType(TargetObjectSelectionType objectSelection) {
         switch (objectSelection) {
            // Letting the user pick the object is expressed as NOTSET, meaning no preset target is
            // stored.
            case TargetObjectSelectionType.AllowUserSelectObject:
               return ADM_WEBUI_TARGETOBJECTSELECTION_ENUM.ADM_WEBUI_ACTIONTARGETOBJECTSELECTION_NOTSET;
            case TargetObjectSelectionType.SelectSelf:
               return ADM_WEBUI_TARGETOBJECTSELECTION_ENUM.ADM_WEBUI_ACTIONTARGETOBJECTSELECTION_SELFSELECTED;
            case TargetObjectSelectionType.SelectSpecificObject:
               return ADM_WEBUI_TARGETOBJECTSELECTION_ENUM.ADM_WEBUI_ACTIONTARGETOBJECTSELECTION_SPECIFIEDOBJECT;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format(CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, objectSelection, typeof(ADM_WEBUI_TARGETOBJECTSELECTION_ENUM).FullName));

         }
      }

      /// <summary>
      /// The mapping is many-to-one: only ForceUseSpecifiedGroup produces SPECIFIEDGROUP, and the
      /// other two accepted values both become NOTSET.
      /// </summary>
      public static ADM_WEBUI_TARGETGROUPSELECTION_ENUM ConvertGroupSelectionType(GroupSelectionType groupSelection) {
         switch (groupSelection) {
            // SelectSelf and AllowUserSelectGroup (below) yield the same NOTSET value, so the
            // converted result can no longer tell these two legacy settings apart.
            case GroupSelectionType.SelectSelf:
               return ADM_WEBUI_TARGETGROUPSELECTION_ENUM.ADM_WEBUI_ACTIONTARGETGROUPSELECTION_NOTSET;
            case GroupSelectionType.AllowUserSelectGroup:
               return ADM_WEBUI_TARGETGROUPSELECTION_ENUM.ADM_WEBUI_ACTIONTARGETGROUPSELECTION_NOTSET;
            case GroupSelectionType.ForceUseSpecifiedGroup:
               return ADM_WEBUI_TARGETGROUPSELECTION_ENUM.ADM_WEBUI_ACTIONTARGETGROUPSELECTION_SPECIFIEDGROUP;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format(CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, groupSelection, typeof(ADM_WEBUI_TARGETGROUPSELECTION_ENUM).FullName));

         }
      }

      /// <summary>
      /// Maps the five legacy recipient kinds one to one onto the interop recipient type values.
      /// Any other value throws.
      /// </summary>
      public static ADM_WEBUI_RECIPEINT_TYPES_ENUM ConvertRecipientType(RecipientType recipientType) {
         switch(recipientType) {
            case RecipientType.MailEnabledContact:
                    return ADM_WEBUI_RECIPEINT_TYPES_ENUM.ADM_WEBUI_MAILENABLEDCONTACT;
            case RecipientType.MailEnabledGroup:
                    return ADM_WEBUI_RECIPEINT_TYPES_ENUM.ADM_WEBUI_MAILENABLEDGROUP;
            case RecipientType.MailEnabledUser:
                    return ADM_WEBUI_RECIPEINT_TYPES_ENUM.ADM_WEBUI_MAILENABLEDUSER;
            // The combined user-and-contact kind has its own target value; it is not split into
            // the separate user and contact values.
            case RecipientType.MailEnabledUserAndContact:
                    return ADM_WEBUI_RECIPEINT_TYPES_ENUM.ADM_WEBUI_MAILENABLEDUSERANDCONTACT;
            case RecipientType.MailboxEnabledUser:
                    return ADM_WEBUI_RECIPEINT_TYPES_ENUM.ADM_WEBUI_MAILBOXENABLEDUSER;
            default:
               throw new InvalidEnumArgumentException(
                   string.Format(CultureInfo.CurrentCulture, Strings.ErrorConvertEnumTemplate, recipientType, typeof(ADM_WEBUI_RECIPEINT_TYPES_ENUM).FullName));
         }
      }
   }
}
