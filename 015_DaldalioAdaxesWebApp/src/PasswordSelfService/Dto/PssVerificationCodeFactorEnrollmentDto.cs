/*
 * Unlike the other factor DTOs, this one takes its Type from a constructor argument, so a single
 * class can serve more than one factor type. The params class carries the single value a client
 * submits, which PssEnrollOperation writes to a directory property.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssVerificationCodeFactorEnrollmentDto : PssFactorEnrollmentDto
    {
        public override PssFactorType Type { get; }
        public string? PropertyValue { get; set; }
        public int CodeLength { get; set; }

        public PssVerificationCodeFactorEnrollmentDto(PssFactorType type)
        {
            Type = type;
        }
    }

    public class PssVerificationCodeFactorEnrollParamsDto
    {
        [Required]
        public string PropertyValue { get; set; }
    }
}
