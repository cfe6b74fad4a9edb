namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents all capabilities defined in the SPML 2.0 specification.
    /// </summary>
    public enum CapabilityCode
    {
        /// <summary>Asynchronous capability.</summary>
        Async,
        /// <summary>Batch capability.</summary>
        Batch,
        /// <summary>Bulk capability.</summary>
        Bulk,
        /// <summary>Password capability.</summary>
        Password,
        /// <summary>Reference capability.</summary>
        Reference,
        /// <summary>Search capability.</summary>
        Search,
        /// <summary>Suspend capability.</summary>
        Suspend,
        /// <summary>Update capability.</summary>
        Update,
        /// <summary>Custom capability: one that is neither of the above.</summary>
        Custom
    }
}
