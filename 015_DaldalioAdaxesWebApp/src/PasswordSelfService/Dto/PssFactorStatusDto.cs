/*
 * One factor's status: its type, whether it is enrolled, and whether enrolling is denied.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssFactorStatusDto
    {
        public PssFactorType Type { get; set; }
        public bool Enrolled { get; set; }
        public bool NoPermissionsToEnroll { get; set; }
    }
}
