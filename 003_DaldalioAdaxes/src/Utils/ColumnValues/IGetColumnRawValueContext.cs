using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
    /// <summary>
    /// Represents context for getting raw object column values.
    /// </summary>
    public interface IGetColumnRawValueContext
    {
        /// <summary>
        /// Gets service context under which the column value is obtained.
        /// </summary>
        IAdmServiceContext ServiceContext { get; }

        /// <summary>
        /// Gets the object associated with the supplied ADsPath.
        /// </summary>
        /// <param name="adsPath">ADsPath of the object requested/</param>
        /// <returns>Object with the specified ADsPath or null.</returns>
        IAdmTop GetObject(AdsPath adsPath);
    }
}
