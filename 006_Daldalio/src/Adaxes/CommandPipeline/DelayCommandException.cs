using System;

namespace Daldalio.Adaxes.CommandPipeline
{
    /// <summary>
    /// Delays command execution.
    /// </summary>
    /// <remarks>
    /// Pipeline commands can throw this exception if they want to
    /// cancel current command execution and restart it with delay.
    /// </remarks>
    public class DelayCommandException : Exception
    {
        /// <summary>
        /// Carried to the dispatcher, which restarts the command after this interval.
        /// </summary>
        private TimeSpan delay;

        /// <summary>
        /// Constructs a new instance of <see cref="DelayCommandException"/>.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="delay">Sets the time to wait until command execution is retarted.</param>
        public DelayCommandException(string message, TimeSpan delay)
            : base(message)
        {
            this.delay = delay;
        }

        /// <summary>
        /// Gets the delay that command dispatcher should wait until restarting command execution.
        /// </summary>
        public TimeSpan Delay
        {
            get { return delay; }
        }
    }
}
