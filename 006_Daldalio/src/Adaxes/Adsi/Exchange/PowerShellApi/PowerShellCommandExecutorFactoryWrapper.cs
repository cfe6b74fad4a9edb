/*
 * Lends out a shared executor factory tracked by a reference counter: construction takes one
 * reference, executor creation is passed straight to that factory, and disposal gives the
 * reference back.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    internal class PowerShellCommandExecutorFactoryWrapper : IPowerShellCommandExecutorFactory, IDisposable
    {
        private readonly ReferenceCounter<IPowerShellCommandExecutorFactory> counter;
        private IPowerShellCommandExecutorFactory realFactory;

        public PowerShellCommandExecutorFactoryWrapper(ReferenceCounter<IPowerShellCommandExecutorFactory> counter)
        {
            this.counter = counter;
            // The factory returned by AddRef is kept, so CreateExecutor never goes back to the
            // counter.
            realFactory = this.counter.AddRef();
        }

        public IPowerShellCommandExecutor CreateExecutor(PSCommandExecutorParams parameters)
        {
            return realFactory.CreateExecutor(parameters);
        }

        public void Dispose()
        {
            // Once the field is cleared, a later CreateExecutor call throws NullReferenceException
            // rather than reaching the released factory.
            realFactory = null;
            counter.RemoveRef();
        }
    }
}
