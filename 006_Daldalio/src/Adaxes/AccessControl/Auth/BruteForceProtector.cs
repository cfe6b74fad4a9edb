/*
 * Scales anti-brute-force measures to load: invalid sign-in attempts are counted per minute in a
 * ten-slot ring buffer, and the averaged rate together with the number of registered
 * authenticators picks one of three protection levels. That level supplies the random delay range,
 * the captcha difficulty and the invalid-attempt limit for resetting the captcha. A shared
 * instance is exposed through Instance, and the optional clock argument lets a different time
 * source drive the counter.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;


namespace Daldalio.Adaxes.AccessControl.Auth
{
	internal class BruteForceProtector
	{
		#region Fields

		private static readonly BruteForceProtector instance = new BruteForceProtector();

		private readonly ICurrentDateTime currentDate;
		private readonly AttemptPerMinuteCounter attemptCounter;
		/// <summary>
		/// Seeded from the current millisecond and shared by every Delay call on this instance.
		/// </summary>
		private readonly Random random = new Random(DateTime.Now.Millisecond);

		#endregion

		#region Constructor

		public BruteForceProtector(ICurrentDateTime currentDate = null)
		{
			this.currentDate = currentDate ?? CurrentDateTime.Instance;
			// The counter copies its clock from this instance, so currentDate must be assigned
			// first.
			this.attemptCounter = new AttemptPerMinuteCounter(this, PerMinutesCounterLength);
		}

		#endregion

		#region Public methods

		public static BruteForceProtector Instance => instance;

		public void NotifyInvalidAttempt()
		{
			this.attemptCounter.Increment();
		}

		public int GetResetCaptchaInvalidAttemptsLimit()
		{
			var protectionLevel = this.GetProtectionLevel();
			return protectionLevel.ResetCaptchaInvalidAttemptsLimit;
		}

		/// <summary>
		/// With easier set, EasierDelta is subtracted: at Low, 130 becomes 110; at High, 145
		/// becomes 125.
		/// </summary>
		public byte GetCaptchaDifficulty(bool easier = false)
		{
			var protectionLevel = this.GetProtectionLevel();
			var result = protectionLevel.CaptchaDifficulty;

			if (easier)
			{
				result -= EasierDelta;
			}

			return result;
		}

		/// <summary>
		/// Successful sign-ins always use the Low range. Random.Next excludes its upper bound, so
		/// Low waits 0 to 499 ms and High 1000 to 3999 ms.
		/// </summary>
		public Task Delay(bool forSuccess = false)
		{
			var protectionLevel = forSuccess
				? ProtectionLevel.Low
				: this.GetProtectionLevel();

			return Task.Delay(this.random.Next(protectionLevel.MinDelayMs, protectionLevel.MaxDelayMs));
		}

		#endregion

		/// <summary>
		/// A level is chosen only when both the averaged attempt rate and the authenticator count
		/// are under its thresholds; either one reaching a threshold moves up. Example: 600
		/// attempts/min with 100 authenticators fails Low on attempts and lands on Medium; 100
		/// attempts/min with 1500 authenticators falls through to High.
		/// </summary>
		private ProtectionLevel GetProtectionLevel()
		{
			var sessionCount = AuthenticationManager.Instance.GetRegisteredAuthenticatorsCount();
			var attemptCount = this.attemptCounter.GetValue();

			if (attemptCount < ProtectionLevel.Low.AttemptsCount
				&& sessionCount < ProtectionLevel.Low.ActiveSessionCount)
			{
				return ProtectionLevel.Low;
			}

			if (attemptCount < ProtectionLevel.Medium.AttemptsCount
				&& sessionCount < ProtectionLevel.Medium.ActiveSessionCount)
			{
				return ProtectionLevel.Medium;
			}

			return ProtectionLevel.High;
		}

		#region Constants

		private const int PerMinutesCounterLength = 10;
		private const byte EasierDelta = 20;

		private class ProtectionLevel
		{
			// Attempts/min averaged over the rolling 10-minute window.
			public uint AttemptsCount { get; private init; }
			public static readonly ProtectionLevel Low = new ProtectionLevel
			{
				AttemptsCount = 500, ActiveSessionCount = 200, MinDelayMs = 0, MaxDelayMs = 500,
				CaptchaDifficulty = 130, ResetCaptchaInvalidAttemptsLimit = 3
			};

			public static readonly ProtectionLevel Medium = new ProtectionLevel
			{
				AttemptsCount = 2000, ActiveSessionCount = 1000, MinDelayMs = 500, MaxDelayMs = 2000,
				CaptchaDifficulty = 140, ResetCaptchaInvalidAttemptsLimit = 2
			};

			/// <summary>
			/// High sets no thresholds because GetProtectionLevel never compares against them; it
			/// is the fallback once Low and Medium both fail.
			/// </summary>
			public static readonly ProtectionLevel High = new ProtectionLevel
			{
				MinDelayMs = 1000, MaxDelayMs = 4000, CaptchaDifficulty = 145, ResetCaptchaInvalidAttemptsLimit = 1
			};

			// Active authentication sessions threshold.
			// Use active session count as an indirect indicator of brute-force pressure.
			public int ActiveSessionCount { get; private init; }

			public int MinDelayMs { get; private init; }
			public int MaxDelayMs { get; private init; }
			public byte CaptchaDifficulty { get; private init; }

			public int ResetCaptchaInvalidAttemptsLimit { get; protected init; }
		}
		#endregion

		/// <summary>
		/// Slots are indexed by whole minutes since construction modulo length, and each slot
		/// records which minute it holds, so a slot left over from an earlier lap is recognized as
		/// stale.
		/// </summary>
		private class AttemptPerMinuteCounter
		{
			private readonly ICurrentDateTime currentDate;

			public AttemptPerMinuteCounter(BruteForceProtector owner, int length)
			{
				this.currentDate = owner.currentDate;
				this.startTime = this.currentDate.GetNow();
				this.length = length;
				this.data = new AttemptPerMinuteCounterItem[length];
			}

			public void Increment()
			{
				var minute = this.GetCurrentMinute();
				var index = minute % this.length;

				// The array itself is the lock shared by Increment and GetValue.
				lock (this.data)
				{
					var data = this.data[index];
					// The slot holds an earlier minute that mapped to the same index, so it
					// restarts at 1 instead of adding to the old count.
					if (data.Minute != minute)
					{
						this.data[index] = new AttemptPerMinuteCounterItem(minute, 1);
						return;
					}

					this.data[index] = new AttemptPerMinuteCounterItem(minute, data.Count + 1);
				}
			}

			/// <summary>
			/// Averages only over recent minutes that actually had attempts: at minute 12 with 30
			/// attempts in minute 12 and 10 in minute 10, a total of 40 over 2 minutes gives 20,
			/// not 4.
			/// </summary>
			public uint GetValue()
			{
				long countTotal = 0;
				var count = 0;

				var minute = this.GetCurrentMinute();

				lock (this.data)
				{
					for (var i = 0; i < this.length; i++)
					{
						var sourceMinute = minute - i;
						// Shortly after construction fewer minutes exist: at minute 3 only minutes
						// 3 down to 0 are checked.
						if (sourceMinute < 0)
						{
							break;
						}

						var index = sourceMinute % this.length;
						var data = this.data[index];
						if (data.Minute == sourceMinute)
						{
							countTotal += data.Count;
							count++;
						}
					}
				}

				if (count == 0 || countTotal == 0)
				{
					return 0;
				}

				return (uint) (countTotal / count);
			}

			private int GetCurrentMinute()
			{
				// Truncates elapsed time to whole minutes since the counter was created.
				return (int) (this.currentDate.GetNow() - this.startTime).TotalMinutes;
			}

			private readonly DateTime startTime;
			private readonly int length;
			private readonly AttemptPerMinuteCounterItem[] data;

			private readonly struct AttemptPerMinuteCounterItem
			{
				public readonly int Minute;
				public readonly uint Count;

				public AttemptPerMinuteCounterItem(int minute, uint count)
				{
					this.Minute = minute;
					this.Count = count;
				}
			}
		}
	}
}
