using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
	/// <summary>
	/// Represents the client of a cross-service synchronization task manager responsible for
	/// periodically sending enrollment invitations to users affected by
	/// password self-service policies.
	/// </summary>
	public class SendEnrollmentInvitationTaskManagerClient : CrossServiceSyncTaskManagerClient
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SendEnrollmentInvitationTaskManagerClient"/>.
		/// </summary>
		public SendEnrollmentInvitationTaskManagerClient()
			: this(taskFirstStartDefaultMaxValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SendEnrollmentInvitationTaskManagerClient"/>
		/// with the specified maximum delay, in seconds, of the first start of a task.
		/// </summary>
		public SendEnrollmentInvitationTaskManagerClient(int taskFirstStartMaxValue)
			: base(TimeSpan.FromHours(1))
		{
			// The value is the exclusive upper bound passed to Random.Next, in seconds. It must be
			// above 1, otherwise Next(1, n) throws or always returns 1.
			this.taskFirstStartMaxValue = taskFirstStartMaxValue;
		}

		#endregion

		#region Overridden Properties

		/// <inheritdoc/>
		protected override AdsPath SearchTasksBaseObjectPath
		{
			get
			{
				// Policies are searched one level below this container, so only its direct
				// children become tasks.
				return BackendInfo.GetContainerPath("PasswordSelfServicePolicies");
			}
		}

		/// <inheritdoc/>
		protected override Criteria TaskSearchCriteria
		{
			get
			{
				// The search matches enabled policies with invitations turned on and a frequency
				// set to something other than Never. A policy whose adm-Enabled is unset is not
				// excluded.
				return new Criteria(
					new Dictionary<string, CompoundCriteriaItem>()
					{
						{ "adm-PasswordSelfServicePolicy", new CompoundCriteriaItem
							{
								LogicalOperator = LogicalOperator.And,
								Items =
								{
									new SimpleCriteriaItem
									{
										Property = "adm-Enabled",
										Operator = "ne",
										Values = { false }
									},
									new SimpleCriteriaItem
									{
										Property = "adm-EnrollmentInvitationEnabled",
										Operator = "eq",
										Values = { true }
									},
									new SimpleCriteriaItem
									{
										Property = "adm-EnrollmentInvitationFrequency",
										Operator = "empty",
										Values = { false }
									},
									new SimpleCriteriaItem
									{
										Property = "adm-EnrollmentInvitationFrequency",
										Operator = "ne",
										Values = { (Int32)ADM_ENROLLINVITATIONFREQUENCY_ENUM.ADM_ENROLLINVITATIONFREQUENCY_NEVER }
									}
								}
							}
						}
					}
				);
			}
		}

		/// <inheritdoc/>
		protected override ADS_SCOPEENUM SearchTasksScope
		{
			get
			{
				return ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
			}
		}

		#endregion

		#region Overridden Methods

		/// <summary>
		/// Creates a <see cref="SendEnrollmentInvitationTask"/> object for the specified
		/// <paramref name="admObject"/>.
		/// </summary>
		/// <param name="admObject">
		/// The directory object that defines the <see cref="CrossServiceSyncTask"/>
		/// to create.
		/// </param>
		/// <returns>
		/// A new <see cref="CrossServiceSyncTask"/> instance.
		/// </returns>
		protected override CrossServiceSyncTask CreateTask(IAdmObject admObject)
		{
			if (admObject == null)
				throw new ArgumentNullException("admObject");

			// A policy met for the first time is given a randomly staggered start, and later tasks
			// reuse the time stored after the previous run.
			DateTime nextExecutionTime = this.GetTaskNextExecutionTime(admObject.ObjectInfo.ObjectGuid);
			return new SendEnrollmentInvitationTask((IAdmPasswordSelfServicePolicy)admObject, nextExecutionTime, false);
		}

		/// <summary>
		/// Records that the <see cref="CrossServiceSyncTask">task</see> has just been executed
		/// and schedules its next execution.
		/// </summary>
		/// <param name="task">The just executed <see cref="CrossServiceSyncTask"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="task"/> is <b>null</b>.
		/// </exception>
		protected override void NotifyTaskIsExecuted(CrossServiceSyncTask task)
		{
			if (task == null)
				throw new ArgumentNullException("task");

			// Schedule the next execution of the task in one day.
			lock (this.executeTimeMap)
			{
				// The next run is always one day later. Shorter or longer intervals come only from
				// the per-user frequency check inside the task.
				DateTime nextExecutionTime = DateTime.Now.AddDays(1);
				this.executeTimeMap[task.TaskGuid] = nextExecutionTime;
			}

			// This runs on every completed task, so GUIDs of deleted policies are dropped from the
			// map and do not accumulate.
			this.CleanupExecuteTimeMap();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal DateTime GetTaskNextExecutionTime(Guid taskGuid)
		{
			DateTime executeTime;

			lock (this.executeTimeMap)
			{
				// Check if the task already executed or not.
				if (!this.executeTimeMap.TryGetValue(taskGuid, out executeTime))
				{
					// This policy was not executed yet. But we don't start all of not executed task
					// immediately after activating a service because this can hang the service work
					// especially for the large domain. Therefore let's spread start times by using
					// random.
					// Initialize the 'executeTime' variable with some random value (to make a random
					// task start after service activation).
					executeTime = DateTime.Now.AddSeconds(this.taskFirstStartRandom.Next(1, this.taskFirstStartMaxValue));
					this.executeTimeMap.Add(taskGuid, executeTime);
				}
			}

			return executeTime;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Remove tasks that do not exist from the <see cref="executeTimeMap"/> dictionary.
		/// </summary>
		private void CleanupExecuteTimeMap()
		{
			HashSet<Guid> taskGuids;
			// The keys are copied under the lock so the directory search runs without holding it.
			// Times added meanwhile are left alone by the removal below.
			lock (this.executeTimeMap)
			{
				taskGuids = new HashSet<Guid>(this.executeTimeMap.Keys);
			}

			// An empty set would produce a search with no GUIDs, so the search is skipped.
			if (taskGuids.Count == 0)
			{
				return;
			}

			foreach (AdmSearchResult searchResult in DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("PasswordSelfServicePolicies"))
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.DoNotCacheResults()
				.AddPropertiesToLoad(new string[] { "objectGuid" })
				.Criteria(Criteria.Create(taskGuids, "*")).Build())
			{
				if (searchResult.Properties.Contains("objectGuid"))
				{
					Guid objectGuid = new Guid((byte[])searchResult.Properties["objectGuid"].Value);
					// Whatever is left after this loop has no matching policy in the container and
					// is removed from the map.
					taskGuids.Remove(objectGuid);
				}
			}

			lock (this.executeTimeMap)
			{
				foreach (var taskGuid in taskGuids)
				{
					this.executeTimeMap.Remove(taskGuid);
				}
			}
		}

		#endregion

		#region Fields

		private const int taskFirstStartDefaultMaxValue = 3600;	// One hour in seconds

		private readonly Dictionary<Guid, DateTime> executeTimeMap = new Dictionary<Guid, DateTime>();
		private readonly int taskFirstStartMaxValue;
		/// <summary>
		/// The seed comes from the current millisecond, so it is one of only 1000 possible values.
		/// </summary>
		private readonly Random taskFirstStartRandom = new Random(DateTime.Now.Millisecond);

		#endregion
	}
}
