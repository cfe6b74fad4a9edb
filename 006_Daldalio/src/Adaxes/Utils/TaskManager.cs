/*
 * Runs tasks in the background for registered clients, each polled on its own one-shot timer. Each
 * client registered through the shared Instance is wrapped in a ClientInfo. Its timer asks the
 * client for due tasks and starts each one on a dedicated thread, on the thread pool or as an
 * async Task, then reports completion back through NotifyTaskIsExecuted. The client also returns
 * the delay to its next poll, and the timer is re-armed with it. PeriodicalTaskClient runs one
 * instance at a time and spaces runs by the interval plus the last run's duration;
 * SingleTaskExecutionClient unregisters itself once its task completes. Unregistering a client or
 * disposing the manager disposes its ClientInfo, which stops the timer, calls Abort on running
 * tasks and waits for them to leave.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Properties;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils
{
	public sealed class TaskManager : IDisposable, ITaskManager
	{
		private static readonly object instanceSyncRoot = new();
		private static TaskManager? instance;
		/// <summary>
		/// Set to 1 only through Interlocked, so Dispose runs its body once and other threads read
		/// the flag without taking a lock.
		/// </summary>
		private int disposed;
		/// <summary>
		/// Every registration adds its own entry, even for a client already present; all access
		/// goes through lock(clients).
		/// </summary>
		private readonly List<ClientInfo> clients = [];

		#region Singleton
		internal TaskManager()
		{
		}

		public static TaskManager Instance
		{
			get
			{
				// The unlocked test skips the lock once the instance exists, and ??= inside the
				// lock stops a thread that waited on it from creating a second manager.
				if (instance is null)
				{
					lock (instanceSyncRoot)
					{
						instance ??= new TaskManager();
					}
				}
				return instance;
			}
		}
		#endregion

		#region Disposable members
		public void Dispose()
		{
			// Exchange returns the old value, so only the first caller sees 0 and proceeds; later
			// calls return at once.
			if (Interlocked.Exchange(ref disposed, 1) != 0)
			{
				return;
			}

			lock (clients)
			{
				foreach (ClientInfo clientInfo in clients)
				{
					// A failing client is logged and skipped so the remaining clients are still
					// disposed.
					try
					{
						clientInfo.Dispose();
					}
					catch (Exception e)
					{
						Logger.Log(2620, clientInfo.Client,
							new LogMessageOptions
							{
								Exception = e
							});
					}
				}
				clients.Clear();
			}
		}

		private bool Disposed
		{
			get => Interlocked.CompareExchange(ref disposed, 0, 0) != 0;
		}
		#endregion

		#region ITaskManager Members
		public void RegisterClient(ITaskManagerClient client)
		{
			if (client is null)
			{
				throw new ArgumentNullException(nameof(client));
			}

			// Registering after disposal throws, whereas both unregister methods simply return
			// once the manager is disposed.
			ExceptionHelper.ThrowIfObjectDisposed(Disposed, GetType());

			lock (clients)
			{
				var clientInfo = new ClientInfo(client);
				clients.Add(clientInfo);
			}
		}

		public void UnregisterClient(ITaskManagerClient client)
		{
			if (client is null)
			{
				throw new ArgumentNullException(nameof(client));
			}

			if (Disposed)
			{
				return;
			}

			ClientInfo? foundClientInfo = null;

			try
			{
				lock (clients)
				{
					// Only the first entry holding the same client reference is removed, so a
					// client registered twice needs two calls; an unknown client is ignored.
					for (int i = 0; i < clients.Count; i++)
					{
						if (ReferenceEquals(clients[i].Client, client))
						{
							foundClientInfo = clients[i];
							clients.RemoveAt(i);
							break;
						}
					}
				}
			}
			finally
			{
				// Disposal runs after the lock is released, so other threads can use the clients
				// list while ClientInfo.Dispose waits for its timer and running tasks.
				foundClientInfo?.Dispose();
			}
		}

		public void RegisterPeriodicalTask(ITask task, TimeSpan periodInterval)
		{
			if (task is null)
			{
				throw new ArgumentNullException(nameof(task));
			}

			ExceptionHelper.ThrowIfObjectDisposed(Disposed, GetType());

			var client = new PeriodicalTaskClient(task, periodInterval);
			RegisterClient(client);
		}

		public void UnregisterPeriodicalTask(ITask task)
		{
			if (task is null)
			{
				throw new ArgumentNullException(nameof(task));
			}

			if (Disposed)
			{
				return;
			}

			ITaskManagerClient? foundClient = null;
			lock (clients)
			{
				foreach (ClientInfo clientInfo in clients)
				{
					if (clientInfo.Client is PeriodicalTaskClient client
						&& ReferenceEquals(client.PeriodicalTask, task))
					{
						foundClient = client;
						break;
					}
				}
			}
			if (foundClient != null)
			{
				UnregisterClient(foundClient);
			}
		}

		public void ExecuteTaskAsync(ITask task)
		{
			ExecuteTaskAsync(task, TimeSpan.Zero);
		}

		public void ExecuteTaskAsync(ITask task, Action? callback)
		{
			ExecuteTaskAsync(task, TimeSpan.Zero, callback);
		}

		public void ExecuteTaskAsync(ITask task, TimeSpan delayTimespan)
		{
			ExecuteTaskAsync(task, delayTimespan, null);
		}

		/// <summary>
		/// The shorter overloads pass zero delay and a null callback; each call registers a new
		/// one-shot client, so a task passed twice runs twice.
		/// </summary>
		public void ExecuteTaskAsync(ITask task, TimeSpan delayTimespan, Action? callback)
		{
			if (task is null)
			{
				throw new ArgumentNullException(nameof(task));
			}

			ExceptionHelper.ThrowIfObjectDisposed(Disposed, GetType());

			var client = new SingleTaskExecutionClient(task, this, delayTimespan, callback);
			RegisterClient(client);
		}
		#endregion

		#region ClientInfo class
		private sealed class ClientInfo : IDisposable
		{
			private delegate void TaskIsExecutedCallback(ITask task);

			/// <summary>
			/// Used as the next poll delay when polling throws before the client supplies one.
			/// </summary>
			private static readonly TimeSpan repeatExecuteTaskIfFailedInterval = TimeSpan.FromMinutes(1);

			private readonly ITaskManagerClient client;
			private Timer? timer;
			private readonly HashSet<TaskExecuter> runningTaskExecuters;
			private readonly object timerSyncRoot = new();
			/// <summary>
			/// Earliest time a timer callback may fetch tasks; MinValue lets the first callback
			/// proceed.
			/// </summary>
			private DateTime notBeforeTime = DateTime.MinValue;
			private const int disposeTimerWaitInterval = 1000;

			public ClientInfo(ITaskManagerClient client)
			{
				this.client = client;
				this.client.UnexpectedPollRequired += Client_UnexpectedPollRequired;

				this.runningTaskExecuters = [];

				DateTime nowTime = DateTime.Now;
				DateTime firstPollTime = client.FirstPollDateTime;
				// The due time is rounded up: a first poll 1500.2 ms ahead gives 1501 ms, and a
				// time already past gives 0, so it fires at once. The Timeout.Infinite period
				// makes the timer one-shot; SetPollInterval re-arms it after each poll.
				int dueTimeInMilliseconds = firstPollTime < nowTime
					? 0
					: (int)Math.Ceiling(firstPollTime.Subtract(nowTime).TotalMilliseconds);
				this.timer = new Timer(OnTimerCallback, null, dueTimeInMilliseconds, Timeout.Infinite);
			}

			private void Client_UnexpectedPollRequired(object? sender, UnexpectedPollRequiredEventArgs e)
			{
				SetPollInterval(e.DelayPollTimeSpan);
			}

			public void Dispose()
			{
				this.client.UnexpectedPollRequired -= Client_UnexpectedPollRequired;

				// NOTE: timer.Dispose(WaitHandle) implementation is recommended by Microsoft
				lock (timerSyncRoot)
				{
					bool disposed = false;

					var disposedEvent = new ManualResetEvent(false);
					try
					{
						// Dispose(WaitHandle) signals the event once callbacks have finished;
						// after clearing timer, SetPollInterval no longer re-arms anything.
						timer!.Dispose(disposedEvent);
						disposed = disposedEvent.WaitOne(disposeTimerWaitInterval);
						timer = null;
					}
					finally
					{
						if (disposed)
						{
							disposedEvent.Dispose();
						}
					}
				}

				// NOTE: we have to cancel all tasks that are currently in execution
				lock (runningTaskExecuters)
				{
					// Abort is called on each running task, then Monitor.Wait blocks until
					// RemoveExecuter pulses after the last executer leaves the set.
					if (runningTaskExecuters.Count > 0)
					{
						foreach (TaskExecuter executer in runningTaskExecuters)
						{
							executer.Task.Abort();
						}
						Monitor.Wait(runningTaskExecuters);
					}
				}
			}

			public ITaskManagerClient Client => this.client;

			private void ExecuteTaskAsync(ITask task)
			{
				if (task is null)
				{
					throw new ArgumentNullException(nameof(task));
				}

				// The executer is tracked before it starts so Dispose can abort it; an unsupported
				// ExecutionMode throws from CreateExecuter, and that exception reaches
				// OnTimerCallback.
				var executer = TaskExecuter.CreateExecuter(this, task, OnTaskExecutedCallback);
				lock (runningTaskExecuters)
				{
					runningTaskExecuters.Add(executer);
				}
				try
				{
					executer.ExecuteAsync();
				}
				catch (Exception e)
				{
					// When starting fails, the client is still notified, so a PeriodicalTaskClient
					// clears its running mark and can run the task again.
					RemoveExecuter(executer);
					Logger.Log(2619, task,
						new LogMessageOptions
						{
							Exception = e
						});
					OnTaskExecutedCallback(task);
				}
			}

			private void RemoveExecuter(TaskExecuter taskExecuter)
			{
				lock (runningTaskExecuters)
				{
					runningTaskExecuters.Remove(taskExecuter);
					if (runningTaskExecuters.Count == 0)
					{
						Monitor.Pulse(runningTaskExecuters);
					}
				}
			}

			private void OnTimerCallback(object? state)
			{
				TimeSpan timeToNextPoll = repeatExecuteTaskIfFailedInterval;

				try
				{
					// A callback firing before notBeforeTime, for example after an unexpected poll
					// moved the schedule, only re-arms the timer for the time left and fetches
					// nothing.
					TimeSpan delay = TimeLeftToNextPoll();
					if (delay > TimeSpan.Zero)
					{
						timeToNextPoll = delay;
						return;
					}

					IList<ITask> tasks = client.GetTasksForExecuting(out timeToNextPoll);
					for (int i = 0; i < tasks.Count; i++)
					{
						ITask task = tasks[i];
						ExecuteTaskAsync(task);
					}
				}
				catch (Exception e)
				{
					Logger.Log(2618, client,
						new LogMessageOptions
						{
							Exception = e
						});
				}
				finally
				{
					// Runs on every path, so the timer is re-armed unless disposed; a negative
					// interval such as SingleTaskExecutionClient's -1 ms stops it.
					SetPollInterval(timeToNextPoll);
				}
			}

			private void OnTaskExecutedCallback(ITask task)
			{
				client.NotifyTaskIsExecuted(task);
			}

			private void SetPollInterval(TimeSpan interval)
			{
				lock (timerSyncRoot)
				{
					this.notBeforeTime = DateTime.Now + interval;
					if (this.timer != null)
					{
						this.timer.Change(interval, TimeSpan.FromMilliseconds(-1));
					}
				}
			}

			private TimeSpan TimeLeftToNextPoll()
			{
				lock (timerSyncRoot)
				{
					return notBeforeTime - DateTime.Now;
				}
			}

			private abstract class TaskExecuter
			{
				private readonly ClientInfo clientInfo;
				private readonly ITask task;
				private readonly TaskIsExecutedCallback callback;

				private TaskExecuter(ClientInfo clientInfo, ITask task, TaskIsExecutedCallback callback)
				{
					this.clientInfo = clientInfo;
					this.task = task;
					this.callback = callback;
				}

				public ITask Task => this.task;

				public abstract void ExecuteAsync();

				public static TaskExecuter CreateExecuter(
					ClientInfo clientInfo, ITask task, TaskIsExecutedCallback callback)
				{
					// ITaskAsync takes precedence over ExecutionMode; a mode other than ThreadPool
					// or SeparateThread throws.
					if (task is ITaskAsync asyncTask)
					{
						return new AsyncTaskExecuter(clientInfo, asyncTask, callback);
					}

					switch (task.ExecutionMode)
					{
						case TaskExecutionMode.ThreadPool:
							return new ThreadPoolTaskExecuter(clientInfo, task, callback);

						case TaskExecutionMode.SeparateThread:
							return new SeparateThreadTaskExecuter(clientInfo, task, callback);

						default:
							throw new ArgumentOutOfRangeException(nameof(task));
					}
				}

				/// <summary>
				/// The executer leaves the set before the callback, so a callback that unregisters
				/// its client finds nothing left for Dispose to wait on. Execute failures are
				/// logged and the callback still runs.
				/// </summary>
				private void ExecuteTask()
				{
					try
					{
						try
						{
							task.Execute();
						}
						finally
						{
							clientInfo.RemoveExecuter(this);
						}
					}
					catch (Exception e)
					{
						Logger.Log(2619, task,
							new LogMessageOptions
							{
								Exception = e
							});
					}
					finally
					{
						callback?.Invoke(task);
					}
				}

				private sealed class SeparateThreadTaskExecuter : TaskExecuter
				{
					public SeparateThreadTaskExecuter(
						ClientInfo clientInfo, ITask task, TaskIsExecutedCallback callback)
						: base(clientInfo, task, callback)
					{
					}

					public override void ExecuteAsync()
					{
						// A background thread does not keep the process alive.
						Thread thread = new(ExecuteTask)
						{
							IsBackground = true,
							Priority = ThreadPriority.Lowest,
						};
						thread.Start();
					}
				}

				private sealed class ThreadPoolTaskExecuter : TaskExecuter
				{
					public ThreadPoolTaskExecuter(
						ClientInfo clientInfo, ITask task, TaskIsExecutedCallback callback)
						: base(clientInfo, task, callback)
					{
					}

					public override void ExecuteAsync()
					{
						ThreadPool.QueueUserWorkItem(o => ExecuteTask());
					}
				}

				private sealed class AsyncTaskExecuter : TaskExecuter
				{
					public AsyncTaskExecuter(
						ClientInfo clientInfo, ITaskAsync task, TaskIsExecutedCallback callback)
						: base(clientInfo, task, callback)
					{
					}

					public override void ExecuteAsync()
					{
						ITaskAsync asyncTask = (ITaskAsync)Task;
						// ExecuteAsync is called on the caller's thread, so a synchronous throw
						// reaches ClientInfo's catch; the continuation logs only faulted tasks and
						// invokes the callback for canceled ones too.
						asyncTask.ExecuteAsync().ContinueWith(
							prevTask =>
							{
								clientInfo.RemoveExecuter(this);

								if (prevTask.IsFaulted && prevTask.Exception is not null)
								{
									Logger.Log(2619, task,
										new LogMessageOptions
										{
											Exception = prevTask.Exception.GetBaseException()
										});
								}

								callback?.Invoke(asyncTask);
							},
							TaskScheduler.Default);
					}
				}
			}
		}
		#endregion

		#region PeriodicalTaskClient class
		private sealed class PeriodicalTaskClient : TaskManagerClient
		{
			private readonly ITask periodicalTask;
			private readonly TimeSpan periodInterval;
			private readonly object syncRoot = new();
			private readonly DateTime firstPollDateTime;
			/// <summary>
			/// Non-null while a run is in progress: set when the task is handed out, cleared when
			/// its completion is reported.
			/// </summary>
			private DateTime? taskStartTime;
			private TimeSpan lastTaskExecutionDuration;

			public PeriodicalTaskClient(ITask periodicalTask, TimeSpan periodInterval)
			{
				this.periodicalTask = periodicalTask;
				this.periodInterval = periodInterval;
				this.firstPollDateTime = DateTime.Now.Add(periodInterval);
			}

			public override DateTime FirstPollDateTime => this.firstPollDateTime;

			public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
			{
				lock (syncRoot)
				{
					// Next poll is the interval plus the last run's duration: 10 min with a 2 min
					// last run gives 12 min; before any run the duration is zero.
					nextPollTimeSpan = CalculateNextPollTimeStamp();

					// NOTE: wait until task is completed
					if (this.taskStartTime != null)
					{
						return [];
					}

					this.taskStartTime = DateTime.Now;
					return [this.periodicalTask];
				}
			}

			public override void NotifyTaskIsExecuted(ITask task)
			{
				if (!ReferenceEquals(this.periodicalTask, task))
				{
					return;
				}

				lock (syncRoot)
				{
					if (taskStartTime == null)
					{
						return;
					}

					DateTime lastExecutionTime = DateTime.Now;
					// A start time in the future means the clock moved back during the run; the
					// mark is cleared and the previous duration kept.
					if (taskStartTime > lastExecutionTime)
					{
						taskStartTime = null;
						return;
					}

					this.lastTaskExecutionDuration = lastExecutionTime.Subtract(taskStartTime.Value);
					this.taskStartTime = null;
				}
			}

			public ITask PeriodicalTask
			{
				get { return this.periodicalTask; }
			}

			private TimeSpan CalculateNextPollTimeStamp()
			{
				return this.periodInterval.Add(this.lastTaskExecutionDuration);
			}
		}
		#endregion

		#region SingleTaskExecutionClient class
		private sealed class SingleTaskExecutionClient : TaskManagerClient
		{
			private readonly TaskManager taskManager;
			private readonly ITask taskToExecute;
			private readonly TimeSpan delayTimespan;
			private readonly Action? callback;

			public SingleTaskExecutionClient(ITask taskToExecute, TaskManager taskManager, TimeSpan delayTimespan, Action? callback)
			{
				this.taskToExecute = taskToExecute;
				this.taskManager = taskManager;
				this.delayTimespan = delayTimespan;
				this.callback = callback;
			}

			public override DateTime FirstPollDateTime
			{
				// Recomputed on each read; ClientInfo reads it once at registration, so the delay
				// counts from then.
				get { return DateTime.Now.Add(this.delayTimespan); }
			}

			public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
			{
				nextPollTimeSpan = TimeSpan.FromMilliseconds(-1); //InfiniteTimeSpan
				return [this.taskToExecute];
			}

			public override void NotifyTaskIsExecuted(ITask task)
			{
				// auto unregistration
				this.taskManager.UnregisterClient(this);

				// The callback runs after unregistration, and still runs when the manager is
				// already disposed and UnregisterClient returns early.
				this.callback?.Invoke();
			}
		}
		#endregion
	}
}
