/*
 * Runs a callback once after a delay, or repeatedly with each run starting one interval after the
 * previous run ends, so runs never overlap; disposing the returned handle stops it.
 */
using System;
using System.Threading;

using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Creates timers that run a callback after the specified interval, optionally repeating it.
	/// </summary>
	internal class TimerFactory : ITimerFactory
	{
		public TimerFactory()
		{
		}

		public IDisposable Create(Action callback, TimeSpan interval, bool single = false)
		{
			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}

			return new TimerItem(callback, interval, single);
		}

		#region Private nested types

		private class TimerItem : IDisposable
		{
			private Timer timer;
			private readonly Action callback;
			private readonly TimeSpan interval;
			private readonly bool single;
			private readonly object timerSyncRoot = new object();

			public TimerItem(Action callback, TimeSpan interval, bool single)
			{
				this.callback = callback;
				this.interval = interval;
				this.single = single;
				// A zero period makes the timer fire only once; repeats come only from the re-arm
				// in TimerCallback.
				this.timer = new Timer(TimerCallback, null, this.interval, TimeSpan.Zero);
			}

			public void Dispose()
			{
				lock (timerSyncRoot)
				{
					// Nulling the field under the re-arm's lock stops a callback already running
					// from restarting a disposed timer.
					timer?.Dispose();
					timer = null;
				}
			}

			private void TimerCallback(object state)
			{
				try
				{
					try
					{
						callback.Invoke();
					}
					finally
					{
						// This re-arm runs even when the callback throws; the exception is then
						// logged instead of escaping the timer thread.
						lock (timerSyncRoot)
						{
							if (!single)
							{
								timer?.Change(interval, TimeSpan.Zero);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Log(99, new LogMessageOptions() { Exception = ex }, (object)null);
				}
			}
		}

		#endregion Private nested types
	}
}
