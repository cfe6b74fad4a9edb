using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// EntraDomainCache status.
    /// </summary>
    public class EntraDomainCacheStatusDto
    {
        /// <summary>
        /// Last time when the current owner ended checking for external changes, Coordinated Universal Time (UTC) (optional).
        /// </summary>
        public DateTime? LastCheckUtc { get; set; }

        /// <summary>
        /// Last time when any changes to the domain were detected by Entra, Coordinated Universal Time (UTC) (optional).
        /// </summary>
        public DateTime? LastUpdateUtc { get; set; }
    }
}
