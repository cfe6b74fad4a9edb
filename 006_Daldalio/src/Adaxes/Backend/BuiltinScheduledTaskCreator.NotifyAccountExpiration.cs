/*
 * Builds the built-in daily scheduled task that emails warnings about user account expiration. Two
 * independent condition groups are added to the same task. The first mails the account's own
 * address when expiration is less than 7 periods away. The second mails the manager's address when
 * a manager is set and expiration is less than 3 periods away. Because the windows overlap, an
 * account 2 periods from expiry with a manager matches both groups, so the user and the manager
 * are both mailed. At 5 periods only the user is mailed, and without a manager only the user is
 * ever mailed.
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
		private class AccountExpiryNotificationsTaskCreator : BuiltinScheduledTaskCreator
		{
			/// <summary>
			/// Window for the user notice, compared with strictly "less than".
			/// </summary>
			private const int DaysToSendNotificationsToUsers = 7;
			/// <summary>
			/// Narrower manager window. It lies inside the user window, so a manager is mailed only
			/// for accounts that are also being mailed directly.
			/// </summary>
			private const int DaysToSendNotificationsToManagers = 3;
			/// <summary>
			/// Recipient written as an attribute placeholder, not a literal address.
			/// </summary>
			private const string ToUserAddress = "%mail%";
			/// <summary>
			/// Wraps the manager e-mail attribute name in percent signs, giving the same "%name%"
			/// shape as ToUserAddress. InvariantCulture keeps the result independent of the
			/// server's locale.
			/// </summary>
			private static readonly string ToManagerAddress =
				string.Format(CultureInfo.InvariantCulture, "%{0}%", Ldap.AttributeNames.AdmManagerEmail);

			protected override IAdmRecurrencePattern GetRecurrencePattern()
			{
				var result = new AdmRecurrencePattern {
					RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY,
					Interval = 1,
				};
                DateTime now = DateTime.Now;
				// Scheduled for 02:00, one hour after the inactive-account tasks.
				result.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 2, 0, 0);
				return result;
			}

			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string taskName, IAdmObject objectToRestore)
			{
				IAdmScheduledTask task = CreateScheduledTask(container, taskName, BuiltinConfigStrings.TaskDescriptionAccountExpirationNotifier,
					Ldap.ObjectClassNames.User, Ldap.ObjectClassNames.InetOrgPerson, configObjectGuid);

				InitTask(task);

				return (IAdmObject)task;
			}

			protected override string Name =>
				BuiltinConfigStrings.TaskNameAccountExpirationNotifier;

			private static void InitTask(IAdmScheduledTask task)
			{
				IAdmBusinessRuleConditionedActions group;
				IAdmBusinessRuleCondition condition;
				IAdmAccountPasswordExpirationCondition passwordExpirationCondition;

				// First group of conditions/actions

				group = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				// Only one condition is added to this group, so the OR operator makes no
				// difference.
				group.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
				group.SetInfo();
                
				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAccountPasswordExpirationCondition);
				passwordExpirationCondition = (IAdmAccountPasswordExpirationCondition)condition.GetCondition();
				passwordExpirationCondition.ExpirationType = ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_ACCOUNT;
				passwordExpirationCondition.ExpirationOperator = ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES;
				// Account type plus the "expires" operator with "less than" selects accounts whose
				// expiration falls within the period value. Accounts that never expire do not
				// match.
				passwordExpirationCondition.PeriodOperator = ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN;
				passwordExpirationCondition.PeriodValue = DaysToSendNotificationsToUsers;
				condition.SetCondition(passwordExpirationCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				// The format arguments are attribute names, not values. The localized templates
				// receive names to place in the text. CurrentCulture follows the formatting
				// locale, unlike the invariant address.
				string userSubject = string.Format(CultureInfo.CurrentCulture,
					BuiltinConfigStrings.AccountExpiryNotifierTaskUserSubjectTemplate, Ldap.AttributeNames.AdmAccountExpiresDaysLeft);
				string userBody = string.Format(CultureInfo.CurrentCulture,
					BuiltinConfigStrings.AccountExpiryNotifierTaskUserBodyTemplate, "name", "accountExpires");
				// false sends the message as plain text rather than HTML.
				AddSendMailNotificationAction(group, ToUserAddress, userSubject, userBody, false);
				
				task.ConditionedActions.Add(group);

				// Second group of conditions/actions

				group = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				// AND makes both the non-empty manager check and the 3-period window required.
				group.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;
				group.SetInfo();

				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAttributeOperatorValueCondition);
				var attrCondition = (IAdmAttrOperatorValueCondition)condition.GetCondition();
				attrCondition.AttributeName = "manager";
				// Skips accounts without a manager, which would have no manager address to
				// resolve.
				attrCondition.ComparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY;
				condition.SetCondition(attrCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);
                
				condition = (IAdmBusinessRuleCondition)group.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAccountPasswordExpirationCondition);
				passwordExpirationCondition = (IAdmAccountPasswordExpirationCondition)condition.GetCondition();
				passwordExpirationCondition.ExpirationType = ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_ACCOUNT;
				passwordExpirationCondition.ExpirationOperator = ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES;
				passwordExpirationCondition.PeriodOperator = ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN;
				passwordExpirationCondition.PeriodValue = DaysToSendNotificationsToManagers;
				condition.SetCondition(passwordExpirationCondition);
				condition.SetInfo();
				group.Conditions.Add(condition);

				string managerSubject = string.Format(CultureInfo.CurrentCulture,
					BuiltinConfigStrings.AccountExpiryNotifierTaskManagerSubjectTemplate, "name", Ldap.AttributeNames.AdmAccountExpiresDaysLeft);
				string managerBody = string.Format(CultureInfo.CurrentCulture,
					BuiltinConfigStrings.AccountExpiryNotifierTaskManagerBodyTemplate, Ldap.AttributeNames.AdmManagerFullName, "name", "username", "accountExpires");
				// Reuses the shared mail helper, so this action is synchronous and plain text like
				// the user notice.
				AddSendMailNotificationAction(group, ToManagerAddress, managerSubject, managerBody, false);

				task.ConditionedActions.Add(group);
			}
		}
	}
}
