/*
 * Carries a password minimum age expressed in milliseconds.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Password.Dto
{
    public class MinAgeViolationDataDto
    {
        public long PasswordMinAgeMs { get; set; }
    }
}
