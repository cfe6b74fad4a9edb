/*
 * Asynchronous factory for password-reset managers: create one, register it, then fetch, renew or
 * unregister it by string id; RenewAsync returns a DateTime, and CAPTCHA puzzles come from the
 * factory itself.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl.Captcha;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService.Reset
{
    public interface IPssResetManagerFactory
    {
        Task<IPssResetManager>          CreateAsync( CreatePssManagerParams createParams );

        Task<PssResetManagerRegistration> RegisterAsync( IPssResetManager manager );

        Task<IPssResetManager>          GetAsync( string id );

        Task<DateTime>                  RenewAsync( string id );

        void                            Unregister( string id );

        CaptchaPuzzle                   GetCaptchaPuzzle();
    }
}
