using System;

namespace Daldalio.Remoting.Lifetime;

/// <summary>
/// Lease object. Every <see cref="MarshalByRefObjectBase"/> requires an instance of this interface implementation.
/// </summary>
public interface ILease
{
    /// <summary>
    /// Occurs when the State value changes.
    /// </summary>
    event EventHandler<LeaseStateChangeEventArgs> StateChange;

    /// <summary>
    /// Retrieves remain time before lease expiration.
    /// </summary>
    TimeSpan CurrentLeaseTime { get; }

    /// <summary>
    /// Gets or sets the time for which a (new) lease has been initialized.
    /// </summary>
    TimeSpan InitialLeaseTime { get; set; }

    /// <summary>
    /// Gets or sets the amount of time for which the lease is renewed by the CurrentLeaseTime method when a method call is received when the lease has) expired.
    /// </summary>
    /// <remarks>If the lease message is received on the remote side, the lease manager will renew the lease by the value given in the RenewOnCallTime property only if the lease was already expired at that time.</remarks>
    TimeSpan RenewOnCallTime { get; set; }

    /// <summary>
    /// Retrieves current lease state.
    /// </summary>
    LeaseState CurrentState { get; }

    /// <summary>
    /// Takes ownership of an Lease, setting the ILease object as the sponsor for the specified lease object.
    /// </summary>
    /// <param name="sponsor">The ILease object that is serving as a sponsor for the object's lease, which is managed by the specified lease object.</param>
    void Register(ISponsor sponsor);

    /// <summary>
    /// Removes a sponsor from the list of the specified lease object's sponsors.
    /// </summary>
    /// <param name="sponsor">The ILease object serving as a sponsor for the lease, which is managed by the lease object.</param>
    void Unregister(ISponsor sponsor);

    /// <summary>
    /// Requests a sponsor to renew the lease for the object owning the specified lease.
    /// </summary>
    /// <param name="renewalTime">A TimeSpan representing the amount of additional time requested.</param>
    /// <returns>A TimeSpan with the renewed lease time.</returns>
    TimeSpan Renew(TimeSpan renewalTime);
}
