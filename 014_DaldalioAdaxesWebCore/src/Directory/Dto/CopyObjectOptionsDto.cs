/*
 * Groups three copy settings, each a value paired with a source key: membership keys, member keys
 * and M365 licenses.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class CopyObjectOptionsDto
    {
        public CopyObjectDataDto<DirectoryObjectKey[]> Membership { get; set; }
        public CopyObjectDataDto<DirectoryObjectKey[]> Members { get; set; }
        public CopyObjectDataDto<M365LicensesValueDto> M365Licenses { get; set; }
    }
}
