/*
 * Pairs a trustee, given as a directory object reference, with the calendar right granted to it;
 * the constructor sets both, and both stay writable afterwards.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeCalendarPermissionDto
    {
        public DirectoryObjectReferenceDto Trustee { get; set; }

        public ExchangeCalendarRight AccessRight { get; set; }

        public ExchangeCalendarPermissionDto(DirectoryObjectReferenceDto trustee,
            ExchangeCalendarRight accessRight)
        {
            Trustee = trustee;
            AccessRight = accessRight;
        }
    }
}
