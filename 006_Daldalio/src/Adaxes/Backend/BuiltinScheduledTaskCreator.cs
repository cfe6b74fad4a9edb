/*
 * Shared base for the built-in scheduled task creators. InitializeBuiltinObject ensures the
 * scheduled task container exists, then creates the task only when no object with the given
 * built-in GUID is already there. Each subclass supplies the name, recurrence pattern and
 * condition groups. CreateScheduledTask writes the common skeleton: a task that starts disabled
 * and is scoped to the whole directory. The static helpers add the timestamp, e-mail and approver
 * settings that the subclasses reuse. GetBuiltinScheduledTaskCreators maps each well-known task
 * GUID to the creator that builds it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.Backend
{
	abstract partial class BuiltinScheduledTaskCreator: BuiltinConfigObjectCreator
	{
		/// <summary>
		/// Written as the operation type of every created task.
		/// </summary>
		private const string scheduledTaskOperationType = "none";

		public override void InitializeBuiltinObject(Guid configObjectGuid)
		{
			IADsContainer scheduledTasksContainer;
			try {
				// If the container cannot be created, the error is logged with code 2012 and the
				// method returns, so no task is attempted.
				scheduledTasksContainer = CreateBuiltinContainer(BackendContainerPaths.ScheduledTasks, Resources.BackendStrings.BackendContainerDescriptionBuiltinScheduledTasks);
			}
			catch (Exception ex) {
				LogCreateBuiltinObjectError(ex, 2012);
				return;
			}

			try {
				// Existing tasks are left untouched. Only a missing task is created, with a null
				// objectToRestore.
				if (!IsBuiltinObjExist(BackendContainerPaths.ScheduledTasks, configObjectGuid)) {
					CreateBuiltinObject(scheduledTasksContainer, configObjectGuid, Name, null);
				}
			}
			catch (Exception ex) {
				// Creation errors are logged with code 2004 and the task name, then swallowed, so
				// one failing task does not stop the caller.
				LogCreateBuiltinObjectError(ex, 2004, new object[] { Name });
			}
		}

		/// <summary>
		/// Returns a new dictionary with five fresh creator instances on each call. A duplicate
		/// GUID key in the initializer would throw ArgumentException when the dictionary is built.
		/// </summary>
		public static Dictionary<Guid, BuiltinConfigObjectCreator> GetBuiltinScheduledTaskCreators()
		{
			return new Dictionary<Guid, BuiltinConfigObjectCreator> {
				{ WellKnownBuiltinConfigObjects.ScheduledTaskGuidPasswordSelfServiceAutornroll,new PasswordSelfServiceAutornrollTaskCreator() },
				{ WellKnownBuiltinConfigObjects.ScheduledTaskGuidDeleteInactiveComputers,new DeleteInactiveComputersTaskCreator() },
				{ WellKnownBuiltinConfigObjects.ScheduledTaskGuidDeleteInactiveUsers, new DeleteInactiveUsersTaskCreator() },
				{ WellKnownBuiltinConfigObjects.ScheduledTaskGuidAccountExpiryNotifications, new AccountExpiryNotificationsTaskCreator() },
				{ WellKnownBuiltinConfigObjects.ScheduledTaskGuidPasswordExpiryNotifications, new PasswordExpiryNotificationsTaskCreator() }
			};
		}

		private IAdmScheduledTask CreateScheduledTask(IADsContainer container, string taskName, string taskDescription,
			string objectType, string additionalObjectType, Guid configObjectGuid)
		{
			// The task name becomes the relative name, e.g. "Foo" yields "CN=Foo".
			string childContainerName = string.Format(CultureInfo.InvariantCulture, "CN={0}", taskName);
			var scheduledTask = (IAdmScheduledTask)container.Create(Ldap.ObjectClassNames.AdmScheduledTask, childContainerName);
			scheduledTask.Put("description", taskDescription);
			// Stores the built-in GUID as its 16-byte array form.
			scheduledTask.Put(Ldap.AttributeNames.AdmBuiltinObjectGuid, configObjectGuid.ToByteArray());
			scheduledTask.ObjectType = objectType;
			// Null or empty skips the property, as the computer task does with string.Empty.
			if (!string.IsNullOrEmpty(additionalObjectType)) {
				scheduledTask.AdditionalObjectType = additionalObjectType;
			}
			scheduledTask.OperationType = scheduledTaskOperationType;
			scheduledTask.ExecutionMoment = ADM_BUSINESSRULEEXECMOMENT_ENUM.ADM_BUSINESSRULEEXECMOMENT_BEFORE;
			// Every built-in task is created disabled.
			scheduledTask.Disabled = true;
			// Calls the subclass's GetRecurrencePattern, so each task type supplies its own
			// schedule here.
			scheduledTask.SetRecurrencePattern(GetRecurrencePattern());
			// The task is written before its scope items are created under it.
			scheduledTask.SetInfo();

			// A single scope item with type ALL_DIRECTORY, a null base object, base scope and no
			// exclusion makes the task cover the whole directory.
			IAdmActivityScopeItem scopeItem = (IAdmActivityScopeItem)scheduledTask.ActivityScopeItems.Create();
			scopeItem.BaseObject = null;
			scopeItem.Inheritance = ADS_SCOPEENUM.ADS_SCOPE_BASE;
			scopeItem.Exclude = false;
			scopeItem.Type = ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_ALL_DIRECTORY;
			scopeItem.SetInfo();
			scheduledTask.ActivityScopeItems.Add(scopeItem);

			return scheduledTask;
		}

		protected abstract IAdmRecurrencePattern GetRecurrencePattern();

		/// <summary>
		/// Names the target's manager and the owner of the target's OU as approvers, built with a
		/// null client context and false. It is applied to the disable, custom command and delete
		/// actions.
		/// </summary>
		private static void SetActionApprovers(IAdmBusinessRuleAction action)
		{
			var approversInfo = new RequestApproversInfo((ClientContext)null, false);
			approversInfo.ManagerOfTargetObjectIsApprover = true;
			approversInfo.OwnerOfTargetObjectOUIsApprover = true;

			action.SetApproversInfo((IAdmRequestApproversInfo)approversInfo);
		}

		private static void AddSetWhenMarkedInactiveAction(IAdmBusinessRuleConditionedActions conditionedActions)
		{
			IAdmBusinessRuleAction action = (IAdmBusinessRuleAction)conditionedActions.Actions.CreateEx(Ldap.ObjectClassNames.AdmSetPropertiesAction);
			action.ExecutionOptions = ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC;
			IAdmSetPropertiesAction setPropertiesAction = (IAdmSetPropertiesAction)action.GetAction();
			// Writes CurrentDateTimeValue into the marked-inactive attribute with ADSTYPE_UNKNOWN
			// as an update. Both deletion groups later compare this stored value.
			var dateTimeEntry = new AdsPropertyEntry(Ldap.AttributeNames.AdmWhenMarkedInactive, ADSTYPEENUM.ADSTYPE_UNKNOWN,
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { BuiltinConfigObjectCreator.CurrentDateTimeValue });
			setPropertiesAction.PropertyList.PutPropertyItem(dateTimeEntry);
			action.SetAction(setPropertiesAction);
			action.SetInfo();
			conditionedActions.Actions.Add(action);
		}

		/// <summary>
		/// Creates a synchronous e-mail action and adds it to the given group only. The caller must
		/// still add the group to the task.
		/// </summary>
		private static void AddSendMailNotificationAction(IAdmBusinessRuleConditionedActions conditionedActions, string to, string subject,
			string body, bool formatAsHtml)
		{
			IAdmBusinessRuleAction action = (IAdmBusinessRuleAction)conditionedActions.Actions.CreateEx(Ldap.ObjectClassNames.AdmSendMailNotificationAction);
			action.ExecutionOptions = ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC;
			IAdmSendMailNotificationAction mailAction = (IAdmSendMailNotificationAction)action.GetAction();
			mailAction.RecipientAddresses = to;
			mailAction.Subject = subject;
			mailAction.Text = body;
			((IAdmSendMailNotificationAction2)mailAction).FormatAsHtml = formatAsHtml;
			action.SetAction(mailAction);
			action.SetInfo();
			conditionedActions.Actions.Add(action);
		}
	}
}
