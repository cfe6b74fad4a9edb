/*
 * Declares one check that reports whether a logon session has expired.
 */
namespace Daldalio.Adaxes.Adsi
{
    interface ILogonSessionLifetimeRestrictor
    {
        bool IsSessionExpired();
    }
}
