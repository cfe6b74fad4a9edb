using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Adds a GetObject overload that binds through an IAdmLogonSession instead of a username and
    /// password. The credential overload is still inherited.
    /// </summary>
    public interface IAdmObjectFactory2 : IAdmObjectFactory
    {
        /// <summary>
        /// Gets the object using the specified path and logon session.
        /// </summary>
        /// <param name="path">Path for the object to get.</param>
        /// <param name="logonSession">Logon session object.</param>
        /// <param name="useFastBind">Controls whether to use fast binding.</param>
        /// <returns>The specified object.</returns>
        object GetObject(string path, IAdmLogonSession logonSession, bool useFastBind);

        /// <summary>
        /// Pings the <see cref="IAdmObjectFactory2"/> object.
        /// Is used to check availability of the object.
        /// </summary>
        void PingIAdmObjectFactory2(); // marker for availability check
    }
}
