using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.Ldif
{
    /// <summary>
    /// Represents context of an object used to modify LDIF record.
    /// </summary>
    public interface ILdifRecordModifierContext
    {
        /// <summary>
        /// Gets directory schema.
        /// </summary>
        IDirectorySchema Schema { get; }
    }
}
