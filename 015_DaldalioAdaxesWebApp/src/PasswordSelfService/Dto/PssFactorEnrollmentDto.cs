using System.Text.Json.Serialization;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    /// <summary>
    /// Registered derived types let System.Text.Json serialize the concrete factor shape through
    /// the abstract base array.
    /// </summary>
    [JsonDerivedType(typeof(PssAuthAppFactorEnrollmentDto))]
    [JsonDerivedType(typeof(PssQuestionsFactorEnrollmentDto))]
    [JsonDerivedType(typeof(PssVerificationCodeFactorEnrollmentDto))]
    public abstract class PssFactorEnrollmentDto
    {
        public abstract PssFactorType Type { get; }
        /// <summary>
        /// Optional factors may be skipped while the rest are enrolled.
        /// </summary>
        public bool Optional { get; set; }
        /// <summary>
        /// The property indicates that the user has no permissions to enroll and it is needed
        /// interactive login for e.g. other users accounts do enroll.
        /// </summary>
        public bool NoPermissionsToEnroll { get; set; }

        protected PssFactorEnrollmentDto()
        {
        }
    }
}
