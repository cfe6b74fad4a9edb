/*
 * Carries a domain together with its previous and new status for status-change notifications. All
 * three values are fixed at construction and can only be read afterwards.
 */
using System;

namespace Daldalio.Adaxes.Directory.Configuration
{
    /// <summary>
    /// Carries a domain's status transition; ToString renders it as "old-&gt;new", for example
    /// "Operational-&gt;Caching".
    /// </summary>
    internal class ManagedDomainStatusEventArgs : EventArgs
    {
        private readonly ManagedDomain managedDomain;
        private readonly ManagedDomainStatusInfo oldStatus;
        private readonly ManagedDomainStatusInfo newStatus;

        public ManagedDomainStatusEventArgs(ManagedDomain managedDomain, ManagedDomainStatusInfo oldStatus, ManagedDomainStatusInfo newStatus)
        {
            this.managedDomain = managedDomain;
            this.oldStatus = oldStatus;
            this.newStatus = newStatus;
        }

        /// <summary>
        /// This returns the same domain object that was passed in, so handlers can act on it
        /// directly.
        /// </summary>
        public ManagedDomain ManagedDomain => managedDomain;

        public ManagedDomainStatusInfo OldStatus => oldStatus;

        public ManagedDomainStatusInfo NewStatus => newStatus;

        public override string ToString()
        {
            // ToString is called on both statuses, so a null OldStatus or NewStatus throws
            // NullReferenceException here.
            return OldStatus.ToString() + "->" + NewStatus.ToString();
        }
    }
}
