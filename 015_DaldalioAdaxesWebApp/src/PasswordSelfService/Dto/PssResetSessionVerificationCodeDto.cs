/*
 * The verification-code part of a reset session: an optional phone, an optional e-mail list, and
 * the code length.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssResetSessionVerificationCodeDto
    {
        public string? Phone { get; set; }
        public string[]? Emails { get; set; }
        public int CodeLength { get; set; }
    }
}
