using System;

namespace Daldalio.Adaxes.Utils;

public interface ITaskManager
{
	/// <summary>
	/// Registers <paramref name="client"/>, so <paramref name="client"/> will be
	/// able to receive requests to execute tasks. If the <paramref name="client"/>
	/// has specified first poll time, it will get the first request forcibly at the
	/// specified time, next requests will be received by normal polling rules.
	/// If it's not specified, the first request will be received after the default
	/// poll interval.
	/// Upon registration, the <paramref name="client"/>'s
	/// <see cref="ITaskManagerClient.UnexpectedPollRequired"/> event is subscribed to.
	/// </summary>
	void RegisterClient(ITaskManagerClient client);

	/// <summary>
	/// Unregisters <paramref name="client"/> and unsubscribes its
	/// <see cref="ITaskManagerClient.UnexpectedPollRequired"/> event.
	/// </summary>
	void UnregisterClient(ITaskManagerClient client);

	/// <summary>
	/// Runs the task repeatedly at the given interval until it is unregistered.
	/// </summary>
	void RegisterPeriodicalTask(ITask task, TimeSpan periodInterval);

	void UnregisterPeriodicalTask(ITask task);

	/// <summary>
	/// Executes a <paramref name="task"/> asynchronously.
	/// </summary>
	void ExecuteTaskAsync(ITask task);

	/// <summary>
	/// Executes a <paramref name="task"/> asynchronously and calls the
	/// specified <paramref name="callback"/> afterwards on a thread
	/// from the thread pool.
	/// </summary>
	void ExecuteTaskAsync(ITask task, Action callback);

	/// <summary>
	/// Executes a <paramref name="task"/> asynchronously after
	/// the specified time delay.
	/// </summary>
	void ExecuteTaskAsync(ITask task, TimeSpan delayTimespan);

	/// <summary>
	/// Executes a <paramref name="task"/> asynchronously after
	/// the specified time delay and calls the specified
	/// <paramref name="callback"/> afterwards on a thread
	/// from the thread pool.
	/// </summary>
	void ExecuteTaskAsync(ITask task, TimeSpan delayTimespan, Action callback);
}
