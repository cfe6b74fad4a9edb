/*
 * The reset-session shape sent to clients. Its three factor sections are nullable, so a client
 * must check each one, and it carries flags for unlock and random-password use.
 */
using System;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssResetSessionDto
    {
        public string Id { get; set; } = default!;
        public DateTime ExpiresAtUtc { get; set; }
        public PssResetSessionAuthAppDto? AuthApp { get; set; }
        public PssResetSessionVerificationCodeDto? VerificationCode { get; set; }
        public PssResetSessionQuestionsDto? Questions { get; set; }
        public bool UnlockAllowed { get; set; }
        public bool RandomPassword { get; set; }
    }
}
