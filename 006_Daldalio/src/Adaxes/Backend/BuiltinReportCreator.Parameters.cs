/*
 * Defines report parameters on a report configuration. Each static method asks
 * config.CreateParameter for a parameter of one kind, sets its name and display name, and casts it
 * to the interface for that kind. It then fills in options and predefined values and passes the
 * finished object to Add. The methods are independent of one another, and each call adds one
 * parameter under the caller's paramName. Predefined values and check-list items get IDs generated
 * from GUID literals written in the code, so the same input reaches the ID generator on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Reports;

namespace Daldalio.Adaxes.Backend
{
	#region Implementation of AddParameter

	internal abstract partial class BuiltinReportCreator
	{
		private static partial class AddParameter
		{
			/// <summary>
			/// Adds a single-choice list of inactivity periods in days: 15, 30, 60, 90, 180 and
			/// 365, with 90 preselected.
			/// </summary>
			public static void InactiveDuration(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ReportInactiveDaysParam;

				// The cast relies on the object created for ADM_PARAMETERTYPE_LIST implementing
				// IAdmParameterListOfValues; if it did not, the cast would throw
				// InvalidCastException before anything is added.
				var listOfValues = (IAdmParameterListOfValues)param;

				// With custom and empty values both turned off, the only accepted answers are the
				// items assigned to Values below.
				listOfValues.AllowCustomValue = false;
				listOfValues.AllowEmptyValue = false;

				var prm15 = listOfValues.CreateValue();
				prm15.DisplayName = ReportStrings.ParamValue15Days;
				// The stored value is the bare day count as a string, so anything that reads this
				// parameter receives "15" rather than the localized display text.
				prm15.Value = "15";
				prm15.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0xB586697Bu, 0x80D0, 0x4EF7, 0x9B, 0x28, 0xE7, 0x55, 0xE9, 0xDB, 0xA9, 0x1B));

				var prm30 = listOfValues.CreateValue();
				prm30.DisplayName = ReportStrings.ParamValue30Days;
				prm30.Value = "30";
				prm30.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x46305838u, 0xFC75, 0x4CF2, 0x92, 0x42, 0xC5, 0xB7, 0x9F, 0x90, 0x84, 0x21));

				var prm60 = listOfValues.CreateValue();
				prm60.DisplayName = ReportStrings.ParamValue60Days;
				prm60.Value = "60";
				prm60.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0xABE5AEBu, 0x29A9, 0x452C, 0xB0, 0xA2, 0xBF, 0x71, 0x85, 0xEE, 0x6B, 0xAA));

				var prm90 = listOfValues.CreateValue();
				prm90.DisplayName = ReportStrings.ParamValue90Days;
				prm90.Value = "90";
				// Only this item sets IsDefault, so exactly one of the six values is preselected.
				prm90.IsDefault = true;
				prm90.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0xFDDF6B52u, 0xF7BB, 0x4F98, 0x99, 0xBE, 0xC6, 0xF9, 0x92, 0xA2, 0xAA, 0x25));

				var prm180 = listOfValues.CreateValue();
				prm180.DisplayName = ReportStrings.ParamValue180Days;
				prm180.Value = "180";
				prm180.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x11722FFDu, 0x9062, 0x49BE, 0xA4, 0x35, 0x70, 0x65, 0xDF, 0xF8, 0xA4, 0x58));

				var prm365 = listOfValues.CreateValue();
				prm365.DisplayName = ReportStrings.ParamValue365Days;
				prm365.Value = "365";
				prm365.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x6A968729u, 0x67B5, 0x4AB6, 0x83, 8, 0x85, 0x37, 0x40, 0xC, 0x77, 0x4D));

				// The array runs from the shortest to the longest period. An item created with
				// CreateValue but left out of this array would not be part of the list.
				listOfValues.Values = new[]
				{
					prm15,
					prm30,
					prm60,
					prm90,
					prm180,
					prm365
				};

				#endregion

				// Add runs only after every property and value is set, so the parameter is
				// registered in its final form.
				Add(config, param);
			}

			/// <summary>
			/// Works like InactiveDuration but offers only 15, 30 and 60 days, with 15 as the
			/// default. Its GUID literals differ from those in InactiveDuration even where the day
			/// counts match.
			/// </summary>
			public static void LoggedOnDuration(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ReportRecentlyLoggedDaysParam;

				var listOfValues = (IAdmParameterListOfValues)param;

				listOfValues.AllowCustomValue = false;
				listOfValues.AllowEmptyValue = false;

				var prm15 = listOfValues.CreateValue();
				prm15.DisplayName = ReportStrings.ParamValue15Days;
				prm15.Value = "15";
				prm15.IsDefault = true;
				prm15.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x5B0A84BFu, 0x5189, 0x42D6, 0xBF, 0xD1, 0xAA, 0x25, 0xB4, 8, 0xF9, 0xE));

				var prm30 = listOfValues.CreateValue();
				prm30.DisplayName = ReportStrings.ParamValue30Days;
				prm30.Value = "30";
				prm30.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0xAC3CD8DCu, 0x1177, 0x48B0, 0xB8, 0xA0, 0x19, 0x65, 0x30, 0xB2, 0xEB, 0xF6));

				var prm60 = listOfValues.CreateValue();
				prm60.DisplayName = ReportStrings.ParamValue60Days;
				prm60.Value = "60";
				prm60.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x82F7CFE9u, 0xCDD5, 0x47C3, 0x8B, 13, 0xD2, 0x48, 0x97, 0x55, 0x98, 0xF7));

				listOfValues.Values = new[]
				{
					prm15,
					prm30,
					prm60
				};

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Adds a two-state checkbox whose value is "1" when checked. DefaultValue is 0 here,
			/// the same as in the other hide and show-only checks in this class.
			/// </summary>
			public static void HideDisabledAccounts(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamNameHideDisabledAccounts;

				var checkParam = (IAdmParameterCheck)param;

				checkParam.DefaultValue = 0;
				// ThreeStateCheck false limits the box to checked or unchecked, with no
				// indeterminate state.
				checkParam.ThreeStateCheck = false;
				checkParam.ValueWhenChecked = "1";

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Same setup as HideDisabledAccounts; only the display name differs.
			/// </summary>
			public static void HideDisabledAndExpiredAccounts(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamNameHideDisabledAndExpiredAccounts;

				var checkParam = (IAdmParameterCheck)param;

				checkParam.DefaultValue = 0;
				checkParam.ThreeStateCheck = false;
				checkParam.ValueWhenChecked = "1";

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Adds a list of Exchange recipient scopes. Each value is a criteria object serialized
			/// to JSON, not a plain word. mailboxTypes affects only the mailboxes item.
			/// defaultValueMailboxes picks the default: true marks the mailboxes item, false marks
			/// the users, contacts and groups item. Either way exactly one item is the default.
			/// </summary>
			public static void ExchangeObjectTypes(
				IAdmReportConfiguration config, string paramName,
				bool defaultValueMailboxes, MailboxTypes mailboxTypes)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ReportObjectTypesParam;

				var listOfValues = (IAdmParameterListOfValues)param;

				listOfValues.AllowCustomValue = false;
				listOfValues.AllowEmptyValue = false;

				var mailboxesItem = listOfValues.CreateValue();
				mailboxesItem.DisplayName = ReportStrings.ParamValueMailboxes;
				// The mailbox criteria come from CriteriaBuilder using the caller's mailboxTypes,
				// so two calls with different mailboxTypes store different JSON under the same
				// item ID.
				mailboxesItem.Value =
					CriteriaBuilder.Mailboxes(mailboxTypes, false).ToJson(null);
				if (defaultValueMailboxes)
				{
					mailboxesItem.IsDefault = true;
				}
				mailboxesItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0xB1661EB0u, 0xCA78, 0x4FF1, 0x8C, 0x6A, 0xFB, 0xD0, 0xE7, 0x61, 0x4E, 0xF3));

				var usersAndContactsItem = listOfValues.CreateValue();
				usersAndContactsItem.DisplayName = ReportStrings.ParamValueUsersAndContacts;
				// The dictionary keys are object types, and each key maps to the criteria that
				// objects of that type must meet. Users match UserMailboxesAndMailEnabledUsers,
				// and contacts must be mail-enabled.
				usersAndContactsItem.Value =
					new Criteria(new Dictionary<string, CompoundCriteriaItem>
					{
						{"user", CriteriaBuilder.UserMailboxesAndMailEnabledUsers()},
						{"contact", CriteriaBuilder.MailEnabled()}
					}).ToJson(null);
				usersAndContactsItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x71DB1907u, 0xE9B, 0x485C, 0xA6, 0xB6, 0xB, 0x66, 0xC7, 0xC, 0xB8, 0x50));

				var groupsItem = listOfValues.CreateValue();
				groupsItem.DisplayName = ReportStrings.ParamValueGroups;
				// Groups are the only key here, filtered to mail-enabled ones.
				groupsItem.Value =
					new Criteria(new Dictionary<string, CompoundCriteriaItem>
					{
						{"group", CriteriaBuilder.MailEnabled()}
					}).ToJson(null);
				groupsItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0xBC20AA72u, 0x9067, 0x4108, 0x92, 0xF1, 0xA3, 0xE1, 0xCC, 0xA1, 0xAF, 0x55));

				var usersContactsGroupsItem = listOfValues.CreateValue();
				usersContactsGroupsItem.DisplayName = ReportStrings.ParamValueUsersContactsGroups;
				// Combines the keys of the two previous items: users with the same user criteria,
				// and mail-enabled contacts and groups.
				usersContactsGroupsItem.Value =
					new Criteria(new Dictionary<string, CompoundCriteriaItem>
					{
						{"user", CriteriaBuilder.UserMailboxesAndMailEnabledUsers()},
						{"contact", CriteriaBuilder.MailEnabled()},
						{"group", CriteriaBuilder.MailEnabled()}
					}).ToJson(null);
				// The exact inverse of the check above, so the default never lands on both items
				// or on neither.
				if (!defaultValueMailboxes)
				{
					usersContactsGroupsItem.IsDefault = true;
				}
				usersContactsGroupsItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x8F6168D2u, 0x1C67, 0x4B48, 0xA4, 0x86, 0x31, 0xE9, 0x70, 0xC4, 0x11, 0x4B));

				var allObjectsItem = listOfValues.CreateValue();
				allObjectsItem.DisplayName = ReportStrings.ParamValueAllObjects;
				// The "*" key applies one condition to any object type. The outer AND needs both
				// parts. The first part is an OR that is true for an object that is mail-enabled
				// or has any mailbox type. The second part drops objects whose search object type
				// is adm-SystemMailbox. A mail-enabled contact passes both parts, while an object
				// of type adm-SystemMailbox fails the second part.
				allObjectsItem.Value =
					new Criteria(new Dictionary<string, CompoundCriteriaItem>
					{
						{
							"*", new CompoundCriteriaItem
							{
								LogicalOperator = LogicalOperator.And,
								Items =
								{
									new CompoundCriteriaItem
									{
										LogicalOperator = LogicalOperator.Or,
										Items =
										{
											new SimpleCriteriaItem
											{
												Property = "adm-SearchAttrMailEnabled",
												Operator = "eq",
												Values = {true}
											},
											new SimpleCriteriaItem
											{
												Property = "adm-SearchAttrMailboxType",
												Operator = "eq",
												Values = { "any" }
											}
										}
									},
									new SimpleCriteriaItem
									{
										Property = "adm-SearchAttrObjectType",
										Operator = "ne",
										Values =
										{
											"adm-SystemMailbox"
										}
									}
								}
							}
						}
					}).ToJson(null);
				allObjectsItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x9079DF61u, 0x281E, 0x4594, 0xA1, 0x2D, 0xA0, 0xF4, 4, 0xE9, 0xD0, 9));

				// Only mailboxesItem and usersContactsGroupsItem can be the default; the other
				// three items never set IsDefault.
				listOfValues.Values = new[]
				{
					mailboxesItem,
					usersAndContactsItem,
					groupsItem,
					usersContactsGroupsItem,
					allObjectsItem
				};

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Adds a single-choice list of approval request states, with Pending preselected.
			/// </summary>
			public static void ApprovalRequestState(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamNameApprovalRequestState;

				var listOfValues = (IAdmParameterListOfValues)param;

				listOfValues.AllowCustomValue = false;
				listOfValues.AllowEmptyValue = false;

				var pendingItem = listOfValues.CreateValue();
				pendingItem.DisplayName = ReportStrings.ParamValuePending;
				// Enum.GetName returns the constant's name, such as "ADM_APPROVALSTATE_PENDING".
				// The stored value therefore follows the enum member's name, and renaming a member
				// changes what this parameter stores.
				pendingItem.Value = Enum.GetName(
					typeof(ADM_APPROVALSTATE_ENUM), ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING);
				pendingItem.IsDefault = true;
				pendingItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x5CB94174u, 0xAD7B, 0x40CD, 0x85, 0x31, 0xBA,
							 0x76, 0x18, 0x75, 0x56, 0xD1));

				var approvedItem = listOfValues.CreateValue();
				approvedItem.DisplayName = ReportStrings.ParamValueApproved;
				approvedItem.Value = Enum.GetName(
					typeof(ADM_APPROVALSTATE_ENUM), ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED);
				approvedItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x479B3645u, 0x5530, 0x41C4, 0xB6, 0x5B, 0x78,
							 0x2A, 0xF5, 0xF1, 8, 0xA0));

				var deniedItem = listOfValues.CreateValue();
				deniedItem.DisplayName = ReportStrings.ParamValueDenied;
				deniedItem.Value = Enum.GetName(
					typeof(ADM_APPROVALSTATE_ENUM), ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED);
				deniedItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x3383453Au, 0xA5FF, 0x41DA, 0x86, 0xDE, 0xBD,
							 0x15, 0xAE, 0xB0, 0x4F, 0x2D));

				var cancelledItem = listOfValues.CreateValue();
				cancelledItem.DisplayName = ReportStrings.ParamValueCancelled;
				// The value comes from the member name ADM_APPROVALSTATE_CANCELED, whatever the
				// spelling used in the display string.
				cancelledItem.Value = Enum.GetName(
					typeof(ADM_APPROVALSTATE_ENUM), ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED);
				cancelledItem.ID = AdmParameterPredefinedValue.GenerateID(
					new Guid(0x4E477035u, 0x87F0, 0x4FA7, 0x8A, 0x66, 0x73,
							 0xE3, 0x30, 0x8E, 2, 0x2F));

				listOfValues.Values = new[]
				{
					pendingItem,
					approvedItem,
					deniedItem,
					cancelledItem
				};

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Adds a directory-object parameter that accepts exactly one user and must not be left
			/// empty. It offers two shortcut choices built from property templates.
			/// </summary>
			public static void User(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamNameUser;

				IAdmParameterDirectoryObject parameter = (IAdmParameterDirectoryObject)param;

				parameter.AllowEmptyValue = false;
				parameter.Separator = string.Empty;

				// The criteria restrict the object picker to the "user" type. Together with
				// AllowMultipleSelection false, this means one user at most.
				parameter.SelectObjectParameters.SetCriteria(
					new Daldalio.Adaxes.Directory.Criteria.Criteria().AddType(
						"user"));
				parameter.SelectObjectParameters.AllowMultipleSelection = false;

				// The first shortcut refers to the object given by the %distinguishedName%
				// template. Its label is the localized template with "%name%" inserted as a
				// literal placeholder. Nothing in this method fills in those placeholders.
				IAdmPredefinedObject predefinedObjectMe = parameter.CreatePredefinedObject();
				predefinedObjectMe.ObjectReference = new AdmObjectReference();
				predefinedObjectMe.ObjectReference.Template = "%distinguishedName%";
				predefinedObjectMe.DisplayText = string.Format(
					CultureInfo.CurrentCulture,
					ReportStrings.PredefinedObjectDisplayTextMeTemplate,
					"%name%");

				// The second shortcut refers to the object given by the %manager% template,
				// labeled with the %adm-ManagerFullName% placeholder.
				IAdmPredefinedObject predefinedObjectMyManager = parameter.CreatePredefinedObject();
				predefinedObjectMyManager.ObjectReference = new AdmObjectReference();
				predefinedObjectMyManager.ObjectReference.Template = "%manager%";
				predefinedObjectMyManager.DisplayText = string.Format(
					CultureInfo.CurrentCulture,
					ReportStrings.PredefinedObjectDisplayTextMyManagerTemplate,
					"%adm-ManagerFullName%");

				// Only the objects in this array become predefined choices.
				parameter.PredefinedObjects = new[]
				{
					predefinedObjectMe,
					predefinedObjectMyManager
				};

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Adds a check list of operation initiators with two items, user and scheduled task.
			/// Both start with DefaultValue 1, and each has its own checked value, "1" and "2".
			/// </summary>
			public static void LoggingInitiator(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamInitiator;

				IAdmParameterCheckList checkList = (IAdmParameterCheckList)param;

				// At least one of the two items must stay selected, so the list cannot be
				// submitted with nothing chosen.
				checkList.MinimumSelectedItems = 1;
				checkList.Separator = string.Empty;

				IAdmParameterCheck userParam = checkList.CreateItem();
				// Each item has its own fixed Name, separate from the list's paramName, so each
				// box can be told apart.
				userParam.Name = "param-InitiatorUser";
				userParam.DisplayName = ReportStrings.ParamValueInitiatorUser;
				userParam.ValueWhenChecked = "1";
				userParam.DefaultValue = 1;
				// Check-list items get their IDs from AdmParameterBase.GenerateId, whereas list
				// values above use AdmParameterPredefinedValue.GenerateID.
				userParam.ID = AdmParameterBase.GenerateId(
					new Guid(0x69D21A6Au, 0x6A24, 0x4F9C, 0x9D, 0xD3, 0x52, 6, 0xF, 0xD2, 0x29, 0xAF));

				IAdmParameterCheck scheduledTaskParam = checkList.CreateItem();
				scheduledTaskParam.Name = "param-InitiatorScheduledTask";
				scheduledTaskParam.DisplayName = ReportStrings.ParamValueInitiatorScheduledTask;
				scheduledTaskParam.ValueWhenChecked = "2";
				scheduledTaskParam.DefaultValue = 1;
				scheduledTaskParam.ID = AdmParameterBase.GenerateId(
					new Guid(0x7D623323u, 0x069A, 0x423A, 0x96, 0x3E, 0xA2, 0x31, 0x2B, 0x51, 0x66, 0x26));

				checkList.Items = new[]
				{
					userParam,
					scheduledTaskParam,
				};

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Adds a checkbox with help text. It is the only single checkbox in this class that
			/// starts with DefaultValue 1.
			/// </summary>
			public static void LoggingShowServiceSender(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamNameLoggingShowServiceSender;
				param.HelpText = ReportStrings.ParamHelpLoggingShowServiceSender;

				var checkParam = (IAdmParameterCheck)param;

				checkParam.DefaultValue = 1;
				checkParam.ThreeStateCheck = false;
				checkParam.ValueWhenChecked = "1";

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Same checkbox setup as the hide options, with DefaultValue 0 and "1" when checked;
			/// only the display name differs.
			/// </summary>
			public static void LoggingShowErrorsOnly(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamNameShowErrorsOnly;

				var checkParam = (IAdmParameterCheck)param;

				checkParam.DefaultValue = 0;
				checkParam.ThreeStateCheck = false;
				checkParam.ValueWhenChecked = "1";

				#endregion

				Add(config, param);
			}

			/// <summary>
			/// Same pattern as LoggingShowErrorsOnly, under the failed-attempts display name.
			/// </summary>
			public static void LoggingShowFailedAttemptsOnly(
				IAdmReportConfiguration config, string paramName)
			{
				#region Parameter Definition

				IAdmReportParameter param =
					config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK);
				param.Name = paramName;
				param.DisplayName = ReportStrings.ParamFailedAttemptsOnly;

				var checkParam = (IAdmParameterCheck)param;

				checkParam.DefaultValue = 0;
				checkParam.ThreeStateCheck = false;
				checkParam.ValueWhenChecked = "1";

				#endregion

				Add(config, param);
			}
		}
	}

	#endregion
}
