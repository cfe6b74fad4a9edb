namespace Daldalio.Adaxes.Logging {
    /// <summary>
    /// Contains information about an audit data replication group.
    /// </summary>
    internal abstract class ReplicationGroup {
        /// <summary>
        /// Returns the databases that take part in audit data replication with this group.
        /// </summary>
        public abstract ExternalDatabase[] GetReplicationPartners();
    }
}
