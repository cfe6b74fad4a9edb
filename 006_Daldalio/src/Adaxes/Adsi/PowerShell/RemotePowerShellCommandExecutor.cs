/*
 * Executor for remote runspace pools. It retries a command once on a fresh pool when the cached
 * pool fails with a broken-pool or transport error, and records every execution in a trace record
 * written through the base Tracer. PrepareExceptionMessage is a helper for subclasses that strips
 * the troubleshooting-help sentence from remoting transport errors.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Management.Automation.Remoting;
    using System.Management.Automation.Runspaces;

    using Daldalio.Adaxes.Utils.Tracing;

    internal abstract class RemotePowerShellCommandExecutor : PowerShellCommandExecutor
    {
        /// <summary>
        /// 180000 ms is three minutes.
        /// </summary>
        protected const int RunspaceOpenTimeoutMs = 180000;

        protected RemotePowerShellCommandExecutor(ITracer tracer)
            : base(tracer)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception always rethrown.")]
        public override void Execute(IPowerShellCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Collects the outcome; it is written in the finally whether execution succeeded or
            // threw.
            var tracer = new TraceRecord(command);

            try
            {
                try
                {
                    using (var poolWrapper = CreateRunspacePoolWrapper())
                    {
                        try
                        {
                            poolWrapper.Execute(command);
                            tracer.SetSuccessResult();
                            // The early return still runs the finally that writes the trace.
                            return;
                        }
                        catch (InvalidRunspacePoolStateException)
                        {
                        }
                        catch (PSRemotingTransportException)
                        {
                        }
                    }

                    // Reached only when the first attempt failed with a broken-pool or transport
                    // error. The cached pool is dropped and the command runs once more on a new
                    // pool. An exception while creating the first wrapper, any other exception
                    // type, or a failure on the retry goes to the outer catch instead.
                    ClearCurrentRunspacePool();

                    using (var poolWrapper = CreateRunspacePoolWrapper())
                    {
                        poolWrapper.Execute(command);
                        tracer.SetSuccessResult();
                    }
                }
                catch (Exception ex)
                {
                    // Records the failure, then rethrows the original exception unchanged.
                    tracer.SetResult(ex, false);
                    throw;
                }
            }
            finally
            {
                if (Tracer != null)
                {
                    Tracer.WriteRecord(tracer);
                }
            }
        }

        /// <summary>
        /// Removes the sentence that mentions about_Remote_Troubleshooting, cutting from just after
        /// the preceding '.' through the next '.'. For "Connecting failed. See
        /// about_Remote_Troubleshooting. Retry." the result is "Connecting failed. Retry." The
        /// returned exception is new and carries only the message and the inner exception.
        /// </summary>
        protected static PSRemotingTransportException PrepareExceptionMessage(PSRemotingTransportException origException)
        {
            var message = origException.Message;
            var pos = message.IndexOf("about_Remote_Troubleshooting", StringComparison.Ordinal);
            if (pos <= 0)
            {
                return origException;
            }

            int startPos, endPos;
            for (startPos = pos - 1; startPos >= 0; startPos--)
            {
                if (message[startPos] == '.')
                {
                    startPos++;
                    break;
                }
            }

            // No '.' comes before the keyword, so the sentence can't be delimited and the original
            // exception is returned.
            if (startPos < 0)
            {
                return origException;
            }

            for (endPos = pos + "about_Remote_Troubleshooting".Length; endPos < message.Length; endPos++)
            {
                if (message[endPos] == '.')
                {
                    break;
                }
            }

            var newMessage = message.Substring(0, startPos);
            // When the keyword's sentence ends the message, or no '.' follows the keyword, nothing
            // after it is kept.
            if (endPos < message.Length - 1)
            {
                newMessage += message.Substring(endPos + 1);
            }

            return new PSRemotingTransportException(newMessage, origException.InnerException);
        }
    }
}
