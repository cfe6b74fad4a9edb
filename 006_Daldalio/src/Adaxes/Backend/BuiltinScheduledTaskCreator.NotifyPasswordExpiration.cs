/*
 * Builds the built-in daily scheduled task that warns users by email before their password
 * expires. A single group matches user or inetOrgPerson accounts whose password expires in less
 * than 7 periods. The group then sends the account's own mail address a localized subject and
 * body. The templates are formatted with attribute names and a web interface URL attribute.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Backend
{
	partial class BuiltinScheduledTaskCreator
	{
		private class PasswordExpiryNotificationsTaskCreator : BuiltinScheduledTaskCreator
		{
			/// <summary>
			/// Compared with "less than", so a password exactly 7 periods from expiry is not yet
			/// notified.
			/// </summary>
			private const int DaysToSendNotifications = 7;
			/// <summary>
			/// The recipient resolves from the target account's mail attribute.
			/// </summary>
			private const string ToAddress = "%mail%";

			protected override IAdmRecurrencePattern GetRecurrencePattern()
			{
				var result = new AdmRecurrencePattern {
					RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY,
					Interval = 1,
				};
                DateTime now = DateTime.Now;
				// Runs daily at 02:00 local time, the same slot as the account expiration
				// notifier.
				result.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 2, 0, 0);
				return result;
			}

			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string taskName, IAdmObject objectToRestore)
			{
				IAdmScheduledTask task = CreateScheduledTask(container, taskName, BuiltinConfigStrings.TaskDescriptionPasswordExpirationNotifier,
					Ldap.ObjectClassNames.User, Ldap.ObjectClassNames.InetOrgPerson, configObjectGuid);

				InitTask(task);

				return (IAdmObject)task;
			}

			protected override string Name =>
				BuiltinConfigStrings.TaskNamePasswordExpirationNotifier;

			private static void InitTask(IAdmScheduledTask task)
			{
				// The conditions and actions

				IAdmBusinessRuleConditionedActions group = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				// A lone condition, so OR and AND would behave the same here.
				group.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
				group.SetInfo();

				IAdmBusinessRuleCondition condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAccountPasswordExpirationCondition);
				IAdmAccountPasswordExpirationCondition passwordExpirationCondition = (IAdmAccountPasswordExpirationCondition)condition.GetCondition();
				// PASSWORD selects password expiration. The account expiration task uses the
				// ACCOUNT type with the same condition class.
				passwordExpirationCondition.ExpirationType = ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_PASSWORD;
				passwordExpirationCondition.ExpirationOperator = ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES;
				passwordExpirationCondition.PeriodOperator = ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN;
				passwordExpirationCondition.PeriodValue = DaysToSendNotifications;
				condition.SetCondition(passwordExpirationCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				string subject = string.Format(CultureInfo.CurrentCulture,
					BuiltinConfigStrings.PasswordExpiryNotifierTaskUserSubjectTemplate, Ldap.AttributeNames.AdmPasswordExpiresDaysLeft);
				// Passes three attribute names as format arguments: the account name, the password
				// expiration date and the web interface URL. Their order must match the
				// placeholders in the localized body template.
				string body = string.Format(CultureInfo.CurrentCulture,
					BuiltinConfigStrings.PasswordExpiryNotifierTaskUserBodyTemplate, "name", Ldap.AttributeNames.AdmPasswordExpires, Ldap.AttributeNames.AdmWebInterfaceUrl);

				// false sends the message as plain text. The helper adds the action to the group
				// but not the group to the task, so the next line is still required.
				AddSendMailNotificationAction(group, ToAddress, subject, body, false);

				task.ConditionedActions.Add(group);
			}
		}
	}
}
