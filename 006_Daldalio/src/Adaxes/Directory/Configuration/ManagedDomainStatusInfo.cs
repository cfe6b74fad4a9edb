/*
 * Represents a managed domain's state as one of four immutable kinds: operating, waiting for
 * initialization, inactive with an error, and caching. Callers obtain instances through the static
 * factory methods, test them with the Is properties, and call EnsureOperating to turn any
 * non-operating state into an InvalidDomainException. Each kind also converts to the COM status
 * enum and to the model status enum. Equality is by kind, and for the inactive kind also by error
 * text and status, with hash codes built from the kind constants so equal instances hash alike.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal abstract class ManagedDomainStatusInfo
    {
        #region Instances

        /// <summary>
        /// The operating state carries no data, so one shared instance is returned for every call.
        /// </summary>
        private static readonly OperatingStatusInfo operating = new OperatingStatusInfo();
        /// <summary>
        /// Per-kind constants used in hash codes, so instances that Equals treats as equal produce
        /// the same hash.
        /// </summary>
        private const int typeOperating = 1;
        private const int typeWaitingForInit = 2;
        private const int typeInactive = 3;
        private const int typeCaching = 4;

        public static ManagedDomainStatusInfo GetOperating() => operating;

        public static ManagedDomainStatusInfo GetWaitingForInit(string domainName) => new WaitingForInitStatusInfo(domainName);

        public static ManagedDomainStatusInfo GetInactive(Exception error)
        {
            // UnableToConnect is kept for any error that is not a COMException with one of the
            // codes checked below; error must not be null because its Message is read at the end.
            var status = Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.UnableToConnect;
            COMException comError = error as COMException;
            if (comError != null)
            {
                // The HResult is compared with ComHresult.FromWin32 of each code: a match for 1326
                // gives AuthenticationFailed, 8207 or 8250 gives Unavailable, and any other value
                // keeps UnableToConnect.
                if (comError.HResult == ComHresult.FromWin32(1326))
                {
                    status = Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.AuthenticationFailed;
                }
                else if (comError.HResult == ComHresult.FromWin32(8207) || comError.HResult == ComHresult.FromWin32(8250))
                {
                    status = Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.Unavailable;
                }
            }

            return new InactiveStatusInfo(error.Message, status);
        }

        public static ManagedDomainStatusInfo GetInactive(string error, Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus status) => new InactiveStatusInfo(error, status);

        public static ManagedDomainStatusInfo CreateCaching() => new CachingStatusInfo();

        #endregion Instances

        #region Operating

        private class OperatingStatusInfo : ManagedDomainStatusInfo
        {
            public override bool IsOperating => true;

            public override bool IsWaitingForInit => false;

            public override bool IsInactive => false;

            public override string Reason => null;

            /// <summary>
            /// Of the four kinds here, this is the only one that does not throw.
            /// </summary>
            public override void EnsureOperating()
            {
            }

            public override ADM_MANAGEDDOMAINSTATUS_ENUM ToAdmStatusEnum() => ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING;

            public override Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus ToStatusEnum() => Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.Running;

            public override string ToString() => "Operational";

            public override bool Equals(object obj) => obj is OperatingStatusInfo;

            public override int GetHashCode() => typeOperating;
        }

        #endregion Operating

        #region WaitingForInit

        private class WaitingForInitStatusInfo : ManagedDomainStatusInfo
        {
            private readonly string domainName;

            public WaitingForInitStatusInfo(string domainName)
            {
                this.domainName = domainName;
            }

            public override bool IsOperating => false;

            public override bool IsWaitingForInit => true;

            public override bool IsInactive => false;

            public override string Reason => null;

            public override void EnsureOperating()
            {
                // Reports the domain as unregistered, matching ToAdmStatusEnum, while ToStatusEnum
                // maps the same state to Unavailable.
                throw new InvalidDomainException(domainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
            }

            public override ADM_MANAGEDDOMAINSTATUS_ENUM ToAdmStatusEnum() => ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED;

            public override Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus ToStatusEnum() => Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.Unavailable;

            public override string ToString() => "Waiting for initialization";

            /// <summary>
            /// Equality ignores domainName, so waiting instances for different domains compare
            /// equal and share one hash code.
            /// </summary>
            public override bool Equals(object obj) => obj is WaitingForInitStatusInfo;

            public override int GetHashCode() => typeWaitingForInit;
        }

        #endregion WaitingForInit

        #region Inactive

        private class InactiveStatusInfo : ManagedDomainStatusInfo
        {
            private readonly Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus status;
            private readonly string error;

            public InactiveStatusInfo(string error, Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus status)
            {
                this.error = error;
                this.status = status;
            }

            public override bool IsOperating => false;

            public override bool IsWaitingForInit => false;

            public override bool IsInactive => true;

            public override string Reason => error;

            public override void EnsureOperating()
            {
                throw new InvalidDomainException(error);
            }

            public override ADM_MANAGEDDOMAINSTATUS_ENUM ToAdmStatusEnum() => ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE;

            public override Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus ToStatusEnum() => status;

            public override string ToString() => "Inactive (" + error + ")";

            public override bool Equals(object obj)
            {
                if (obj is InactiveStatusInfo other)
                {
                    // Two inactive instances are equal only when both the error text and the
                    // status match; string == compares by value, so two null errors also match.
                    return error == other.error && status == other.status;
                }

                return false;
            }

            public override int GetHashCode() => HashCode.Combine(typeInactive, error.GetHashCode(), status.GetHashCode());
        }

        #endregion Inactive

        #region Caching

        private class CachingStatusInfo : ManagedDomainStatusInfo
        {
            public override bool IsOperating => false;

            public override bool IsWaitingForInit => false;

            /// <summary>
            /// Caching counts as inactive for IsInactive and ToAdmStatusEnum, but unlike
            /// InactiveStatusInfo it has a null Reason and ToStatusEnum returns Caching.
            /// </summary>
            public override bool IsInactive => true;

            public override string Reason => null;

            public override void EnsureOperating()
            {
                throw new InvalidDomainException(DirectoryStrings.ErrorDomainDataIsBeingCached);
            }

            public override ADM_MANAGEDDOMAINSTATUS_ENUM ToAdmStatusEnum() => ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE;

            public override Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus ToStatusEnum() => Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.Caching;

            public override string ToString() => "Caching";

            public override bool Equals(object obj) => obj is CachingStatusInfo;

            public override int GetHashCode() => typeCaching;
        }

        #endregion Caching

        #region Publics

        /// <summary>
        /// Exactly one of IsOperating, IsWaitingForInit and IsInactive is true for each of the four
        /// kinds here.
        /// </summary>
        public abstract bool IsOperating { get; }

        public abstract bool IsWaitingForInit { get; }

        public abstract bool IsInactive { get; }

        /// <summary>
        /// Holds the error text for InactiveStatusInfo and is null for the other kinds.
        /// </summary>
        public abstract string Reason { get; }

        /// <summary>
        /// Returns normally only for the operating state and throws InvalidDomainException
        /// otherwise.
        /// </summary>
        public abstract void EnsureOperating();

        public abstract ADM_MANAGEDDOMAINSTATUS_ENUM ToAdmStatusEnum();

        public abstract Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus ToStatusEnum();

        #endregion Publics

        /// <summary>
        /// Instances are created through the static factory methods above.
        /// </summary>
        protected ManagedDomainStatusInfo()
        {
        }
    }
}
