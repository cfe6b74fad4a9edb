/*
 * Executes a PowerShell command in a new runspace pool wrapper for each call, disposes the wrapper
 * afterward and records the outcome in a trace record.
 */
using System;
using System.Management.Automation.Runspaces;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal class LocalPowerShellCommandExecutor : PowerShellCommandExecutor
    {
        public LocalPowerShellCommandExecutor(ITracer tracer)
            : base(tracer)
        {
        }
        
        /// <summary>
        /// The trace record is written in finally, so failures are traced too. A failure is marked
        /// on the record before the exception is rethrown unchanged, and nothing is written when
        /// Tracer is null.
        /// </summary>
        public override void Execute(IPowerShellCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            TraceRecord powerShellTraceRecord = new TraceRecord(command);
            try
            {
                using (RunspacePoolWrapper wrapper = CreateRunspacePoolWrapper())
                {
                    wrapper.Execute(command);
                    powerShellTraceRecord.SetSuccessResult();
                }
            }
            catch (Exception e)
            {
                powerShellTraceRecord.SetResult(e, false);
                throw;
            }
            finally
            {
                if (Tracer != null)
                {
                    Tracer.WriteRecord(powerShellTraceRecord);
                }
            }
        }

        /// <summary>
        /// Supplies a default local runspace pool, which is opened before it is returned.
        /// </summary>
        protected override RunspacePool CreateRunspacePool()
        {
            RunspacePool runspacePool = RunspaceFactory.CreateRunspacePool();
            runspacePool.Open();

            return runspacePool;
        }
    }
}
