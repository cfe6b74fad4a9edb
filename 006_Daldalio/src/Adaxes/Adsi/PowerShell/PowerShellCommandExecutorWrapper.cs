/*
 * Lends out a shared IPowerShellCommandExecutor by holding one reference on its ReferenceCounter
 * from construction until Dispose. Execute and Test forward to the real executor and throw
 * ObjectDisposedException once this wrapper is disposed. The counter, not the wrapper, decides
 * when the real executor is released.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;

    using Daldalio.Adaxes.Utils;

    internal class PowerShellCommandExecutorWrapper : IPowerShellCommandExecutor
    {
        private readonly ReferenceCounter<IPowerShellCommandExecutor> executorCounter;
        private IPowerShellCommandExecutor realExecutor;

        public PowerShellCommandExecutorWrapper(ReferenceCounter<IPowerShellCommandExecutor> executorCounter)
        {
            this.executorCounter = executorCounter;
            // AddRef throws if the counter has already released the executor, so a wrapper can't
            // be built over a disposed one.
            realExecutor = this.executorCounter.AddRef();
        }

        public void Execute(IPowerShellCommand command)
        {
            if (realExecutor == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            realExecutor.Execute(command);
        }

        public void Test()
        {
            if (realExecutor == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            realExecutor.Test();
        }

        public void Dispose()
        {
            // Each call removes one reference, so calling Dispose twice decrements twice; dispose
            // each wrapper exactly once.
            realExecutor = null;
            executorCounter.RemoveRef();
        }

        /// <summary>
        /// Null after Dispose.
        /// </summary>
        internal IPowerShellCommandExecutor RealExecutor
        {
            get { return realExecutor; }
        }
    }
}
