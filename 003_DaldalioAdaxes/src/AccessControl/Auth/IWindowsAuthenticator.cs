namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Marks an authenticator that can sign in as the current Windows user when no credentials
    /// are given.
    /// </summary>
    public interface IWindowsAuthenticator : IAuthenticator
    {
    }
}
