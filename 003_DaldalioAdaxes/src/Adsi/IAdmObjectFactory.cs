using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Produces Adaxes objects by specified path.
    /// </summary>
    public interface IAdmObjectFactory
    {
        /// <summary>
        /// Gets the object using the specified path and credentials.
        /// </summary>
        /// <param name="adsPath">Ads path for the object to get.</param>
        /// <param name="principalName">Username for authentication.</param>
        /// <param name="userPassword">Password for authentication.</param>
        /// <param name="authOptions">Authentication options.</param>
        /// <returns>The specified object.</returns>
        object GetObject(string adsPath, string principalName,
            string userPassword, int authOptions);
    }
}
