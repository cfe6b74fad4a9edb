/*
 * Searches every user object in the directory, binds to each one, and revokes that user's TOTP
 * enrollments in any authenticator application missing from the array returned by
 * GetTotpApplications. A start event is logged first. Revoked enrollments are summed across users,
 * and the total goes into the completion log entry. The search loads only objectGuid and
 * objectClass and does not cache results.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Adsi;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes
{
	internal class RevokeUnusedAuthenticatorApplicationsTask : Task
	{
		#region Private members

		private const string taskName = "AutoEnrollmentTask";

		private const int TaskStartedEventId = 2610;
		private const int TaskSuccessfullyCompletedEventId = 2611;

		/// <summary>
		/// Count of revoked application enrollments, added to per user and formatted into the
		/// completion message.
		/// </summary>
		private int removedApps;

		#endregion

		#region Task Overrides

		public override TaskExecutionMode ExecutionMode
		{
			get
			{
				return TaskExecutionMode.SeparateThread;
			}
		}

		public override void Execute()
		{
			Logger.Log(TaskStartedEventId, null, null);

			ADM_TOTPENROLLMENTAPPLICATION_ENUM[] totpApps = new QueriesObjectsFactory().GetTotpApplications();

			// all users
			DirectorySearcher enrUsersSearcher = CreateUserSearcher();
			foreach (AdmSearchResult user in enrUsersSearcher)
			{
				// A bound object that does not implement IAdmTotpEnrollmentOps yields null from
				// the cast, so that user is skipped.
				IAdmTotpEnrollmentOps enrollmentOps = AdmObjectBinder.BindToObject(user, null, false) as IAdmTotpEnrollmentOps;
				if (enrollmentOps != null)
				{
					ADM_TOTPENROLLMENTAPPLICATION_ENUM[] enrolledInApps = enrollmentOps.GetApplicationsUserEnrolledIn();
					if (!enrolledInApps.IsNullOrEmpty())
					{
						HashSet<ADM_TOTPENROLLMENTAPPLICATION_ENUM> appsToRevoke = new HashSet<ADM_TOTPENROLLMENTAPPLICATION_ENUM>(enrolledInApps);
						// Keeps only enrolled apps not in totpApps. For example, enrolled {A, B}
						// with totpApps {B} leaves {A}. If every enrolled app is in totpApps, the
						// set is empty and nothing is disenrolled.
						appsToRevoke.ExceptWith(totpApps);

						if (!appsToRevoke.IsNullOrEmpty())
						{
							enrollmentOps.DisenrollTotp(appsToRevoke.ToArray());
							removedApps += appsToRevoke.Count;
						}
					}
				}
			}

			string additionalInfo = string.Format(System.Globalization.CultureInfo.CurrentCulture,
				Strings.RevokeUnusedAuthenticatorApplicationsTaskRevokedAppsTemplate, removedApps);
			Logger.Log(TaskSuccessfullyCompletedEventId,
				new LogMessageOptions { AdditionalInfo = additionalInfo }, (object)null);
		}

		public override string ToString()
		{
			return taskName;
		}

		#endregion

		#region Private methods

		private static DirectorySearcher CreateUserSearcher()
		{
			DirectorySearcherBuilder builder = DirectorySearcherBuilder.Everywhere()
				.DoNotCacheResults()
				.AddPropertiesToLoad(new[] { "objectGuid", "objectClass" })
				.Criteria(new Criteria().AddType("user"));

			return builder.Build();
		}

		#endregion
	}
}
