using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.Dto
{
    /// <summary>
    /// DTO for copying object options.
    /// </summary>
    public class CopyObjectOptionsDto
    {
        /// <summary>
        /// Gets or sets membership information.
        /// </summary>
        public CopyObjectDataDto<DirectoryObjectKey[]> Membership { get; set; }
        /// <summary>
        /// Gets or sets members information (for groups).
        /// </summary>
        public CopyObjectDataDto<DirectoryObjectKey[]> Members { get; set; }
        /// <summary>
        /// Gets or sets Microsoft 365 licenses information.
        /// </summary>
        public CopyObjectDataDto<M365LicensesValueDto> M365Licenses { get; set; }
    }
}
