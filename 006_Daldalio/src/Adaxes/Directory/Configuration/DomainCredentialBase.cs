/*
 * Base for domain credentials with an optional ID. Because the ID is readonly, SetId
 * implementations return a new credential instead of changing this one.
 */
using System;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Configuration
{
    public abstract class DomainCredentialBase
    {
        private readonly Guid? id;

        public Guid? Id
        {
            get { return id; }
        }

        public abstract DomainCredentialType Type { get; }

        public abstract string LogonName { get; }

        public abstract DomainCredentialBase SetId(Guid id);

        protected DomainCredentialBase(Guid? id)
        {
            this.id = id;
        }
    }
}
