/*
 * Enrollment request body: the verification code inherited from TotpVerifyCodeParameters plus the
 * secret key, both of which AuthTotpController.Enroll passes to IAuthenticationTotpOps.Enroll.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public class TotpEnrollParameters : TotpVerifyCodeParameters
    {
        private readonly string secretKey;


        public TotpEnrollParameters(string code, string secretKey)
            : base(code)
        {
            this.secretKey = secretKey;
        }


        public string SecretKey => secretKey;
    }
}
