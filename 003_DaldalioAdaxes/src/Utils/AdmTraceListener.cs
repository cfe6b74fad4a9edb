using System;
using System.Diagnostics;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// The trace listener that breaks into an attached debugger on failed assertions.
    /// </summary>
    public class AdmTraceListener : TraceListener
    {
        /// <summary>
        /// Breaks into the attached debugger; otherwise, composes the message, its detailed message and the stack trace.
        /// </summary>
        /// <param name="message">Message to output.</param>
        /// <param name="detailMessage">Detailed message to output.</param>
        public override void Fail(string message, string detailMessage)
        {
            ExceptionHelper.ThrowIfNull(message, "message");
                                                  
            // With a debugger attached it breaks and returns, and nothing is composed.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
                return;
            }

            string stackTrace;
            // Stack trace capture failures are swallowed, and the message is built without a
            // trace.
            try
            {
                stackTrace = new StackTrace(true).ToString();
            }
            catch { stackTrace = ""; }
            // Capacity covers both parts, the stack trace and up to two newlines, so the builder
            // need not grow.
            var msg = new StringBuilder(message.Length + (detailMessage?.Length ?? 0) + stackTrace.Length + (Environment.NewLine.Length * 2));
            msg.Append(message);
            if (!string.IsNullOrEmpty(detailMessage))
            {
                msg.Append(Environment.NewLine);
                msg.Append(detailMessage);
            }
            if (!string.IsNullOrEmpty(stackTrace))
            {
                msg.Append(Environment.NewLine);
                msg.Append(stackTrace);
            }
        }

        /// <summary>
        /// Ignores the message.
        /// </summary>
        /// <param name="message">Message to output.</param>
        public override void Write(string message)
        {
        }

        /// <summary>
        /// Ignores the message.
        /// </summary>
        /// <param name="message">Message to output.</param>
        public override void WriteLine(string message)
        {
        }
    }
}
