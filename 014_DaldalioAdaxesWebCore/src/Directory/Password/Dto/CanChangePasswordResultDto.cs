using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Dto
{
    /// <summary>
    /// Represents the result of a request that determines if the specified user can change his or her password.
    /// </summary>
    public class CanChangePasswordResultDto
    {
        /// <summary>
        /// The result type.
        /// </summary>
        public CanChangePasswordResultType Type { get; set; }

        /// <summary>
        /// The result data.
        /// </summary>
        public object? Data { get; set; }
    }
}
