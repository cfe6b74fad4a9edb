/*
 * Builds the built-in weekly scheduled task that enrolls users in password self-service from an
 * external SQL Server table. It applies to enabled user and inetOrgPerson accounts whose account
 * never expires. For each such account the task runs an embedded PowerShell script. The script
 * reads the account's identifier from the directory, looks up that row in a database table and
 * enrolls the user with two questions whose answers come from the row. If no row is found, the
 * script logs an error instead.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Backend
{
	partial class BuiltinScheduledTaskCreator
	{
		private class PasswordSelfServiceAutornrollTaskCreator: BuiltinScheduledTaskCreator
		{
			private const string EnrollmentScript =
				"Import-Module Adaxes\r\n" +
				"$databaseHost = \"localhost\" #TODO modify\r\n" +
				"$databaseName = \"HRDatabase\" #TODO modify, please note that you can specify an MS SQL database only \r\n" +
				"$databaseTableName = \"Users\" #TODO modify\r\n" +
				"$databaseFieldId = \"UserName\" #TODO modify\r\n" +
				"$activeDirectoryFieldId = \"samAccountName\" #TODO modify\r\n" +
				"# TODO modify the databaseUsername and databasePassword variables if your don't want to use \r\n" +
				"# credentials of the Adaxes service account.\r\n" +
				"$databaseUsername = $NULL\r\n" +
				"$databasePassword = $NULL\r\n" +
				"\r\n" +
				"\r\n" +
				"$question1 = \"What is your Social Security number?\" #TODO modify\r\n" +
				"$question1AnswerFieldName = \"UserSocialNumber\" #TODO modify\r\n" +
				"$question2 = \"What is your employee number?\" #TODO modify\r\n" +
				"$question2AnswerFieldName = \"UserEmployeeNumber\" #TODO modify\r\n" +
				"\r\n" +
				"\r\n" +
				"# Read UserID from Active Directory\r\n" +
				"$userId = $Context.TargetObject.Get($activeDirectoryFieldId) \r\n" +
				"\r\n" +
				"# Find the record for the user in the database\r\n" +
				"$connectionString = \"Data Source=$databaseHost; Initial Catalog=$databaseName;\"\r\n" +
				"if ($NULL -eq $databaseUsername)\r\n" +
				"{\r\n" +
				"    $connectionString = $connectionString + \"Integrated Security=SSPI;\"\r\n" +
				"}\r\n" +
				"else\r\n" +
				"{\r\n" +
				"    $connectionString = $connectionString + \"User ID=$databaseUsername;Password=$databasePassword;\"\r\n" +
				"}\r\n" +
				"$connection = New-Object \"System.Data.SqlClient.SqlConnection\"  $connectionString\r\n" +
				"$connection.Open()\r\n" +
				"$command = $connection.CreateCommand()\r\n" +
				"$command.CommandText = \"SELECT \" + $question1AnswerFieldName + \",\" + $question2AnswerFieldName + `\r\n" +
				"    \" FROM \" + $databaseTableName + \" WHERE \" + $databaseFieldId + \"=@UserID\"\r\n" +
				"$command.Parameters.Add(\"@UserID\", $userId) | out-null\r\n" +
				"$reader = $command.ExecuteReader()\r\n" +
				"if ($reader.Read())\r\n" +
				"{\r\n" +
				"    $answer1 = $reader[$question1AnswerFieldName]\r\n" +
				"    $answer2 = $reader[$question2AnswerFieldName]\r\n" +
				"    $domainName = $Context.GetObjectDomain($Context.TargetObject.Get(\"distinguishedName\"))\r\n" +
				"    Get-AdmUser -Filter \"$activeDirectoryFieldId -eq '$userId'\" -Server $DomainName -AdaxesService localhost | `\r\n" +
				"        New-AdmPasswordSelfServiceEnrollment -QuestionsAndAnswers @{$question1=$answer1;$question2=$answer2} -Server $domainName -AdaxesService localhost\r\n" +
				"}\r\n" +
				"else\r\n" +
				"{\r\n" +
				"    $Context.LogMessage(\"The user '\" + $userId +\"' is not found in the database.\", \"Error\")\r\n" +
				"}\r\n" +
				"$reader.Close()\r\n" +
				"$command.Dispose()\r\n" +
				"$connection.Close()\r\n";

			/// <summary>
			/// Weekly recurrence with Sunday as the only day in the mask. No Interval is set, so
			/// the pattern's default applies.
			/// </summary>
			protected override IAdmRecurrencePattern GetRecurrencePattern()
			{
				var result = new AdmRecurrencePattern {
					RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY,
					DayOfWeekMask = ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SUNDAY,
				};
				DateTime now = DateTime.Now;
				// The pattern starts at 01:00 today, local time. The first actual run falls on a
				// Sunday per the weekly mask.
				result.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 1, 0, 0);
				return result;
			}

			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string taskName, IAdmObject objectToRestore)
			{
				IAdmScheduledTask task = CreateScheduledTask(container, taskName, BuiltinConfigStrings.TaskDescriptionSpsAutoenroll,
					Ldap.ObjectClassNames.User, Ldap.ObjectClassNames.InetOrgPerson, configObjectGuid);

				InitTask(task);

				return (IAdmObject)task;
			}

			protected override string Name =>
				BuiltinConfigStrings.TaskNameSpsAutoenroll;

			private static void InitTask(IAdmScheduledTask task)
			{
				IAdmBusinessRuleConditionedActions ca;
				ca = (IAdmBusinessRuleConditionedActions)task.ConditionedActions.Create();
				// AND requires both the enabled status and the never-expires condition before the
				// script runs.
				ca.ConditionsLogicalOperation = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;
				ca.SetInfo();

				IAdmBusinessRuleCondition c = (IAdmBusinessRuleCondition)ca.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAccountStatusCondition);
				var ac = (IAdmAccountStatusCondition)c.GetCondition();
				// Disabled accounts are skipped.
				ac.AccountStatus = ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_ENABLED;
				c.SetCondition(ac);
				c.SetInfo();
				ca.Conditions.Add(c);

				c = (IAdmBusinessRuleCondition)ca.Conditions.CreateEx(Ldap.ObjectClassNames.AdmAccountPasswordExpirationCondition);
				var ac2 = (IAdmAccountPasswordExpirationCondition)c.GetCondition();
				ac2.ExpirationType = ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_ACCOUNT;
				// NEVEREXPIRES needs no period settings, unlike the "expires" conditions in the
				// notification tasks.
				ac2.ExpirationOperator = ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES;
				c.SetCondition(ac2);
				c.SetInfo();
				ca.Conditions.Add(c);

				IAdmBusinessRuleAction a;

				a = (IAdmBusinessRuleAction)ca.Actions.CreateEx(Ldap.ObjectClassNames.AdmRunScriptAction);
				a.ExecutionOptions = ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC;
				var ra = (IAdmRunScriptAction)a.GetAction();
				// The script is stored inline as PowerShell together with a localized description.
				// It is the group's only action and carries no approver settings.
				ra.ScriptType = ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_POWERSHELL;
				ra.ScriptDescription = BuiltinConfigStrings.ScheduledTaskSpsAutoenrollScriptDescription;
				ra.Script = EnrollmentScript;
				a.SetAction(ra);
				a.SetInfo();
				ca.Actions.Add(a);

				task.ConditionedActions.Add(ca);
			}
		}
	}
}
