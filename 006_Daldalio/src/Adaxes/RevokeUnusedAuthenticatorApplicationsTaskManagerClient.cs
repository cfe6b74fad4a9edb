using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes
{
	internal class RevokeUnusedAuthenticatorApplicationsTaskManagerClient : SingleTaskManagerClient
	{
		/// <summary>
		/// The zero span is combined with FirstPollDateTime; the first run time comes from the
		/// weekly schedule.
		/// </summary>
		public RevokeUnusedAuthenticatorApplicationsTaskManagerClient()
			: base(TimeSpan.Zero, TimeSpan.FromMinutes(1))
		{
		}

		#region SingleTaskManagerClient overrides

		/// <summary>
		/// Gets the date and time of the first poll.
		/// If <see cref="DateTime.MinValue"/> then the first poll time should be calculated
		/// (and <see cref="FirstPollTimeSpan"/> specifies the poll offset).
		/// </summary>
		public override DateTime FirstPollDateTime
		{
			get
			{
				DateTime now = DateTime.Now;
				DateTime firstLaunch = CalculateNextLaunchTime(now);
				return firstLaunch;
			}
		}

		protected override ITask CreateTask()
		{
			return new RevokeUnusedAuthenticatorApplicationsTask();
		}

		/// <summary>
		/// Called to calculate when the next poll should occur.
		/// Executed after each task run and should be overriden by the descendant.
		/// </summary>
		/// <returns>The time span to next poll operation.</returns>
		protected override TimeSpan CalculateNextPollTimeSpan()
		{
			DateTime now = DateTime.Now;
			DateTime nextLaunchTime = CalculateNextLaunchTime(now);
			return nextLaunchTime.Subtract(now);
		}

		#endregion

		private static DateTime CalculateNextLaunchTime(DateTime now)
		{
			// Runs every Sunday at 01:00 local time.
			DateTime nextSunday = NextSunday(now);
			DateTime nextLaunchTime = nextSunday.AddHours(1);
			// On a Sunday after 01:00, this Sunday's slot has passed, so the run moves to the next
			// Sunday.
			if (nextLaunchTime < now)
			{
				// if a launch happened earlier today, schedule next launch on next sunday
				nextLaunchTime = nextLaunchTime.AddDays(7);
			}

			return nextLaunchTime;
		}

		private static DateTime NextSunday(DateTime now)
		{
			DateTime today = now.Date;
			// Example: on Wednesday (3), (0 - 3 + 7) % 7 = 4 days. On Sunday the result is 0, so
			// today is returned.
			int daysUntilNextSunday = ((int)DayOfWeek.Sunday - (int)today.DayOfWeek + 7) % 7;
			return today.AddDays(daysUntilNextSunday);
		}
	}
}
