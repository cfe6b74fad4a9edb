/*
 * Builds the built-in daily scheduled task for inactive user and inetOrgPerson accounts. It works
 * in the same two stages as the computer task. Users inactive for more than 12 periods with no
 * marked-inactive timestamp have a custom command run on them and are then stamped with the
 * current time. The command is named by its well-known id. A second group deletes users whose
 * timestamp is less than or equal to a date template. Each action except the timestamp write
 * carries the manager and OU-owner approver settings from the base class.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Backend
{
	partial class BuiltinScheduledTaskCreator
	{
		private class DeleteInactiveUsersTaskCreator : BuiltinScheduledTaskCreator
		{
			/// <summary>
			/// PeriodValue for the inactivity condition. The comparison is strictly "more than", so
			/// an account exactly at 12 does not match.
			/// </summary>
			private const int WeeksToMarkInactive = 12;
			private const string DeleteWhenMarkInactiveValue = "%datetime,-1M%";

			protected override IAdmRecurrencePattern GetRecurrencePattern()
			{
				var result = new AdmRecurrencePattern {
					RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY,
					Interval = 1,
				};
                DateTime now = DateTime.Now;
				// The pattern starts at 01:00 today, local time, the same slot as the computer
				// cleanup task.
				result.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 1, 0, 0);
				return result;
			}

			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string taskName, IAdmObject objectToRestore)
			{
				IAdmScheduledTask task = CreateScheduledTask(container, taskName, BuiltinConfigStrings.TaskDescriptionDeleteInactiveUsers,
					Ldap.ObjectClassNames.User, Ldap.ObjectClassNames.InetOrgPerson, configObjectGuid);

				InitTask(task);

				return (IAdmObject)task;
			}

			protected override string Name =>
				BuiltinConfigStrings.TaskNameDeleteInactiveUsers;

			private static void InitTask(IAdmScheduledTask task)
			{
				var group = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				group.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;
				group.SetInfo();

				IAdmBusinessRuleCondition condition;
				IAdmInactiveAccountCondition inactiveCondition;
				IAdmAttrOperatorValueCondition attrCondition;

				// First group of conditions/actions

				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmInactiveAccountCondition);
				inactiveCondition = (IAdmInactiveAccountCondition)condition.GetCondition();
				inactiveCondition.PeriodOperator = ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN;
				inactiveCondition.PeriodValue = WeeksToMarkInactive;
				condition.SetCondition(inactiveCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAttributeOperatorValueCondition);
				attrCondition = (IAdmAttrOperatorValueCondition)condition.GetCondition();
				attrCondition.AttributeName = Ldap.AttributeNames.AdmWhenMarkedInactive;
				// Only users without a timestamp qualify, so the custom command runs once per user
				// until the timestamp is cleared.
				attrCondition.ComparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY;
				condition.SetCondition(attrCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				IAdmBusinessRuleAction action;

				// Unlike the computer task, the first-stage action runs a custom command instead
				// of editing userAccountControl directly.
				action = (IAdmBusinessRuleAction)group.Actions.CreateEx(Ldap.ObjectClassNames.AdmCustomCommandAction);
				action.ExecutionOptions = ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC;
				IAdmCustomCommandAction customCmdAction = (IAdmCustomCommandAction)action.GetAction();
				// The "B" format writes the GUID as 32 hexadecimal digits with hyphens inside
				// braces, the string form the action stores as its command id.
				customCmdAction.CustomCommandId = BuiltinConfigObjectCreator.DeprovisionCustomCommandId.ToString("B");
				action.SetAction(customCmdAction);

				SetActionApprovers(action);
				action.SetInfo();
				group.Actions.Add(action);

				task.ConditionedActions.Add(group);
				// The timestamp action follows the custom command in the group. The deletion group
				// later reads this value.
				AddSetWhenMarkedInactiveAction(group);

				task.ConditionedActions.Add(group);
				group = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				// One condition under OR, so the group matches exactly when that condition does.
				group.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
				group.SetInfo();

				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAttributeOperatorValueCondition);
				attrCondition = (IAdmAttrOperatorValueCondition)condition.GetCondition();
				attrCondition.AttributeName = Ldap.AttributeNames.AdmWhenMarkedInactive;
				attrCondition.ComparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL;
				// The template is stored as a case-ignore string. Any date arithmetic is left to
				// whatever evaluates the condition.
				attrCondition.Value = new AdsPropertyValue(DeleteWhenMarkInactiveValue, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
				condition.SetCondition(attrCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				action = (IAdmBusinessRuleAction)group.Actions.CreateEx(Ldap.ObjectClassNames.AdmDeleteObjectAction);
				action.ExecutionOptions = ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC;
				// Delete needs no parameters, so the fetched default action is saved back
				// unchanged.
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
