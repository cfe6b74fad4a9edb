using System;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Defines a request handler for the <see cref="CalculateRecurrencePatternNextRunTimeRequest"/>s.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<CalculateRecurrencePatternNextRunTimeRequest, DateTime>))]
	public class CalculateRecurrencePatternNextRunTimeRequestHandler
		: IRequestHandler<CalculateRecurrencePatternNextRunTimeRequest, DateTime>
	{
		private readonly IRecurrencePatternUtils recurrencePatternUtils;

		/// <summary>
		/// Initializes a new instance of the <see cref="CalculateRecurrencePatternNextRunTimeRequestHandler"/> class.
		/// </summary>
		/// <param name="recurrencePatternUtils">
		/// The object used to calculate recurrence pattern values.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// One or more input parameters are <see langword="null"/>.
		/// </exception>
		public CalculateRecurrencePatternNextRunTimeRequestHandler(IRecurrencePatternUtils recurrencePatternUtils)
		{
			// The calculator is injected and checked once, so Handle can use it without further
			// null checks.
			ExceptionHelper.ThrowIfNull(recurrencePatternUtils, nameof(recurrencePatternUtils));

			this.recurrencePatternUtils = recurrencePatternUtils;
		}

		/// <inheritdoc />
		public Task<DateTime> Handle(CalculateRecurrencePatternNextRunTimeRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			// The calculation is synchronous; the result is wrapped in a completed task rather
			// than awaited, and the cancellation token is not consulted.
			var result = this.recurrencePatternUtils.CalculateNextRunTime(request.UpdateSchedule, request.LastRunTime);

			return Task.FromResult(result);
		}
	}
}
