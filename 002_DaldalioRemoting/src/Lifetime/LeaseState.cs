namespace Daldalio.Remoting.Lifetime
{
    /// <summary>
    /// Represents State of a lease object.
    /// </summary>
    public enum LeaseState
    {
        /// <summary>
        /// Lease is but not initialized.
        /// </summary>
        Initial,

        /// <summary>
        /// Lease is initialized and not expired.
        /// </summary>
        Active,

        /// <summary>
        /// Lease is expired.
        /// </summary>
        Expired,
    }
}
