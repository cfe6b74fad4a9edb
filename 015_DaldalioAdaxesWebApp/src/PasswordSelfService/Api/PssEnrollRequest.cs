/*
 * Carries an enrollment session id together with optional question answers, an optional
 * verification-code value and an auth-app flag; PssEnrollOperation reads each one to decide which
 * factors to write.
 */
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;


namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    public class PssEnrollRequest : OperationRequest
    {
        public System.Guid SessionId { get; set; }

        public PssQuestionsFactorEnrollParamsDto? Questions { get; set; }
        public PssVerificationCodeFactorEnrollParamsDto? VerificationCode { get; set; }
        public bool AuthApp { get; set; }
    }
}
