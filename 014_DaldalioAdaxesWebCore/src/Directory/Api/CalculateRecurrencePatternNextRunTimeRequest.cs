using System;

using MediatR;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Describes a request to calculate the next run time of the recurrence pattern.
	/// </summary>
	public class CalculateRecurrencePatternNextRunTimeRequest : IRequest<DateTime>
	{
		private readonly RecurrencePatternDto updateSchedule;
		private readonly DateTime? lastRunTime;

		/// <summary>
		/// Initializes a new instance of the <see cref="CalculateRecurrencePatternNextRunTimeRequest"/> class.
		/// </summary>
		/// <param name="updateSchedule">
		/// The parameters of the update schedule.
		/// </param>
		/// <param name="lastRunTime">
		/// The UTC date-time of the last run.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// One or more input parameters are <see langword="null"/>.
		/// </exception>
		public CalculateRecurrencePatternNextRunTimeRequest(
			RecurrencePatternDto updateSchedule,
			DateTime? lastRunTime)
		{
			// The schedule is mandatory; lastRunTime may be null, meaning no previous run is
			// known.
			ExceptionHelper.ThrowIfNull(updateSchedule, nameof(updateSchedule));

			this.updateSchedule = updateSchedule;
			// Both values are fixed at construction and exposed read-only, so the request cannot
			// change after it is sent.
			this.lastRunTime = lastRunTime;
		}

		/// <summary>
		/// Gets the parameters of the update schedule.
		/// </summary>
		public RecurrencePatternDto UpdateSchedule => this.updateSchedule;

		/// <summary>
		/// Gets the UTC date-time of the last run.
		/// </summary>
		public DateTime? LastRunTime => this.lastRunTime;
	}
}
