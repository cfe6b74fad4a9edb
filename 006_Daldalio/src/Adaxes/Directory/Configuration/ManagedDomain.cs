/*
 * Base for a managed domain, holding its identity (name, SID, GUID, naming context, forest), its
 * credential, its settings and its status. Only the constructors set the fields, so changes go
 * through SetStatus, SetCredential and SetSettings, which return a new object and leave the
 * original as it was. GetConnectionInfo combines GetCredential with the subclass's
 * CreateConnectionInfo to turn the stored credential into connection data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal abstract class ManagedDomain
    {
        private readonly string domainName;
        private readonly Sid sid;
        private readonly Guid guid;
        private readonly string defaultNamingContext;
        private readonly string forestName;
        private readonly DomainCredentialBase credential;
        private readonly ManagedDomainSettings settings;

        /// <summary>
        /// The only non-readonly field, so that SetStatus can assign it on a clone.
        /// </summary>
        private ManagedDomainStatusInfo status;

        public string Name
        {
            get { return domainName; }
        }

        public string DisplayName
        {
            get { return settings.DisplayName; }
        }

        public ManagedDomainStatusInfo Status
        {
            get { return status; }
        }

        public string DefaultNamingContext
        {
            get { return defaultNamingContext; }
        }

        public Sid SecurityIdentifier
        {
            get { return sid; }
        }

        public Guid Guid
        {
            get { return guid; }
        }

        public string ForestName
        {
            get { return forestName; }
        }

        public ManagedDomainSettings Settings
        {
            get { return settings; }
        }

        public abstract DirectoryType DirectoryType { get; }
        public abstract string[] UpnSuffixes { get; }
        public abstract string DefaultUpnSuffix { get; }
        
        public abstract DomainConnectionInfoBase CreateConnectionInfo(DomainCredentialBase credential);
        internal abstract ManagedDomain SetCredential(DomainCredentialBase domainCredentialBase);
        internal abstract ManagedDomain SetSettings(ManagedDomainSettings newSettings);
        
        public abstract bool IsRecycleBinEnabled();

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "1", Justification = "Polymorphic nature is unknown")]
        protected ManagedDomain(string domainName, ManagedDomainSettings settings)
        {
            this.domainName = domainName;
            // A domain known only by name starts as waiting for init, with no credential and
            // default identity fields.
            status = ManagedDomainStatusInfo.GetWaitingForInit(domainName);
            this.settings = settings;
        }

        protected ManagedDomain(DomainDirectoryInfo directoryInfo, ManagedDomainStatusInfo status,
            DomainCredentialBase credential, ManagedDomainSettings settings)
        {
            // A null directoryInfo leaves the name, SID, GUID, naming context and forest at their
            // defaults.
            if (directoryInfo != null)
            {
                domainName = directoryInfo.DomainName;
                sid = directoryInfo.Sid;
                guid = directoryInfo.Guid;
                defaultNamingContext = directoryInfo.DefaultNamingContext;
                forestName = directoryInfo.ForestName;
            }

            this.status = status;
            this.credential = credential;
            this.settings = settings;
        }

        protected ManagedDomain(ManagedDomain prototype, ManagedDomainOverrides overrides)
        {
            domainName = prototype.domainName;
            status = prototype.status;
            sid = prototype.sid;
            guid = prototype.guid;
            defaultNamingContext = prototype.defaultNamingContext;
            forestName = prototype.forestName;
            // Null-coalescing means an override can replace a credential or settings but never
            // clear one: a null override keeps the prototype's value.
            credential = overrides?.Credential ?? prototype.credential;
            settings = overrides?.Settings ?? prototype.settings;
        }

        public override string ToString()
        {
            // Example: "Domain: example.com. Status: " followed by the status object's own string
            // form.
            return "Domain: " + Name + ". Status: " + Status;
        }

        public DomainCredentialBase GetCredential(bool throwIfNotSet)
        {
            // With throwIfNotSet false, a missing credential returns null; with true, it throws
            // InvalidDomainException marking the domain as unregistered.
            if (credential == null && throwIfNotSet)
            {
                throw new InvalidDomainException(domainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
            }

            return credential;
        }

        public DomainConnectionInfoBase GetConnectionInfo(bool throwIfNotSet)
        {
            var credential = GetCredential(throwIfNotSet);
            // Null only when no credential is set and the caller asked not to throw.
            if (credential == null)
            {
                return null;
            }

            return CreateConnectionInfo(credential);
        }

        internal ManagedDomain SetStatus(ManagedDomainStatusInfo newStatus)
        {
            // MemberwiseClone copies subclass fields too, so derived data such as Azure tenant
            // information is kept without a subclass override. The copy is shallow and shares its
            // settings and credential with this instance.
            var result = (ManagedDomain)MemberwiseClone();
            result.status = newStatus;
            return result;
        }

        /// <summary>
        /// Carries the values that a prototype copy should replace; properties left unset keep the
        /// prototype's values.
        /// </summary>
        protected class ManagedDomainOverrides
        {
            public ManagedDomainSettings Settings { get; set; }
            public DomainCredentialBase Credential { get; set; }
        }
    }
}
