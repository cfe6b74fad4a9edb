/*
 * Keeps scheduled Entra ID sync tasks for on-premises managed domains in step with the
 * self-service client settings. A single shared instance registers a task client with the task
 * manager and schedules one task per enabled Windows or Mac device policy of each on-premises
 * domain. It then watches for settings changes through a timer-driven checker that compares the
 * settings object's uSNChanged value. Domain status and registration events either cancel a
 * domain's tasks, resync the domain, or clear its stored last result and queue a task with no
 * settings value. Initialize must run before any other member, because every member dereferences
 * fields that Initialize creates.
 */
using System;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration
{
	internal class PssClientEntraIdSynchronizer : IDisposable
	{
		/// <summary>
		/// Created on first access to Instance. The default Lazy mode makes creation thread-safe,
		/// so every caller shares one object.
		/// </summary>
		private static readonly Lazy<PssClientEntraIdSynchronizer> instance = new();

		public static PssClientEntraIdSynchronizer Instance => instance.Value;

		/// <summary>
		/// Both fields stay null until Initialize runs. The members below use the null-forgiving
		/// operator, so calling them earlier throws.
		/// </summary>
		private PssClientEntraIdSyncTaskManagerClient? tasksClient;
		private PssSettingsValueChecker? pssSettingsChecker;

		public void Dispose()
		{
			// The checker's timer is stopped first, so later ticks cannot schedule new tasks. Only
			// then are the tasks cancelled and the client unregistered.
			pssSettingsChecker!.Dispose();
			tasksClient!.CancelAllTasks();
			TaskManager.Instance.UnregisterClient(tasksClient);
		}

		public void Initialize()
		{
			tasksClient = new PssClientEntraIdSyncTaskManagerClient(CurrentDateTime.Instance);
			TaskManager.Instance.RegisterClient(tasksClient);

			// The startup sync runs before the checker exists and makes no sync-root request. The
			// checker's first tick only records a baseline, so this call is what schedules the
			// startup tasks.
			SyncManagedDomains(false);

			// The timer's due time is zero, so the first check starts at once on a thread-pool
			// thread.
			pssSettingsChecker = new PssSettingsValueChecker();
			pssSettingsChecker.ValueChanged += PssSettingsValueChecker_OnValueChanged;

			ManagedDomainServices.Registration += ManagedDomainServices_OnRegistration;
			ManagedDomainServices.StatusChanged += ManagedDomainServices_OnStatusChanged;
		}

		public bool IsAnyDomainSyncing()
		{
			// True while any task for any domain is pending or running.
			return tasksClient!.IsPending || tasksClient.IsRunning;
		}

		public bool IsDomainSyncing(string domainName)
		{
			return tasksClient!.IsDomainTasksPending(domainName) || tasksClient.IsDomainTasksRunning(domainName);
		}

		public void VerifyPssSettingsChanges()
		{
			// Restarts the timer with a zero due time, so a settings check runs immediately and
			// the five-minute period counts from now. This avoids waiting up to five minutes after
			// a settings save.
			pssSettingsChecker!.ResetTimer();
		}

		/// <summary>
		/// The settings object is bound afresh on each call. When Entra ID integration is off,
		/// nothing is scheduled and existing tasks are left as they are.
		/// </summary>
		public void SyncManagedDomains(bool seizeSyncRoot = true)
		{
			if (seizeSyncRoot) { tasksClient!.SeizeSyncRootInNextPoll(); }

			IAdmObject pssSettingsObject = PssSettingsProvider.BindToObject();
			IAdmSelfServiceClientEntraIdIntegration pssIntegration = (IAdmSelfServiceClientEntraIdIntegration)pssSettingsObject;
			IAdmSelfServiceClientSettings6 pssSettings = (IAdmSelfServiceClientSettings6)pssSettingsObject;
			if (pssIntegration.EntraIdEnabled)
			{
				ScheduleSyncTasksForManagedDomains(pssIntegration, pssSettings);
			}
		}

		/// <summary>
		/// Does for one domain what SyncManagedDomains does for all of them. A domain that is not
		/// on-premises returns before any sync-root request or settings read.
		/// </summary>
		public void SyncDomain(ManagedDomain domain, bool seizeSyncRoot = true)
		{
			if (domain.DirectoryType != DirectoryType.OnPremise)
			{
				return;
			}

			if (seizeSyncRoot) { tasksClient!.SeizeSyncRootInNextPoll(); }

			IAdmObject pssSettingsObject = PssSettingsProvider.BindToObject();
			IAdmSelfServiceClientEntraIdIntegration pssIntegration = (IAdmSelfServiceClientEntraIdIntegration)pssSettingsObject;
			IAdmSelfServiceClientSettings6 pssSettings = (IAdmSelfServiceClientSettings6)pssSettingsObject;
			IAdmEntraIdIntegrationDomainSettings domainIntegration = AdmSelfServiceClientSettingsHelper.GetEntraDomainIntegrationSettings((IAdmObject)pssIntegration, domain.Name);
			if (pssIntegration.EntraIdEnabled)
			{
				ScheduleSyncTasksForDomain(domain, domainIntegration, pssSettings);
			}
		}

		private void ScheduleSyncTasksForManagedDomains(
			IAdmSelfServiceClientEntraIdIntegration integration,
			IAdmSelfServiceClientSettings6 valueToSync
			)
		{
			foreach (var domain in ManagedDomainServices.AllManagedDomains)
			{
				if (domain.DirectoryType != DirectoryType.OnPremise)
				{
					continue;
				}

				IAdmEntraIdIntegrationDomainSettings domainIntegration = AdmSelfServiceClientSettingsHelper.GetEntraDomainIntegrationSettings((IAdmObject)integration, domain.Name);

				ScheduleSyncTasksForDomain(domain, domainIntegration, valueToSync);
			}
		}

		/// <summary>
		/// Schedules up to two tasks, one for the Windows device policy and one for the Mac policy.
		/// Each task carries its policy ID and the whole settings object as the value to sync. A
		/// domain with neither policy enabled gets no task.
		/// </summary>
		private void ScheduleSyncTasksForDomain(
			ManagedDomain domain,
			IAdmEntraIdIntegrationDomainSettings integration,
			IAdmSelfServiceClientSettings6 valueToSync
			)
		{
			if (domain.DirectoryType != DirectoryType.OnPremise)
			{
				return;
			}

			if (integration.WinDevicePolicyEnabled)
			{
				ADM_PSSCLIENTENTRASYNCTYPE_ENUM syncType = ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN;
				string entraPolId = integration.WinDevicePolicyId;

				tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncType, domain, entraPolId, valueToSync));
			}

			if (integration.MacDevicePolicyEnabled)
			{
				ADM_PSSCLIENTENTRASYNCTYPE_ENUM syncType = ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC;
				string entraPolId = integration.MacDevicePolicyId;

				tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncType, domain, entraPolId, valueToSync));
			}
		}

		/// <summary>
		/// An inactive domain has its tasks cancelled. A domain that is operating again gets a
		/// resync without a sync-root request. Any other status changes nothing.
		/// </summary>
		private void ManagedDomainServices_OnStatusChanged(object? sender, ManagedDomainStatusEventArgs e)
		{
			if (e.ManagedDomain.DirectoryType != DirectoryType.OnPremise)
			{
				return;
			}

			if (e.ManagedDomain.Status.IsInactive)
			{
				tasksClient!.CancelDomainTasks(e.ManagedDomain.Name);
			}
			else if (e.ManagedDomain.Status.IsOperating)
			{
				SyncDomain(e.ManagedDomain, false);
			}
		}

		private void ManagedDomainServices_OnRegistration(object? sender, ManagedDomainRegistrationEventArgs e)
		{
			if (e.ManagedDomain.DirectoryType != DirectoryType.OnPremise)
			{
				return;
			}

			// Only unregistration is handled here; this handler schedules nothing for a newly
			// registered domain.
			if (e.RegistrationAction == ManagedDomainRegistrationAction.Unregistration)
			{
				IAdmSelfServiceClientEntraIdIntegration pssIntegration = (IAdmSelfServiceClientEntraIdIntegration)PssSettingsProvider.BindToObject();
				IAdmEntraIdIntegrationDomainSettings domainIntegration = AdmSelfServiceClientSettingsHelper.GetEntraDomainIntegrationSettings((IAdmObject)pssIntegration, e.ManagedDomain.Name);

				if (!pssIntegration.EntraIdEnabled)
				{
					return;
				}

				if (domainIntegration.WinDevicePolicyEnabled)
				{
					ADM_PSSCLIENTENTRASYNCTYPE_ENUM syncType = ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN;
					string entraPolId = domainIntegration.WinDevicePolicyId;

					// The stored last result for this policy type is cleared first. Then a task is
					// queued with a null value and the flag set to true, the same form the
					// settings handler uses when a policy stops being synced.
					RemoveLastSyncResult(syncType, e.ManagedDomain);

					tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncType, e.ManagedDomain, entraPolId, null, true));
				}

				if (domainIntegration.MacDevicePolicyEnabled)
				{
					ADM_PSSCLIENTENTRASYNCTYPE_ENUM syncType = ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC;
					string entraPolId = domainIntegration.MacDevicePolicyId;

					RemoveLastSyncResult(syncType, e.ManagedDomain);

					tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncType, e.ManagedDomain, entraPolId, null, true));
				}
			}
		}

		/// <summary>
		/// Runs for every on-premises domain on each detected change, even if that domain's
		/// settings did not change. For each policy type there are three cases. If integration and
		/// the policy are both on, a sync with the new settings is scheduled. If integration is on
		/// but the policy is now off after being on, the last result is cleared and a null-value
		/// task is queued with the old policy ID. If integration was turned off, the same is done
		/// for a policy that was on before. Example: old Windows policy on with ID A, new Windows
		/// policy off, integration still on; the result is removed and a null-value task for A is
		/// queued.
		/// </summary>
		private void PssSettingsValueChecker_OnValueChanged(object? sender, PssSettingsValueEventArgs args)
		{
			IAdmSelfServiceClientEntraIdIntegration oldIntegration = (IAdmSelfServiceClientEntraIdIntegration)args.OldValue;
			IAdmSelfServiceClientEntraIdIntegration newIntegration = (IAdmSelfServiceClientEntraIdIntegration)args.NewValue;
			IAdmSelfServiceClientSettings6 pssSettings = (IAdmSelfServiceClientSettings6)args.NewValue;

			foreach (var domain in ManagedDomainServices.AllManagedDomains)
			{
				if (domain.DirectoryType != DirectoryType.OnPremise)
				{
					continue;
				}

				IAdmEntraIdIntegrationDomainSettings oldDomainIntegration = AdmSelfServiceClientSettingsHelper.GetEntraDomainIntegrationSettings((IAdmObject)oldIntegration, domain.Name);
				IAdmEntraIdIntegrationDomainSettings newDomainIntegration = AdmSelfServiceClientSettingsHelper.GetEntraDomainIntegrationSettings((IAdmObject)newIntegration, domain.Name);

				//Win
				ADM_PSSCLIENTENTRASYNCTYPE_ENUM syncWinType = ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN;
				if (newIntegration.EntraIdEnabled)
				{
					if (newDomainIntegration.WinDevicePolicyEnabled)
					{
						string entraPolId = newDomainIntegration.WinDevicePolicyId;

						tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncWinType, domain, entraPolId, pssSettings));
					}
					else if (oldDomainIntegration.WinDevicePolicyEnabled)
					{
						string entraPolId = oldDomainIntegration.WinDevicePolicyId;

						RemoveLastSyncResult(syncWinType, domain);

						tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncWinType, domain, entraPolId, null, true));
					}
				}
				else if (oldIntegration.EntraIdEnabled && oldDomainIntegration.WinDevicePolicyEnabled)
				{
					string entraPolId = oldDomainIntegration.WinDevicePolicyId;

					RemoveLastSyncResult(syncWinType, domain);

					tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncWinType, domain, entraPolId, null, true));
				}

				//Mac
				ADM_PSSCLIENTENTRASYNCTYPE_ENUM syncMacType = ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC;
				// The same three cases as the Windows block, applied to the Mac policy and its own
				// stored result.
				if (newIntegration.EntraIdEnabled)
				{
					if (newDomainIntegration.MacDevicePolicyEnabled)
					{
						string entraPolId = newDomainIntegration.MacDevicePolicyId;

						tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncMacType, domain, entraPolId, pssSettings));
					}
					else if (oldDomainIntegration.MacDevicePolicyEnabled)
					{
						string entraPolId = oldDomainIntegration.MacDevicePolicyId;

						RemoveLastSyncResult(syncMacType, domain);

						tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncMacType, domain, entraPolId, null, true));
					}
				}
				else if (oldIntegration.EntraIdEnabled && oldDomainIntegration.MacDevicePolicyEnabled)
				{
					string entraPolId = oldDomainIntegration.MacDevicePolicyId;

					RemoveLastSyncResult(syncMacType, domain);

					tasksClient!.ScheduleTask(new PssClientEntraIdSyncTask(syncMacType, domain, entraPolId, null, true));
				}
			}
		}

		private void RemoveLastSyncResult(ADM_PSSCLIENTENTRASYNCTYPE_ENUM type, ManagedDomain domain)
		{
			// SetInfo writes the removal back to the directory. Without it, the change would stay
			// only in the ADSI property cache of this bound object.
			IAdmObject syncResults = AdmSelfServiceClientSettings.BindToEntraIdSyncResultsObject();
			AdmSelfServiceClientEntraIdSyncHelper.RemoveLastResult(syncResults, type, domain.Name);
			((IADs)syncResults).SetInfo();
		}

		/// <summary>
		/// Polls the settings object every five minutes. When uSNChanged rises above the last value
		/// seen, it raises ValueChanged with the previous and current bound objects.
		/// </summary>
		private class PssSettingsValueChecker : IDisposable
		{
			private readonly object syncRoot = new object();

			/// <summary>
			/// Set to null on Dispose, so calling ResetTimer after Dispose throws.
			/// </summary>
			private Timer? timer;
			private readonly TimeSpan timerDueTime = TimeSpan.Zero;
			private readonly TimeSpan timerPeriod = TimeSpan.FromMinutes(5);

			private IAdmObject? prevPssSettings;

			/// <summary>
			/// Holds -1 until the first successful check. That check never raises the event,
			/// because prevPssSettings is still null; it only stores the baseline.
			/// </summary>
			private long lastUsnChanged = -1;

			public event EventHandler<PssSettingsValueEventArgs>? ValueChanged;

			public PssSettingsValueChecker()
			{
				this.timer = new Timer(this.OnTick, null, this.timerDueTime, this.timerPeriod);
			}

			public void Dispose()
			{
				this.timer?.Dispose();
				this.timer = null;
			}

			public void ResetTimer()
			{
				this.timer!.Change(this.timerDueTime, this.timerPeriod);
			}

			private void OnTick(object? sender)
			{
				this.CheckValue();
			}

			private void CheckValue()
			{
				try
				{
					IAdmObject? prevPssSettings;
					lock (this.syncRoot) { prevPssSettings = this.prevPssSettings; }

					IAdmObject pssSettings = PssSettingsProvider.BindToObject();
					IADsLargeInteger uSNChangedLargeInt = AdsiHelper.GetAttributeValue<AdsLargeInteger>(pssSettings, "uSNChanged", new AdsLargeInteger(), false);
					bool hasChanged = false;
					long uSNChanged;
					lock (this.syncRoot)
					{
						uSNChanged = AdsLargeInteger.ToInt64(uSNChangedLargeInt);
						// Example: last value 1200 and current value 1250 give true, and the
						// baseline becomes 1250. The next tick, still reading 1250, raises
						// nothing.
						if (prevPssSettings != null) { hasChanged = uSNChanged > this.lastUsnChanged; }
					}
					// Invoked outside the lock, so handlers that bind objects and schedule tasks
					// do not hold it.
					if (hasChanged) { this.ValueChanged?.Invoke(this, new PssSettingsValueEventArgs(prevPssSettings!, pssSettings)); }

					// If binding, reading or a handler throws, this line is skipped and the
					// baseline stays as it was. The next tick then compares against the old value
					// and can raise the same change again.
					lock (this.syncRoot) { this.lastUsnChanged = uSNChanged; this.prevPssSettings = pssSettings; }
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Carries both snapshots, so the handler can tell which policies were enabled before and
		/// after the change.
		/// </summary>
		private class PssSettingsValueEventArgs : EventArgs
		{
			private readonly IAdmObject oldValue;
			private readonly IAdmObject newValue;

			public PssSettingsValueEventArgs(IAdmObject oldValue, IAdmObject newValue)
			{
				this.oldValue = oldValue;
				this.newValue = newValue;
			}

			public IAdmObject OldValue => this.oldValue;
			public IAdmObject NewValue => this.newValue;
		}

		private static class PssSettingsProvider
		{
			/// <summary>
			/// Resolved once, when the class is first used; each BindToObject call binds through
			/// this same path.
			/// </summary>
			private static AdsPath path = BackendInfo.GetContainerPath("SelfServiceClientSettings");

			public static IAdmObject BindToObject()
			{
				return AdmObjectBinder.BindToObject(path);
			}
		}
	}
}
