/*
 * A factor entry whose Type is always AuthApp, pairing the application with its activation
 * parameters; default! leaves both for the builder to set.
 */
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssAuthAppFactorEnrollmentDto : PssFactorEnrollmentDto
    {
        public override PssFactorType Type => PssFactorType.AuthApp;
        public AuthApplication App { get; set; } = default!;
        public AuthAppActivationParamsDto Params { get; set; } = default!;
    }
}
