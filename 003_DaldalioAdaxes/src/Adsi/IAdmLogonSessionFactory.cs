using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Creates logon sessions.
    /// </summary>
    public interface IAdmLogonSessionFactory
    {
        /// <summary>
        /// Creates a logon session instance.
        /// </summary>
        /// <param name="username">Username or principal to bind with.</param>
        /// <param name="password">User password.</param>
        /// <returns>Newly created logon session object.</returns>
        IAdmLogonSession CreateLogonSession(string username, string password);

        /// <summary>
        /// Pings the <see cref="IAdmLogonSessionFactory"/> object.
        /// Is used to check availability of the object.
        /// </summary>
        void PingIAdmLogonSessionFactory(); // marker for availability check
    }
}
