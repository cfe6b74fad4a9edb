using System;

namespace Daldalio.Remoting.Lifetime;

/// <summary>
/// Provides custom lifetime lease management implementation.
/// </summary>
public interface ISponsor
{
    /// <summary>
    /// Requests a sponsor to renew the lease for the specified object.
    /// </summary>
    /// <param name="lease">The lifetime lease of an object which needs to be renewed.</param>
    /// <returns>Renewal time. If TimeSpan.Zero then the ILease.InitialLeaseTime is used.</returns>
    TimeSpan Renewal(ILease lease);
}
