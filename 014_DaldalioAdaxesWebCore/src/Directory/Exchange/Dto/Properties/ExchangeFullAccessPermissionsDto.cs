/*
 * Groups full-access grant items with a flag that says whether inherited permissions are included.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeFullAccessPermissionsDto
    {
        public ExchangeFullAccessItemDto[] Items { get; set; }

        public bool IncludeInherited { get; set; }
    }
}
