using System;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Provides information about the service schema.
    /// </summary>
    [Obsolete("The interface is here for backward compatibility only.")]
    public interface IAdmServiceSchemaFactory
    {
        /// <summary>
        /// Returns service schema last modification time.
        /// </summary>
        /// <value>Service schema last modification time.</value>
        DateTime LastModificationTime { get; }
        
        /// <summary>
        /// Identifies schema content.
        /// </summary>
        /// <value>Server schema context identifier.</value>
        string ContextId { get; }
    }
}
