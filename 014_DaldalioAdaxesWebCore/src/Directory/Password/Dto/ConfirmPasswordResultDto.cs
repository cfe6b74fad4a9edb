using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Dto
{
    /// <summary>
    /// Represents the result of a request that confirms a new password value.
    /// </summary>
    public class ConfirmPasswordResultDto
    {
        /// <summary>
        /// The result type.
        /// </summary>
        public ConfirmPasswordResultType Type { get; set; }

        /// <summary>
        /// The result data.
        /// </summary>
        public object Data { get; set; }
    }
}
