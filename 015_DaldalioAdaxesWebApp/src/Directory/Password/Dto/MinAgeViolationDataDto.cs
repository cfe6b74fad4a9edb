/*
 * Carries a minimum password age, expressed in milliseconds, as violation data.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Password.Dto;

public class MinAgeViolationDataDto {
    public long PasswordMinAgeMs { get; set; }
}
