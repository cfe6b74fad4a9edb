/*
 * Builds the built-in scheduled task that handles inactive computer accounts in two stages. The
 * task runs daily. On one run, a computer that has been inactive for more than 12 periods and has
 * no marked-inactive timestamp is disabled and gets that timestamp. On a later run, once the
 * timestamp is less than or equal to a date template, the computer is deleted. The empty-timestamp
 * condition in the first group and the timestamp comparison in the second group keep the two
 * stages from acting on the same run. The shared helpers in the base class create the task object
 * and the timestamp and approver settings.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Backend
{
	partial class BuiltinScheduledTaskCreator
	{
		private class DeleteInactiveComputersTaskCreator : BuiltinScheduledTaskCreator
		{
			/// <summary>
			/// Becomes the inactivity condition's PeriodValue, compared with "more than".
			/// </summary>
			private const int WeeksToMarkInactive = 12;
			/// <summary>
			/// Date template stored as a case-ignore string and compared against the
			/// marked-inactive attribute in the deletion group. It is stored as text, not as a
			/// computed date.
			/// </summary>
			private const string DeleteWhenMarkInactiveValue = "%datetime,-1M%";

			/// <summary>
			/// Daily recurrence with an interval of 1, so the task is due once every day.
			/// </summary>
			protected override IAdmRecurrencePattern GetRecurrencePattern()
			{
				var result = new AdmRecurrencePattern {
					RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY,
					Interval = 1,
				};
                DateTime now = DateTime.Now;
				// Keeps today's date from local time and fixes the clock at 01:00:00. A task
				// created at 15:30 starts its pattern at 01:00 of that same day.
				result.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 1, 0, 0);
				return result;
			}

			/// <summary>
			/// Passes string.Empty as the additional object type, so CreateScheduledTask leaves
			/// AdditionalObjectType unset and the task targets computers only.
			/// </summary>
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string taskName, IAdmObject objectToRestore)
			{
				IAdmScheduledTask task = CreateScheduledTask(container, taskName, BuiltinConfigStrings.TaskDescriptionDeleteInactiveComputers,
					Ldap.ObjectClassNames.Computer, string.Empty, configObjectGuid);

				InitTask(task);

				return (IAdmObject)task;
			}

			protected override string Name =>
				BuiltinConfigStrings.TaskNameDeleteInactiveComputers;

			private static void InitTask(IAdmScheduledTask task)
			{
				var group = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				// AND means a computer must be both inactive and not yet marked before it is
				// disabled.
				group.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;
				// The group is written to the directory before conditions and actions are created
				// beneath it.
				group.SetInfo();

				IAdmBusinessRuleCondition condition;
				IAdmInactiveAccountCondition inactiveCondition;
				IAdmAttrOperatorValueCondition attrCondition;

				// First group of conditions/actions

				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmInactiveAccountCondition);
				// GetCondition returns the editable settings. They take effect only after
				// SetCondition copies them back and SetInfo writes the condition.
				inactiveCondition = (IAdmInactiveAccountCondition)condition.GetCondition();
				inactiveCondition.PeriodOperator = ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN;
				inactiveCondition.PeriodValue = WeeksToMarkInactive;
				condition.SetCondition(inactiveCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAttributeOperatorValueCondition);
				attrCondition = (IAdmAttrOperatorValueCondition)condition.GetCondition();
				attrCondition.AttributeName = Ldap.AttributeNames.AdmWhenMarkedInactive;
				// Requiring an empty timestamp stops an already disabled and marked computer from
				// matching this group again on later daily runs.
				attrCondition.ComparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY;
				condition.SetCondition(attrCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				IAdmBusinessRuleAction action;

				action = (IAdmBusinessRuleAction)group.Actions.CreateEx(Ldap.ObjectClassNames.AdmSetPropertiesAction);
				action.ExecutionOptions = ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC;
				IAdmSetPropertiesAction setPropertiesAction = (IAdmSetPropertiesAction)action.GetAction();
				// Writes the disable flags into userAccountControl as an integer update. The mask
				// set below restricts the write to those bits.
				var disablePropertyEntry = new AdsPropertyEntry(Ldap.AttributeNames.UserAccountControl, ADSTYPEENUM.ADSTYPE_INTEGER,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { BuiltinConfigObjectCreator.DisableAccountAccountControlFlags});
				setPropertiesAction.PropertyList.PutPropertyItem(disablePropertyEntry);
				// Mask must be set to prevent overwritting other UAC available flags
				setPropertiesAction.PropertyList.PutPropertyItemMask(Ldap.AttributeNames.UserAccountControl, BuiltinConfigObjectCreator.DisableAccountAccountControlFlags);
				action.SetAction(setPropertiesAction);

				// Sets approvers on the disable action before it is saved, so SetInfo writes them
				// together with the action.
				SetActionApprovers(action);
				action.SetInfo();
				group.Actions.Add(action);

				task.ConditionedActions.Add(group);
				// Adds the timestamp write to the same group after the disable action. A computer
				// that passes the conditions is disabled and marked in one pass.
				AddSetWhenMarkedInactiveAction(group);

				task.ConditionedActions.Add(group);

				group = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				// The group holds a single condition, so OR behaves the same as AND here.
				group.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
				group.SetInfo();

				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAttributeOperatorValueCondition);
				attrCondition = (IAdmAttrOperatorValueCondition)condition.GetCondition();
				attrCondition.AttributeName = Ldap.AttributeNames.AdmWhenMarkedInactive;
				// Less-or-equal against the template selects computers whose marked-inactive time
				// is at or before the date the template yields.
				attrCondition.ComparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL;
				attrCondition.Value = new AdsPropertyValue(DeleteWhenMarkInactiveValue, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
				condition.SetCondition(attrCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				action = (IAdmBusinessRuleAction)group.Actions.CreateEx(Ldap.ObjectClassNames.AdmDeleteObjectAction);
				action.ExecutionOptions = ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC;
				// The delete action needs no settings, so its default action object is passed
				// straight back through SetAction.
				IAdmAction deleteAction = action.GetAction();
				action.SetAction(deleteAction);

				SetActionApprovers(action);
				action.SetInfo();
				group.Actions.Add(action);

				task.ConditionedActions.Add(group);
			}
		}
	}
}
