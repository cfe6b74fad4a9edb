/*
 * Loads a whole Entra ID domain into the local backend store through Microsoft Graph, then records
 * where a later delta sync should resume. ExecuteAsync first resets or restores the store and
 * captures delta links. It then runs producer/consumer pipelines in three phases: users with
 * groups, then group members and owners, then unsupported group properties with deleted users and
 * groups. Each pipeline pairs a supplier that pages through Graph with several consumers that save
 * pages on worker threads through a locked queue. Every phase adds its per-object failures to one
 * operation record, which is logged and traced at the end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Utils.Tracing;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.GraphGroup;
using Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.GraphUser;
using Microsoft.Graph.Beta.Groups.Item.Members;
using Microsoft.Graph.Beta.Groups.Item.Owners;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Microsoft.Graph.Beta.Users;
using Microsoft.Kiota.Abstractions;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
	internal class AzureADInitialSyncTask : AzureADSyncTaskBase
	{
		/// <summary>
		/// Task name used in the log entries and in the trace text built by
		/// SyncAzureADObjectsOperationInfo.
		/// </summary>
		private const string taskName = "Entra ID Domain Initial Sync";

		public AzureADInitialSyncTask(AzureADManagedDomain managedDomain)
			: base(managedDomain, GraphServiceClientProvider.Instance)
		{ }

		/// <summary>
		/// The phases must run in this order: members and owners need the group list collected by
		/// CreateGroups, and the delta links are stored only after every earlier step has finished.
		/// A cancellation is traced and rethrown. Any other exception is logged, stored as the last
		/// sync error and then swallowed, so the task itself ends normally.
		/// </summary>
		protected override async Task ExecuteAsync(CancellationToken token)
		{
			var operationInfo = new SyncAzureADObjectsOperationInfo(Domain);
			// Stays null when tracing is off; every later use goes through ?. or a null check.
			TraceRecord traceRecord = null;
			if (IsTraceEnabled)
				traceRecord = new TraceRecord(operationInfo);

			try
			{
				operationInfo.Stopwatch.Start();

				try
				{
					BackendStore.ResetLastSyncInfo();

					ManagedDomainServices.TryReInitDomain(Domain.Name);

					// When backup data exists for the domain, the store is emptied and the backup
					// is restored into it. A failed restore empties the store again instead of
					// leaving a partial copy.
					if (ManageDomainBackupsStore.HasAzureADDomainData(Domain.Name))
					{
						BackendStore.DeleteAllObjects();
						if (!ManageDomainBackupsStore.RestoreAzureADDomainData(Domain.Name, token))
						{
							// ensure there are no entries after unsuccessful restore
							BackendStore.DeleteAllObjects();
						}
					}

					BackendStore.EnsureWellKnownObjectCreated();

					// The delta links are taken before the full enumeration starts, so the
					// position they mark precedes it. They are written to the store only at the
					// very end, after all phases succeed.
					string usersDeltaTokenUrl = await GetLatestUsersDeltaTokenUrl(token);
					string groupsDeltaTokenUrl = await GetLatestGroupsDeltaTokenUrl(token);

					// Users and groups load at the same time. The array order fixes the result
					// order of Task.WhenAll, so index 1 below is the CreateGroups result, the only
					// result that carries collected objects.
					Task<ProcessDirectoryObjectResult>[] processUsersAndGroupsTasks =
					{
						CreateUsers(token),
						CreateGroups(token)
					};

					ProcessDirectoryObjectResult[] usersAndGroups = await Task.WhenAll(processUsersAndGroupsTasks);
					ProcessDirectoryObjectResult groups = usersAndGroups[1];

					operationInfo.ProcessResults.AddRange(usersAndGroups);

					// Both suppliers only read Ids from the shared group list, and each pages
					// through one reference property per group.
					Task<ProcessDirectoryObjectResult>[] processGroupMembershipAndOwnershipTasks =
					{
						AddGroupMembers(groups.DirectoryObjects, token),
						AddGroupOwners(groups.DirectoryObjects, token)
					};

					ProcessDirectoryObjectResult[] membershipAndOwnership = await Task.WhenAll(processGroupMembershipAndOwnershipTasks);
					operationInfo.ProcessResults.AddRange(membershipAndOwnership);

					BackendStore.DeleteOrphanedSyncedObjects();

					try
					{
						// After deleting orphaned objects we can init the last synced user.
						BackendStore.InitConflictLastCheckedUsnCreated();
					}
					catch (Exception)
					{
						// It is not critical error. Ignore it.
					}

					MarkUnsupportedPropertiesAsPendingForSync();

					BackendStore.SaveLastSyncSchemaVersion(SchemaUpdates.SchemaVersion);
					BackendStore.SaveLastSyncOwnerVersion(AdaxesEnvironment.Version);
					// The stored timestamp holds long.MaxValue while the domain is reinitialised.
					// Afterwards it is replaced with the current local time as a Windows file
					// time.
					BackendStore.SaveLastSyncTimestamp(long.MaxValue);

					ManagedDomainServices.TryReInitDomain(Domain.Name);

					BackendStore.SaveLastSyncTimestamp(DateTime.Now.ToFileTime());
					BackendStore.SaveLastSyncUpdateTimestamp(DateTime.Now.ToFileTime());

					// SaveNotSupportedByGraphApiProperties does its work synchronously while this
					// array is built, before the two deleted-object loads are even started. Only
					// those two loads run concurrently with each other.
					Task<ProcessDirectoryObjectResult>[] processNotSupportedPropertiesAndDeletedObjectsTasks =
					{
						SaveNotSupportedByGraphApiProperties(groups.DirectoryObjects, token),
						CreateDeletedUsers(token),
						CreateDeletedGroups(token)
					};

					ProcessDirectoryObjectResult[] records = await Task.WhenAll(processNotSupportedPropertiesAndDeletedObjectsTasks);
					operationInfo.ProcessResults.AddRange(records);

					BackendStore.SaveDeltaRequestUrl(AzureADResource.Users, usersDeltaTokenUrl);
					BackendStore.SaveDeltaRequestUrl(AzureADResource.Groups, groupsDeltaTokenUrl);
				}
				finally
				{
					// Stopped in finally so that the measured duration also covers a failed run.
					operationInfo.Stopwatch.Stop();
				}

				traceRecord?.SetSuccessResult();
				operationInfo.LogOperation();

				// Backup data is removed only after a run reaches this point. When an exception
				// occurs, the backup data is kept.
				ManageDomainBackupsStore.ClearAzureADDomainData(Domain.Name);
			}
			catch (OperationCanceledException)
			{
				traceRecord?.SetCancelledResult();
				throw;
			}
			catch (Exception ex)
			{
				Logger.Log(1206, new object[] { Domain.Name, taskName }, new Utils.SystemLog.LogMessageOptions { Exception = ex }, sender: null);

				BackendStore.SaveLastSyncError(ex.Message);
				traceRecord?.SetResult(ex, false);
			}
			finally
			{
				if (traceRecord != null)
					AzureADTracerFactory.GetInstance().WriteRecord(traceRecord);
			}
		}

		/// <summary>
		/// For users and then groups, marks the properties that SchemaUpdates lists as not
		/// supported as pending for sync in the store. A resource with no such properties is
		/// skipped.
		/// </summary>
		private void MarkUnsupportedPropertiesAsPendingForSync()
		{
			AzureADResource[] adaxesObjectsForUnsupportedProperties =
			[
				AzureADResource.Users,
				AzureADResource.Groups,
			];

			foreach (AzureADResource resource in adaxesObjectsForUnsupportedProperties)
			{
				string[] unsupportedProperties = SchemaUpdates.GetNotSupportedProperties(resource);
				if (unsupportedProperties.Length > 0)
				{
					BackendStore.MarkPropertiesAsPendingForSync(resource, unsupportedProperties);
				}
			}
		}

		/// <summary>
		/// Loads all users in pages of 100 with Manager expanded, saved by 10 parallel consumers
		/// that share one failure-collecting context. The failed users are then cleared from the
		/// context and replayed once through a single consumer. Only the failures from that second
		/// pass are reported. For example, if 3 users fail at first, one page of those 3 is
		/// retried, and if 1 fails again the result lists one failure.
		/// </summary>
		private async Task<ProcessDirectoryObjectResult> CreateUsers(CancellationToken token)
		{
			SaveAzureADUserContext context = new SaveAzureADUserContext(Domain, SelectUserExpression, true, false, token);

			DirectoryObjectQueue<User> queue = CreateSyncUserQueue(context, 10);
			UserSupplier supplier = new UserSupplier(GraphClient, context.SelectValue, user => user.Manager, 100);
			await queue.ProcessAsync(supplier, false, context.CancellationToken);

			SaveDirectoryObjectFailure[] failedUsers = context.GetFailures();
			context.ClearFailures();

			if (failedUsers.Length == 0)
			{
				return new ProcessDirectoryObjectResult(null, Array.Empty<AzureADSyncFailure>());
			}

			queue = CreateSyncUserQueue(context, 1);
			// Each failure keeps the User that could not be saved, so the retry resends those same
			// objects without another Graph request.
			DummyObjectSupplier<User> dummySupplier = new DummyObjectSupplier<User>(Array.ConvertAll(failedUsers, failure => (User)failure.Object));
			await queue.ProcessAsync(dummySupplier, false, context.CancellationToken);

			return new ProcessDirectoryObjectResult(null, context.GetFailures());
		}

		/// <summary>
		/// Loads groups in pages of 50 with 2 consumers and keeps every fetched group, because the
		/// member, owner and unsupported-property phases take this list as input.
		/// </summary>
		private async Task<ProcessDirectoryObjectResult> CreateGroups(CancellationToken token)
		{
			SaveAzureADObjectContext context = new SaveAzureADObjectContext(SelectGroupExpression, true, false, token);

			DirectoryObjectQueue<Group> queue = CreateSyncGroupQueue(context, 2);
			GroupSupplier groupSupplier = new GroupSupplier(GraphClient, context.SelectValue, 50);
			IList<DirectoryObject> groups = await queue.ProcessAsync(groupSupplier, true, context.CancellationToken);

			return new ProcessDirectoryObjectResult(groups, context.GetFailures());
		}

		/// <summary>
		/// Walks the collected groups and requests up to 500 members per call. Each queued item is
		/// a stub Group holding only Id and Members, which SaveGroupConsumer saves through a
		/// context built on the Members property.
		/// </summary>
		private async Task<ProcessDirectoryObjectResult> AddGroupMembers(IList<DirectoryObject> groups, CancellationToken token)
		{
			SaveAzureADObjectContext memberContext = new SaveAzureADObjectContext(group => group.Members, false, false, token);

			DirectoryObjectQueue<Group> queue = CreateSyncGroupQueue(memberContext, 2);
			GroupWithMembersSupplier memberSupplier = new GroupWithMembersSupplier(GraphClient, groups, 500);
			await queue.ProcessAsync(memberSupplier, false, memberContext.CancellationToken);

			return new ProcessDirectoryObjectResult(null, memberContext.GetFailures());
		}

		/// <summary>
		/// Works the same way as AddGroupMembers, but for Owners, and no page size is sent with the
		/// request.
		/// </summary>
		private async Task<ProcessDirectoryObjectResult> AddGroupOwners(IList<DirectoryObject> groups, CancellationToken token)
		{
			SaveAzureADObjectContext memberContext = new SaveAzureADObjectContext(group => group.Owners, false, false, token);

			DirectoryObjectQueue<Group> queue = CreateSyncGroupQueue(memberContext, 2);
			GroupWithOwnersSupplier ownerSupplier = new GroupWithOwnersSupplier(GraphClient, groups);
			await queue.ProcessAsync(ownerSupplier, false, memberContext.CancellationToken);

			return new ProcessDirectoryObjectResult(null, memberContext.GetFailures());
		}

		/// <summary>
		/// Runs on the caller's thread with its own store instance, then wraps the synchronizer's
		/// failures in an already completed task so this call can join the other tasks in
		/// Task.WhenAll.
		/// </summary>
		private Task<ProcessDirectoryObjectResult> SaveNotSupportedByGraphApiProperties(IList<DirectoryObject> directoryObjects, CancellationToken cancellationToken)
		{
			AzureADObjectBackendStore store = new AzureADObjectBackendStore(Domain);
			NotSupportedByGraphApiGroupPropertiesSynchronizer synchronizer = new NotSupportedByGraphApiGroupPropertiesSynchronizer(store);
			synchronizer.SynchronizeFor(directoryObjects.Cast<Group>(), true, cancellationToken);

			return Task.FromResult(new ProcessDirectoryObjectResult(null, synchronizer.Failures));
		}

		/// <summary>
		/// Pages through the directory's deleted users with no page size set. Two consumers, each
		/// with its own store, save the pages. CreateDeletedGroups follows the same pattern for
		/// groups.
		/// </summary>
		private async Task<ProcessDirectoryObjectResult> CreateDeletedUsers(CancellationToken token)
		{
			SaveAzureADUserContext context = new SaveAzureADUserContext(Domain, SelectUserExpression, true, false, token);

			DirectoryObjectQueue<User> queue = new DirectoryObjectQueue<User>();
			for (int i = 0; i < 2; ++i)
			{
				AzureADObjectBackendStore store = new AzureADObjectBackendStore(Domain);
				queue.AddConsumer(new SaveDeletedUsersConsumer(store, context));
			}

			DeletedUserSupplier supplier = new DeletedUserSupplier(GraphClient, context.SelectValue);
			await queue.ProcessAsync(supplier, false, token);

			return new ProcessDirectoryObjectResult(null, context.GetFailures());
		}

		private async Task<ProcessDirectoryObjectResult> CreateDeletedGroups(CancellationToken token)
		{
			SaveAzureADObjectContext context = new SaveAzureADObjectContext(SelectGroupExpression, true, false, token);

			DirectoryObjectQueue<Group> queue = new DirectoryObjectQueue<Group>();
			for (int i = 0; i < 2; ++i)
			{
				AzureADObjectBackendStore store = new AzureADObjectBackendStore(Domain);
				queue.AddConsumer(new SaveDeletedGroupsConsumer(store, context));
			}

			DeletedGroupsSupplier supplier = new DeletedGroupsSupplier(GraphClient, context.SelectValue);
			await queue.ProcessAsync(supplier, false, token);

			return new ProcessDirectoryObjectResult(null, context.GetFailures());
		}

		/// <summary>
		/// Each consumer gets a separate AzureADObjectBackendStore, so no store instance is shared
		/// between worker threads. The context and its failure list are shared by all consumers of
		/// the queue.
		/// </summary>
		private DirectoryObjectQueue<User> CreateSyncUserQueue(SaveAzureADUserContext context, int consumerCount)
		{
			DirectoryObjectQueue<User> queue = new DirectoryObjectQueue<User>();
			for (int i = 0; i < consumerCount; ++i)
			{
				AzureADObjectBackendStore store = new AzureADObjectBackendStore(Domain);
				queue.AddConsumer(new SaveUserConsumer(store, context));
			}
			return queue;
		}

		private DirectoryObjectQueue<Group> CreateSyncGroupQueue(SaveAzureADObjectContext context, int consumerCount)
		{
			DirectoryObjectQueue<Group> queue = new DirectoryObjectQueue<Group>();
			for (int i = 0; i < consumerCount; ++i)
			{
				AzureADObjectBackendStore store = new AzureADObjectBackendStore(Domain);
				queue.AddConsumer(new SaveGroupConsumer(store, context));
			}
			return queue;
		}

		/// <summary>
		/// The $select list comes from AzureADDeltaSyncTask's expression, not from this class, so
		/// the saved delta link carries that task's property list.
		/// </summary>
		private Task<string> GetLatestUsersDeltaTokenUrl(CancellationToken token)
		{
			string[] selectValue = AzureADDeltaSyncTask.SelectUserExpression.ExtractPropertyNames<User>(false).ToArray();
			return GraphClient.Users.GetLatestDeltaTokenUrl(selectValue, token);
		}

		private Task<string> GetLatestGroupsDeltaTokenUrl(CancellationToken token)
		{
			string[] selectValue = AzureADDeltaSyncTask.SelectGroupExpression.ExtractPropertyNames<Group>(false).ToArray();
			return GraphClient.Groups.GetLatestDeltaTokenUrl(selectValue, token);
		}

		/// <summary>
		/// Properties selected for every user in the initial and deleted-user loads. The anonymous
		/// type only lists member accesses. Manager is also passed as the expand expression in
		/// CreateUsers.
		/// </summary>
		public static readonly Expression<Func<User, object>> SelectUserExpression = user => new
		{
			user.AccountEnabled,
			user.AgeGroup,
			user.BusinessPhones,
			user.City,
			user.CompanyName,
			user.ConsentProvidedForMinor,
			user.Country,
			user.CreatedDateTime,
			user.CreationType,
			user.Department,
			user.DisplayName,
			user.EmployeeHireDate,
			user.EmployeeLeaveDateTime,
			user.EmployeeId,
			user.EmployeeOrgData,
			user.EmployeeType,
			user.FaxNumber,
			user.GivenName,
			user.Id,
			user.JobTitle,
			user.LastPasswordChangeDateTime,
			user.SignInSessionsValidFromDateTime,
			user.Mail,
			user.MailNickname,
			user.MobilePhone,
			user.OfficeLocation,
			user.OtherMails,
			user.PasswordPolicies,
			user.PasswordProfile,
			user.PostalCode,
			user.PreferredLanguage,
			user.ProxyAddresses,
			user.ShowInAddressList,
			user.State,
			user.StreetAddress,
			user.Surname,
			user.UserPrincipalName,
			user.DeletedDateTime,
			user.Manager,
			user.OnPremisesDomainName,
			user.OnPremisesSecurityIdentifier,
			user.OnPremisesImmutableId,
			user.OnPremisesSyncEnabled,
			user.OnPremisesLastSyncDateTime,
			user.AssignedLicenses,
			user.UserType,
		};

		/// <summary>
		/// Properties selected for groups in the initial and deleted-group loads. Members and
		/// Owners are not listed here and are loaded in separate phases.
		/// </summary>
		public static readonly Expression<Func<Group, object>> SelectGroupExpression = group => new
		{
			group.Classification,
			group.CreatedDateTime,
			group.Description,
			group.DisplayName,
			group.ExpirationDateTime,
			group.GroupTypes,
			group.Id,
			group.Mail,
			group.MailNickname,
			group.MailEnabled,
			group.PreferredDataLocation,
			group.PreferredLanguage,
			group.ProxyAddresses,
			group.RenewedDateTime,
			group.SecurityEnabled,
			group.Theme,
			group.Visibility,
			group.DeletedDateTime,
			group.OnPremisesDomainName,
			group.OnPremisesSecurityIdentifier,
			group.OnPremisesSyncEnabled,
			group.OnPremisesLastSyncDateTime,
			group.MembershipRule,
			group.IsAssignableToRole
		};

		/// <summary>
		/// Result of one phase. DirectoryObjects is set only by CreateGroups; every other phase
		/// passes null. Failures are copied into a new list when the result is built.
		/// </summary>
		private class ProcessDirectoryObjectResult
		{
			public IList<DirectoryObject> DirectoryObjects { get; }

			public IList<AzureADSyncFailure> Failures { get; }

			public ProcessDirectoryObjectResult(IList<DirectoryObject> directoryObjects, IEnumerable<AzureADSyncFailure> failures)
			{
				DirectoryObjects = directoryObjects;
				Failures = new List<AzureADSyncFailure>(failures);
			}
		}

		/// <summary>
		/// A producer/consumer pipeline. The supplier runs on the calling async flow, and each
		/// added consumer gets one worker task. All consumers must be added before ProcessAsync,
		/// because ConsumeAllAsync reads the list once at the start.
		/// </summary>
		private class DirectoryObjectQueue<TObj> where TObj : DirectoryObject
		{
			private readonly List<DirectoryObjectQueueConsumer<TObj>> consumers = new List<DirectoryObjectQueueConsumer<TObj>>();

			public void AddConsumer(DirectoryObjectQueueConsumer<TObj> consumer)
			{
				consumers.Add(consumer);
			}

			/// <summary>
			/// Consumers start before the first page is requested, so saving overlaps with paging.
			/// A null page ends the loop, and empty pages are neither queued nor collected.
			/// SetCompleted runs in finally so that waiting workers wake up and leave even when
			/// paging throws. After a normal end, the method waits for every consumer to drain the
			/// queue, then returns the collected list, or null when collectObjects is false.
			/// </summary>
			public async Task<List<DirectoryObject>> ProcessAsync(
				IDirectoryObjectQueueSupplier<TObj> supplier, bool collectObjects, CancellationToken token)
			{
				List<DirectoryObject> collectedObjects = collectObjects ? new List<DirectoryObject>() : null;

				QueueData queueData = new QueueData();
				Task consumingTask = ConsumeAllAsync(queueData);

				try
				{
					IList<TObj> page = await supplier.GetNextPageAsync(token).ConfigureAwait(false);
					while (page != null)
					{
						token.ThrowIfCancellationRequested();

						if (page.Count > 0)
						{
							queueData.Enqueue(page);
							if (collectObjects)
							{
								collectedObjects.AddRange(page);
							}
						}

						page = await supplier.GetNextPageAsync(token).ConfigureAwait(false);
					}
				}
				finally
				{
					queueData.SetCompleted();
				}

				await consumingTask.ConfigureAwait(false);

				return collectedObjects;
			}

			private Task ConsumeAllAsync(QueueData queueData)
			{
				List<Task> consumingTasks = new List<Task>(consumers.Count);
				foreach (DirectoryObjectQueueConsumer<TObj> consumer in consumers)
				{
					consumingTasks.Add(ConsumeAsync(queueData, consumer));
				}

				return Task.WhenAll(consumingTasks);
			}

			/// <summary>
			/// Task.Run places each consumer on a thread-pool thread because Dequeue blocks in
			/// Monitor.Wait. The loop stops only on null, which Dequeue returns once the queue is
			/// empty and marked completed.
			/// </summary>
			private static Task ConsumeAsync(QueueData queueData, DirectoryObjectQueueConsumer<TObj> consumer)
			{
				return Task.Run(delegate
				{
					IList<TObj> page = queueData.Dequeue();
					while (page != null)
					{
						consumer.Consume(page);

						page = queueData.Dequeue();
					}
				});
			}

			/// <summary>
			/// Page queue guarded by a lock on this instance. completed is set once and tells the
			/// waiting consumers that no more pages will come.
			/// </summary>
			private class QueueData
			{
				private const int queueInitialCapacity = 10;

				private readonly Queue<IList<TObj>> pendingPagesQueue = new Queue<IList<TObj>>(queueInitialCapacity);

				private bool completed;

				/// <summary>
				/// Returns a queued page if there is one, or null when the queue is empty and
				/// completed; otherwise it waits for a pulse. After waking, another consumer may
				/// already have taken the page, so the checks run again. If there is still nothing
				/// and the queue is not completed, an empty page is returned instead of null. The
				/// caller then passes it to Consume and calls again rather than stopping.
				/// </summary>
				public IList<TObj> Dequeue()
				{
					lock (this)
					{
						if (this.pendingPagesQueue.Count > 0)
						{
							return this.pendingPagesQueue.Dequeue();
						}

						if (completed)
						{
							return null;
						}
						Monitor.Wait(this);
						
						if (this.pendingPagesQueue.Count > 0)
						{
							return this.pendingPagesQueue.Dequeue();
						}

						if (completed)
						{
							return null;
						}
					}

					return Array.Empty<TObj>();
				}

				public void Enqueue(IList<TObj> page)
				{
					lock (this)
					{
						pendingPagesQueue.Enqueue(page);
						// Pulse wakes one waiting consumer for each new page. SetCompleted uses
						// PulseAll so that every waiter wakes and sees completed.
						Monitor.Pulse(this);
					}
				}

				public void SetCompleted()
				{
					lock (this)
					{
						completed = true;
						Monitor.PulseAll(this);
					}
				}
			}
		}

		/// <summary>
		/// Collects the timing and per-phase results of one run. ToString builds the trace text,
		/// and LogOperation writes a log entry only when some phase reported failures.
		/// </summary>
		private class SyncAzureADObjectsOperationInfo
		{
			private readonly AzureADManagedDomain domain;

			private readonly List<ProcessDirectoryObjectResult> processResults = new List<ProcessDirectoryObjectResult>();

			private readonly Stopwatch stopwatch = new Stopwatch();

			public SyncAzureADObjectsOperationInfo(AzureADManagedDomain domain)
			{
				this.domain = domain;
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceUpdateAzureADCacheTemplate, domain.Name);
				sb.AppendLine();

				sb.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceTaskTemplate, taskName);
				sb.AppendLine();

				sb.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceDurationTemplate, Stopwatch.Elapsed);

				string failureInfo = GetFailuresAsString();
				if (!string.IsNullOrEmpty(failureInfo))
				{
					sb.AppendLine();
					sb.Append(failureInfo);
				}

				return sb.ToString();
			}

			public List<ProcessDirectoryObjectResult> ProcessResults => processResults;

			public Stopwatch Stopwatch => stopwatch;

			public void LogOperation()
			{
				string failureInfo = GetFailuresAsString();
				if (!string.IsNullOrEmpty(failureInfo))
				{
					Logger.Log(1205, new object[] { this.domain.Name, taskName, failureInfo }, null, sender: null);
				}
			}

			/// <summary>
			/// Joins the failures of all phases, one per line, with no line break before the first.
			/// Returns null rather than an empty string when no phase failed. For example, phases
			/// with 0 and 2 failures produce two lines.
			/// </summary>
			private string GetFailuresAsString()
			{
				StringBuilder sb = null;

				foreach (ProcessDirectoryObjectResult processResult in processResults)
				{
					if (processResult.Failures.Count > 0)
					{
						if (sb == null)
						{
							sb = new StringBuilder();
						}
						foreach (AzureADSyncFailure failure in processResult.Failures)
						{
							if (sb.Length > 0)
							{
								sb.AppendLine();
							}
							sb.Append(failure);
						}
					}
				}

				return sb?.ToString();
			}
		}

		private interface IDirectoryObjectQueueSupplier<TObj> where TObj : DirectoryObject
		{
			Task<IList<TObj>> GetNextPageAsync(CancellationToken token);
		}

		/// <summary>
		/// Consume is called on a worker thread for each dequeued page, and the page may be empty.
		/// </summary>
		private abstract class DirectoryObjectQueueConsumer<TObj> where TObj : DirectoryObject
		{
			protected DirectoryObjectQueueConsumer(AzureADObjectBackendStore store)
			{
				Store = store;
			}

			public abstract void Consume(IList<TObj> objects);

			protected AzureADObjectBackendStore Store { get; }
		}

		private abstract class DirectoryObjectQueueSupplierBase<TObj> : IDirectoryObjectQueueSupplier<TObj> where TObj : DirectoryObject
		{
			protected DirectoryObjectQueueSupplierBase(GraphServiceClient graphClient)
			{
				GraphClient = graphClient;
			}

			public abstract Task<IList<TObj>> GetNextPageAsync(CancellationToken token);

			protected GraphServiceClient GraphClient { get; }
		}

		/// <summary>
		/// Pages through a Graph collection by following OdataNextLink. expandExpr is typed on User
		/// and converted to property names once; group and deleted-object suppliers pass null.
		/// </summary>
		private abstract class DirectoryObjectCollectionResponseQueueSupplier<TObj, TResponse> : DirectoryObjectQueueSupplierBase<TObj>
			where TObj : DirectoryObject
			where TResponse : BaseCollectionPaginationCountResponse
		{
			protected readonly string[] SelectValue;

			protected readonly string[] ExpandExpr;

			protected readonly int? Top;

			private TResponse lastResponse;

			protected DirectoryObjectCollectionResponseQueueSupplier(GraphServiceClient graphClient, string[] selectValue, Expression<Func<User, object>> expandExpr, int? top)
				: base(graphClient)
			{
				SelectValue = selectValue;
				ExpandExpr = expandExpr == null ? null : expandExpr.ExtractPropertyNames<User>(false).ToArray();
				Top = top;
			}

			/// <summary>
			/// The first call sends the initial request, later calls follow the last response's
			/// next link, and null marks the end. Example with two pages: the first call returns
			/// page 1, the second follows the link to page 2, and the third finds no link and
			/// returns null.
			/// </summary>
			public sealed override async Task<IList<TObj>> GetNextPageAsync(CancellationToken token)
			{
				if (lastResponse == null)
				{
					lastResponse = await GetInitialResponseAsync(token).ConfigureAwait(false);
					return ExtractObjects(lastResponse);
				}

				if (string.IsNullOrEmpty(lastResponse.OdataNextLink))
				{
					return null;
				}

				lastResponse = await GetNextResponseAsync(lastResponse.OdataNextLink, token).ConfigureAwait(false);
				return ExtractObjects(lastResponse);
			}

			protected abstract Task<TResponse> GetInitialResponseAsync(CancellationToken token);

			protected abstract Task<TResponse> GetNextResponseAsync(string nextLink, CancellationToken token);

			protected abstract IList<TObj> ExtractObjects(TResponse response);
		}

		private class SaveUserConsumer : DirectoryObjectQueueConsumer<User>
		{
			private readonly SaveAzureADUserContext context;

			public SaveUserConsumer(AzureADObjectBackendStore store, SaveAzureADUserContext context) : base(store)
			{
				this.context = context;
			}

			/// <summary>
			/// Saves the page, then fills attributes for the users that have an
			/// OnPremisesImmutableId. The id list is a deferred LINQ query over the same page.
			/// </summary>
			public override void Consume(IList<User> objects)
			{
				Store.SaveUsers(objects, context);
				IEnumerable<string> ids = objects.Where(user => !string.IsNullOrEmpty(user.OnPremisesImmutableId)).Select(user => user.Id);
				Store.OnPremiseAttributesSyncer.FillMissingAttributes(ids, SyncOnPremiseAttributesOptions.None, context.CancellationToken);
			}
		}

		private class UserSupplier : DirectoryObjectCollectionResponseQueueSupplier<User, UserCollectionResponse>
		{
			public UserSupplier(GraphServiceClient graphClient, string[] selectValue, Expression<Func<User, object>> expandExpr, int top) : base(graphClient, selectValue, expandExpr, top)
			{}

			protected override Task<UserCollectionResponse> GetInitialResponseAsync(CancellationToken token)
			{
				return GraphClient.Users.GetAsync(request =>
				{
					request.QueryParameters.Top = Top;
					request.QueryParameters.Select = SelectValue;
					// Expand is sent only when an expand expression was given; CreateUsers passes
					// Manager, and no other caller passes one.
					if (ExpandExpr != null)
					{
						request.QueryParameters.Expand = ExpandExpr;
					}
				}, token);
			}

			protected override Task<UserCollectionResponse> GetNextResponseAsync(string nextLink, CancellationToken token)
			{
				return GraphClient.Users.WithUrl(nextLink).GetAsync(null, token);
			}

			protected override IList<User> ExtractObjects(UserCollectionResponse response)
			{
				return response.Value;
			}
		}

		private class SaveGroupConsumer : DirectoryObjectQueueConsumer<Group>
		{
			private readonly SaveAzureADObjectContext context;

			public SaveGroupConsumer(AzureADObjectBackendStore store, SaveAzureADObjectContext context) : base(store)
			{
				this.context = context;
			}

			/// <summary>
			/// This consumer also receives the Id-only stub groups from the member and owner
			/// suppliers. It saves the page, marks the group properties not returned by Graph as
			/// pending, and then fills attributes with group membership for groups that have an
			/// OnPremisesSecurityIdentifier.
			/// </summary>
			public override void Consume(IList<Group> objects)
			{
				Store.SaveGroups(objects, context);

				NotSupportedByGraphApiGroupPropertiesSynchronizer notSupportedByGraphApiGroupPropertiesSynchronizer = new NotSupportedByGraphApiGroupPropertiesSynchronizer(Store);
				notSupportedByGraphApiGroupPropertiesSynchronizer.MarkPropertiesAsPendingForSync(objects);

				IEnumerable<string> ids = objects.Where(group => !string.IsNullOrEmpty(group.OnPremisesSecurityIdentifier)).Select(group => group.Id);
				Store.OnPremiseAttributesSyncer.FillMissingAttributes(ids, SyncOnPremiseAttributesOptions.SyncGroupMembership, context.CancellationToken);
			}
		}

		private class GroupSupplier : DirectoryObjectCollectionResponseQueueSupplier<Group, GroupCollectionResponse>
		{
			public GroupSupplier(GraphServiceClient graphClient, string[] selectValue, int top) : base(graphClient, selectValue, null, top)
			{}

			protected override Task<GroupCollectionResponse> GetInitialResponseAsync(CancellationToken token)
			{
				return GraphClient.Groups.GetAsync(request =>
				{
					request.QueryParameters.Top = Top;
					request.QueryParameters.Select = SelectValue;
				}, token);
			}

			protected override Task<GroupCollectionResponse> GetNextResponseAsync(string nextLink, CancellationToken token)
			{
				return GraphClient.Groups.WithUrl(nextLink).GetAsync(null, token);
			}

			protected override IList<Group> ExtractObjects(GroupCollectionResponse response)
			{
				return response.Value;
			}
		}

		/// <summary>
		/// Turns a list of groups into single-group pages. Each page is a stub holding one page of
		/// one reference property, and only Id is selected for the referenced objects.
		/// </summary>
		private abstract class GroupWithReferencePropertySupplier : DirectoryObjectQueueSupplierBase<Group>
		{
			protected readonly string[] SelectValue;

			private readonly IList<DirectoryObject> groups;

			private int currentIndex;

			private string nextPageUrl;

			protected GroupWithReferencePropertySupplier(GraphServiceClient graphClient, IList<DirectoryObject> groups) : base(graphClient)
			{
				Expression<Func<DirectoryObject, object>> parameterExpr = obj => new {obj.Id};
				SelectValue = parameterExpr.ExtractPropertyNames<DirectoryObject>(false).ToArray();
				this.groups = groups;
			}

			public override async Task<IList<Group>> GetNextPageAsync(CancellationToken token)
			{
				Group groupWithMembers = await GetGroupWithNextPageRefsAsync(token);
				return groupWithMembers == null ? null : new Group[] { groupWithMembers };
			}

			protected abstract Task<DirectoryObjectCollectionResponse> GetGroupRefsFirstPage(string groupId, CancellationToken token);

			protected abstract Task<DirectoryObjectCollectionResponse> GetGroupRefsNextPage(string groupId, string nextLink, CancellationToken token);

			protected abstract Group CreateGroupWithRefs(string groupId, List<DirectoryObject> refs);

			/// <summary>
			/// currentIndex and nextPageUrl form the cursor, and a null nextPageUrl means the
			/// current group starts from its first page. The index advances, with the url reset,
			/// when a group has no Id, has no next link, or returns 404. Pages with no values are
			/// not returned and the loop moves on. Example: group A with two member pages, B with
			/// none and C returning 404 yield A, A, then null.
			/// </summary>
			private async Task<Group> GetGroupWithNextPageRefsAsync(CancellationToken token)
			{
				while (currentIndex < groups.Count)
				{
					string groupId = groups[currentIndex].Id;
					if (string.IsNullOrEmpty(groupId))
					{
						nextPageUrl = null;
						++currentIndex;
						continue;
					}

					try
					{
						DirectoryObjectCollectionResponse response;
						if (nextPageUrl == null)
						{
							response = await GetGroupRefsFirstPage(groupId, token).ConfigureAwait(false);
						}
						else
						{
							response = await GetGroupRefsNextPage(groupId, nextPageUrl, token).ConfigureAwait(false);
						}

						nextPageUrl = response.OdataNextLink;
						if (string.IsNullOrEmpty(nextPageUrl))
						{
							++currentIndex;
						}

						if (response.Value != null && response.Value.Count > 0)
						{
							return CreateGroupWithRefs(groupId, response.Value);
						}
					}
					catch (ODataError error) when (error.ResponseStatusCode == 404)
					{
						++currentIndex;
						nextPageUrl = null;
					}
				}

				return null;
			}
		}

		private class GroupWithMembersSupplier : GroupWithReferencePropertySupplier
		{
			private readonly int top;

			public GroupWithMembersSupplier(GraphServiceClient graphClient, IList<DirectoryObject> groups, int top) : base(graphClient, groups)
			{
				this.top = top;
			}

			protected override Task<DirectoryObjectCollectionResponse> GetGroupRefsFirstPage(string groupId, CancellationToken token)
			{
				return GraphClient.Groups[groupId].Members.GetAsync(config =>
				{
					config.QueryParameters.Select = SelectValue;
					config.QueryParameters.Top = top;
				}, token);
			}

			protected override Task<DirectoryObjectCollectionResponse> GetGroupRefsNextPage(string groupId, string nextLink, CancellationToken token)
			{
				return GraphClient.Groups[groupId].Members.WithUrl(nextLink).GetAsync(null, token);
			}

			protected override Group CreateGroupWithRefs(string groupId, List<DirectoryObject> refs)
			{
				return new Group
				{
					Id = groupId,
					Members = refs
				};
			}
		}

		private class GroupWithOwnersSupplier : GroupWithReferencePropertySupplier
		{
			public GroupWithOwnersSupplier(GraphServiceClient graphClient, IList<DirectoryObject> groups) : base(graphClient, groups)
			{}

			protected override Task<DirectoryObjectCollectionResponse> GetGroupRefsFirstPage(string groupId, CancellationToken token)
			{
				return GraphClient.Groups[groupId].Owners.GetAsync(config =>
				{
					config.QueryParameters.Select = SelectValue;
				}, token);
			}

			protected override Task<DirectoryObjectCollectionResponse> GetGroupRefsNextPage(string groupId, string nextLink, CancellationToken token)
			{
				return GraphClient.Groups[groupId].Owners.WithUrl(nextLink).GetAsync(null, token);
			}

			protected override Group CreateGroupWithRefs(string groupId, List<DirectoryObject> refs)
			{
				return new Group
				{
					Id = groupId,
					Owners = refs
				};
			}
		}

		/// <summary>
		/// Reads the directory's deleted-items user collection with the same select list and no
		/// page size.
		/// </summary>
		private class DeletedUserSupplier : DirectoryObjectCollectionResponseQueueSupplier<User, UserCollectionResponse>
		{
			public DeletedUserSupplier(GraphServiceClient graphClient, string[] selectValue)
				: base(graphClient, selectValue, null, default(int?))
			{}

			protected override Task<UserCollectionResponse> GetInitialResponseAsync(CancellationToken token)
			{
				return GraphClient.Directory.DeletedItems.GraphUser.GetAsync(config =>
				{
					config.QueryParameters.Select = SelectValue;
				}, token);
			}

			protected override Task<UserCollectionResponse> GetNextResponseAsync(string nextLink, CancellationToken token)
			{
				return GraphClient.Directory.DeletedItems.GraphUser.WithUrl(nextLink).GetAsync(null, token);
			}

			protected override IList<User> ExtractObjects(UserCollectionResponse response)
			{
				return response.Value;
			}
		}

		private class SaveDeletedUsersConsumer : DirectoryObjectQueueConsumer<User>
		{
			private readonly SaveAzureADUserContext context;

			public SaveDeletedUsersConsumer(AzureADObjectBackendStore store, SaveAzureADUserContext context)
				: base(store)
			{
				this.context = context;
			}

			public override void Consume(IList<User> objects)
			{
				Store.SaveDeletedUsers(objects, false, context);
			}
		}

		/// <summary>
		/// Counterpart of DeletedUserSupplier for the deleted-items group collection.
		/// </summary>
		private class DeletedGroupsSupplier : DirectoryObjectCollectionResponseQueueSupplier<Group, GroupCollectionResponse>
		{
			public DeletedGroupsSupplier(GraphServiceClient graphClient, string[] selectValue)
				: base(graphClient, selectValue, null, default(int?))
			{}

			protected override Task<GroupCollectionResponse> GetInitialResponseAsync(CancellationToken token)
			{
				return GraphClient.Directory.DeletedItems.GraphGroup.GetAsync(config =>
				{
					config.QueryParameters.Select = SelectValue;
				}, token);
			}

			protected override Task<GroupCollectionResponse> GetNextResponseAsync(string nextLink, CancellationToken token)
			{
				return GraphClient.Directory.DeletedItems.GraphGroup.WithUrl(nextLink).GetAsync(null, token);
			}

			protected override IList<Group> ExtractObjects(GroupCollectionResponse response)
			{
				return response.Value;
			}
		}

		private class SaveDeletedGroupsConsumer : DirectoryObjectQueueConsumer<Group>
		{
			private readonly SaveAzureADObjectContext context;

			public SaveDeletedGroupsConsumer(AzureADObjectBackendStore store, SaveAzureADObjectContext context)
				: base(store)
			{
				this.context = context;
			}

			public override void Consume(IList<Group> objects)
			{
				Store.SaveDeletedGroups(objects, false, context);
			}
		}

		/// <summary>
		/// Returns all the given objects as one page on the first call and null on every later
		/// call, so a queue fed by it processes exactly one page.
		/// </summary>
		private class DummyObjectSupplier<TObj> : IDirectoryObjectQueueSupplier<TObj> where TObj : DirectoryObject
		{
			private IList<TObj> objects;

			public DummyObjectSupplier(IList<TObj> objects)
			{
				this.objects = objects;
			}

			public Task<IList<TObj>> GetNextPageAsync(CancellationToken token)
			{
				var result = objects;
				objects = null;
				return Task.FromResult(result);
			}
		}
	}
}
