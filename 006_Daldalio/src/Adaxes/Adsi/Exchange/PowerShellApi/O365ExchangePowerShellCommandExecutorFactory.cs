/*
 * Provides a process-wide factory that creates Exchange Online executors and plugs tenant-specific
 * identity and credential checks into the shared executor factory base. The singleton is built
 * lazily under a double-checked lock. Callers get either the shared instance or a new wrapper over
 * a reference counter that holds it, and service shutdown disposes that counter. Executors are
 * keyed only by the tenant's DN. Each executor's reference counter stores a hash of the credential
 * it was created with, and IsSuitable compares that hash against the tenant's current credential.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    // DevNote: This class also can be created standalone, without singleton wrapper.
    // To allow this, we need to remove singleton part of the class and remove all of the singleton dependency (i.e. usage)
    // from outside of the class.
    // Currently that feature is not necessary, so omit it. 

    class O365ExchangePowerShellCommandExecutorFactory : PowerShellCommandExecutorFactoryBase
    {
        /// <summary>
        /// This field is assigned only after singletonCounter has been set, so a non-null value
        /// means both fields are ready.
        /// </summary>
        private static IPowerShellCommandExecutorFactory singleton;
        /// <summary>
        /// All wrappers from CreateSingletonWrapper share this one counter, and it is disposed on
        /// service shutdown.
        /// </summary>
        private static ReferenceCounter<IPowerShellCommandExecutorFactory> singletonCounter;

        [ExcludeFromCodeCoverage] // DevNote: just ignore code interruption here
        private O365ExchangePowerShellCommandExecutorFactory()
        {
        }

        /// <summary>
        /// Builds a separate instance with its own cleanup interval and idle timeout, outside the
        /// singleton.
        /// </summary>
        internal O365ExchangePowerShellCommandExecutorFactory(TimeSpan cleanupIdlExecutorsInterval, TimeSpan cleanupIdleExecutorsTimeout)
            : base(cleanupIdlExecutorsInterval, cleanupIdleExecutorsTimeout)
        {
        }

        public static IPowerShellCommandExecutorFactory Singleton
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Do not need a static constructor")]
            get
            {
                EnsureSingletonInitialized();
                return singleton;
            }
        }

        #region Overridden methods

        protected override PowerShellCommandExecutorFactoryBase.ExecutorIdentifier CreateIdentifier(
                                 ExchangeOrganization exchangeOrganization, NetworkCredential credential)
        {
            // The credential is left out of the key, so two requests for the same tenant DN with
            // different credentials map to the same identifier. Credential changes are detected
            // through the counter's stored hash instead.
            return new O365ExecutorIdentifier(exchangeOrganization.DN);
        }

        protected override ExecutorReferenceCounter CreateExecutorReferenceCounter(
                               PowerShell.IPowerShellCommandExecutor realExecutor, ExchangeOrganization exchangeOrganization, NetworkCredential credential)
        {
            // Only a hash of the credential is kept with the executor, not the credential itself.
            int credentialHashCode = GetCredentialHashCode(credential);
            return new O365ExecutorReferenceCounter(realExecutor, credentialHashCode);
        }

        protected override PowerShell.IPowerShellCommandExecutor CreateExecutorCore(ExchangeOrganization exchangeOrganization, NetworkCredential credential)
        {
            return new O365ExchangePowerShellCommandExecutor(credential, ExchangePowerShellTracerFactory.GetInstance());
        }
              
        #endregion

        #region IPowerShellCommandExecutorFactory implementation

        /// <summary>
        /// Each call returns a new wrapper, but every wrapper shares the same singletonCounter.
        /// </summary>
        public static IPowerShellCommandExecutorFactory CreateSingletonWrapper()
        {
            EnsureSingletonInitialized();
            return new PowerShellCommandExecutorFactoryWrapper(singletonCounter);
        }

        #endregion

        #region Static helpers

        private static int GetCredentialHashCode(NetworkCredential credential)
        {
            // The user name is hashed case-insensitively and the password case-sensitively.
            // Because * binds tighter than ^, this is (userHash * 397) XOR passwordHash, so
            // "Admin" and "admin" with the same password give the same value.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(credential.UserName) * 397 ^ 
                   (credential.Password.GetHashCode());
        }

        private static void EnsureSingletonInitialized()
        {
            // This unlocked check is the fast path once the singleton exists.
            if (singleton == null)
            {
                lock (singletonSyncRoot)
                {
                    // The re-check inside the lock makes sure only one thread builds the factory
                    // and subscribes to shutdown.
                    if (singleton == null)
                    {
                        var executorFactory = new O365ExchangePowerShellCommandExecutorFactory();         
                        
                        var counter = new ReferenceCounter<IPowerShellCommandExecutorFactory>(executorFactory);
                        singletonCounter = counter;
                        // The barrier keeps the singletonCounter write ordered before the
                        // singleton write. A thread that sees a non-null singleton without taking
                        // the lock can then safely use singletonCounter in CreateSingletonWrapper.
                        Thread.MemoryBarrier();
                        
                        singleton = executorFactory;    // now executor ready to use
                        // The subscription sits inside the locked, once-only block, so the handler
                        // is attached a single time.
                        Initializer.ServiceShutDown += new EventHandler(Initializer_ServiceShutDown);
                    }
                }
            }
        }

        // DevNote: subscription for ServiceShutDown event excluded from coverage, because it is impossible
        // to be fired before any unit test (VS or NCover test runner) completion, so ignore it
        [ExcludeFromCodeCoverage]
        private static void Initializer_ServiceShutDown(object sender, EventArgs eventArgs)
        {
            // Disposes the shared counter; the singleton field itself is not cleared.
            singletonCounter.Dispose();
        }

        #endregion

        private sealed class O365ExecutorIdentifier : ExecutorIdentifier
        {
            private Ldap.DN tenantDN;

            public O365ExecutorIdentifier(Ldap.DN tenantDN)
            {
                this.tenantDN = tenantDN;
            }

            protected override bool Equals(ExecutorIdentifier executorIdentifier)
            {
                // The cast throws InvalidCastException if this is compared with an identifier of
                // another type.
                var identifier = (O365ExecutorIdentifier)executorIdentifier;            
                return tenantDN.Equals(identifier.tenantDN);
            }

            protected override int GetHashCodeCore()
            {
                return tenantDN.GetHashCode();
            }
        }

        private sealed class O365ExecutorReferenceCounter : ExecutorReferenceCounter
        {
            int credentialHashCode;

            public O365ExecutorReferenceCounter(IPowerShellCommandExecutor targetObject, int credentialHashCode)
                : base(targetObject)
            {
                this.credentialHashCode = credentialHashCode;
            }

            /// <summary>
            /// Throws ArgumentException when the tenant has no credential. Otherwise it returns
            /// true only when the tenant's current credential hashes to the stored value, so a
            /// changed password gives false.
            /// </summary>
            public override bool IsSuitable(ExchangeOrganization exchangeOrganization)
            {
                var o365 = (O365ExchangeOrganization)exchangeOrganization;
                if (o365.Tenant.Credential == null)
                {
                    throw new ArgumentException(Resources.Office365Strings.ErrorNoCredentialForTenant);
                }

                int currentCredentialHashCode = GetCredentialHashCode(o365.Tenant.Credential);
                return credentialHashCode == currentCredentialHashCode;
            }
        }

        /// <summary>
        /// As a static field initializer, this object exists before any static method can lock on
        /// it.
        /// </summary>
        private static readonly object singletonSyncRoot = new object();
    }
}
