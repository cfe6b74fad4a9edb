/*
 * Holds one process-wide Exchange configuration that a background thread builds and refreshes
 * through the builder. The thread builds at once on start, then after each interval asks the
 * current result's change trackers whether anything changed, and rebuilds when one says yes or
 * when a managed domain's status changes. Readers of ExchangeConfiguration block until a first
 * result exists, and each new result is compared with the old one by organization Guid to raise
 * the static Change event. Service shutdown disposes the singleton, which stops the thread and
 * wakes waiting readers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	internal sealed class ExchangeConfigurationCache : IDisposable
	{
		/// <summary>
		/// The singleton's thread waits this long between tracker checks.
		/// </summary>
		static readonly TimeSpan defaultCheckModificationsInterval = TimeSpan.FromMinutes(1d);
		static readonly object instanceSyncRoot = new object();
		static ExchangeConfigurationCache instance;
		/// <summary>
		/// Guards currentResult and isDisposed; readers wait on it, and a new result, a failed
		/// build and Dispose pulse it.
		/// </summary>
		readonly object currentResultSyncRoot = new object();
		readonly ReloadCacheThread reloadCacheThread;
		BuildExchangeConfigurationResult currentResult;
		bool isDisposed;

		public static event EventHandler<ExchangeConfigurationChangeArgs> Change;

		public ExchangeConfigurationCache(TimeSpan checkModificationsInterval, IExchangeConfigurationBuilder configurationBuilder)
		{
			reloadCacheThread = new ReloadCacheThread(checkModificationsInterval, configurationBuilder, this);

			Directory.Configuration.ManagedDomainServices.StatusChanged
				+= ManagedDomain_StatusChanged;
		}

		/// <summary>
		/// Unsubscribes first so a status change cannot signal a stopping thread; Stop waits up to
		/// a minute for the thread, then waiting readers are woken.
		/// </summary>
		public void Dispose()
		{
			Directory.Configuration.ManagedDomainServices.StatusChanged
				-= ManagedDomain_StatusChanged;

			reloadCacheThread.Stop();

			lock (currentResultSyncRoot)
			{
				isDisposed = true;
				Monitor.PulseAll(currentResultSyncRoot);
			}
		}

		public static ExchangeConfigurationCache Instance
		{
			get
			{
				EnsureInstanceInitialized();
				return instance;
			}
		}

		public ExchangeConfiguration ExchangeConfiguration
		{
			get
			{
				lock (currentResultSyncRoot)
				{
					ExceptionHelper.ThrowIfObjectDisposed(isDisposed, typeof(ExchangeConfigurationCache));
					// Waits once, with no timeout, for a pulse from a new result, a failed build
					// or Dispose; if there is still no result, ERROR_NOT_READY is thrown instead
					// of waiting again.
					if (currentResult == null)
					{
						Monitor.Wait(currentResultSyncRoot);
					}
					if (currentResult == null)
					{
						throw new DirectoryComException(AdsiStrings.ErrorExchangeConfigurationNotReady, ComHresult.FromWin32(21)); // ERROR_NOT_READY
					}

					return currentResult.Configuration;
				}
			}
		}

		BuildExchangeConfigurationResult CurrentResult
		{
			get
			{
				lock (currentResultSyncRoot)
				{
					return currentResult;
				}
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				// Example: old {A, B} and new {B, C} by Guid give Added {C} and Removed {A}; on
				// the first result every organization is Added.
				List<ExchangeOrganization> addedOrganizations = new List<ExchangeOrganization>();
				List<ExchangeOrganization> removedOrganizations = new List<ExchangeOrganization>();

				lock (currentResultSyncRoot)
				{
					// We buffer `currentResult' organizations so it is possible to determine changes
					Dictionary<Guid, ExchangeOrganization> currentOrganizations = new Dictionary<Guid, ExchangeOrganization>();
					if (currentResult != null)
					{
						foreach (ExchangeOrganization organization in currentResult.Configuration.Organizations)
						{
							currentOrganizations[organization.ObjectGuid] = organization;
						}
					}

					// Add new organizations and remove ones present both in the new and old ones
					foreach (ExchangeOrganization organization in value.Configuration.Organizations)
					{
						if (!currentOrganizations.Remove(organization.ObjectGuid))
						{
							addedOrganizations.Add(organization);
						}
					}

					// Remaining organizations are removed ones
					removedOrganizations.AddRange(currentOrganizations.Values);

					currentResult = value;
					Monitor.PulseAll(currentResultSyncRoot);
				}

				// The event is raised after the lock is released, on the reload thread.
				ExchangeConfigurationChangeArgs args = new ExchangeConfigurationChangeArgs(addedOrganizations, removedOrganizations);
				OnChange(args);
			}
		}

		public static void Init()
		{
			try
			{
				EnsureInstanceInitialized();
			}
			catch (Exception exception)
			{
				Logger.Log(1314, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions() { Exception = exception });
			}
		}

		/// <summary>
		/// Double-checked locking: the barrier makes the constructed object visible before the
		/// field is published to threads that skip the lock.
		/// </summary>
		private static void EnsureInstanceInitialized()
		{
			if (instance == null)
			{
				// prevent multiple threads to initialize the singleton
				lock (instanceSyncRoot)
				{
					if (instance == null)
					{
						ExchangeConfigurationCache instanceToInit = new ExchangeConfigurationCache(
							defaultCheckModificationsInterval,
							new ExchangeConfigurationBuilder());

						Thread.MemoryBarrier();

						instance = instanceToInit;
						Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
					}
				}
			}
		}

		void ManagedDomain_StatusChanged(object sender, Directory.Configuration.ManagedDomainStatusEventArgs e)
		{
			// A status change forces a full rebuild at the thread's next wake-up, without asking
			// the trackers.
			reloadCacheThread.InitiateOutOfTurnCheck();
		}

		static void Initializer_ServiceShuttingDown(object sender, EventArgs eventArgs)
		{
			ExchangeConfigurationCache instanceToDispose = instance;
			if (instanceToDispose != null)
			{
				instanceToDispose.Dispose();
			}
		}

		void OnChange(ExchangeConfigurationChangeArgs args)
		{
			EventHandler<ExchangeConfigurationChangeArgs> handler = Change;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		class ReloadCacheThread
		{
			const int StoppingWaitInterval = 60000; // milliseconds = 1 minute
			readonly System.Threading.Thread thread;
			readonly TimeSpan checkModificationsInterval;
			readonly ExchangeConfigurationCache parentCache;
			readonly IExchangeConfigurationBuilder configurationBuilder;
			readonly object syncRoot = new object();
			readonly System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
			bool stopped;
			bool outOfTurnCheckInitiated;

			public ReloadCacheThread(TimeSpan checkModificationsInterval, IExchangeConfigurationBuilder configurationBuilder, ExchangeConfigurationCache parentCache)
			{
				this.checkModificationsInterval = checkModificationsInterval;
				this.configurationBuilder = configurationBuilder;
				this.parentCache = parentCache;
				// Starting with the flag set makes the first loop iteration build at once instead
				// of waiting an interval.
				outOfTurnCheckInitiated = true;
				thread = new System.Threading.Thread(Run);
				thread.IsBackground = true;
				thread.Priority = ThreadPriority.Normal;
				thread.Start();
			}

			public void InitiateOutOfTurnCheck()
			{
				lock (syncRoot)
				{
					outOfTurnCheckInitiated = true;
					Monitor.Pulse(syncRoot);
				}
			}

			/// <summary>
			/// Cancellation comes first so Run sees it after its wait; the pulse wakes a waiting
			/// Run, and the bounded wait returns when Run's finally block pulses or after one
			/// minute at most.
			/// </summary>
			public void Stop()
			{
				cts.Cancel();

				lock (syncRoot)
				{
					Monitor.Pulse(syncRoot);
					Monitor.Wait(syncRoot, StoppingWaitInterval);

					// we do not throw anything if `stopped' == false,
					// because exceptions thrown in Main destructor there are just ignored
				}
			}

			void Run()
			{
				System.Threading.CancellationToken token = cts.Token;
				try
				{
					while (true)
					{
						lock (syncRoot)
						{
							if (token.IsCancellationRequested)
							{
								break;
							}

							// A pending out-of-turn check skips the wait; otherwise the loop
							// sleeps until the interval passes or a pulse arrives.
							if (!outOfTurnCheckInitiated)
							{
								Monitor.Wait(syncRoot, checkModificationsInterval);
							}

							if (token.IsCancellationRequested)
							{
								break;
							}
						}

						// Runs outside syncRoot, so InitiateOutOfTurnCheck and Stop are not
						// blocked during a long build.
						CheckModifications(token);
					}
				}
				catch (OperationCanceledException)
				{
					// ignore
				}
				catch (Exception)
				{
				}
				finally
				{
					// Reached however the loop ends, so Stop's wait ends as soon as the thread
					// exits.
					lock (syncRoot)
					{
						stopped = true;
						Monitor.PulseAll(syncRoot);
					}
				}
			}

			/// <summary>
			/// A failed check or build is logged and the previous result stays; the loop continues
			/// and tries again on the next pass.
			/// </summary>
			void CheckModifications(System.Threading.CancellationToken cancellationToken)
			{
				try
				{
					if (DetermineIsConfigurationChanged(cancellationToken))
					{
						ReloadExchangeConfiguration(cancellationToken);
					}
				}
				catch (Exception exception)
				{
					Logger.Log(1315, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions() { Exception = exception });
					lock (parentCache.currentResultSyncRoot)
					{
						// Wakes readers waiting for a first result, so they report not ready.
						Monitor.PulseAll(parentCache.currentResultSyncRoot);
					}
				}
			}

			bool DetermineIsConfigurationChanged(System.Threading.CancellationToken cancellationToken)
			{
				lock (syncRoot)
				{
					// The flag is cleared before the build, so a status change arriving during the
					// build causes another rebuild.
					if (outOfTurnCheckInitiated)
					{
						outOfTurnCheckInitiated = false;
						return true;
					}
				}

				BuildExchangeConfigurationResult configurationResult = parentCache.CurrentResult;
				// No result yet, as after a failed first build, counts as changed, so a build is
				// retried every interval.
				if (configurationResult == null)
				{
					return true;
				}

				foreach (IExchangeConfigurationChangesTracker tracker
					in configurationResult.ChangesTrackers)
				{
					cancellationToken.ThrowIfCancellationRequested();

					// Trackers are asked in order and the first one reporting a change ends the
					// loop.
					if (tracker.HasChanged())
					{
						return true;
					}
				}

				return false;
			}

			void ReloadExchangeConfiguration(System.Threading.CancellationToken cancellationToken)
			{
				parentCache.CurrentResult = configurationBuilder.BuildConfiguration(cancellationToken);
			}

		} // ReloadCacheThread

	} // ExchangeConfigurationCache
} // Daldalio.Adaxes.Adsi.Exchange.Configuration
