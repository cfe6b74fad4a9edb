/*
 * Request body holding the one-time code that AuthTotpController.VerifyCode passes to the TOTP
 * verifier.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public class TotpVerifyCodeParameters
    {
        private readonly string code;


        public TotpVerifyCodeParameters(string code)
        {
            this.code = code;
        }


        public string Code => code;
    }
}
