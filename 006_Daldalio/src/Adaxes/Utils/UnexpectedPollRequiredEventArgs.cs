/*
 * Carries the delay a client requests for an early poll; the receiving ClientInfo reschedules that
 * client's next poll by it.
 */
using System;

namespace Daldalio.Adaxes.Utils
{
	public class UnexpectedPollRequiredEventArgs : EventArgs
	{
		private readonly TimeSpan delayPollTimeSpan;

		public UnexpectedPollRequiredEventArgs(TimeSpan delayPollTimeSpan)
		{
			this.delayPollTimeSpan = delayPollTimeSpan;
		}

		public TimeSpan DelayPollTimeSpan => this.delayPollTimeSpan;
	}
}
