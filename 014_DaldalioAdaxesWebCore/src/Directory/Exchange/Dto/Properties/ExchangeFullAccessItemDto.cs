/*
 * Describes one full-access grant as a trustee reference and a nullable Automapping flag, so the
 * flag's value can be absent.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeFullAccessItemDto
    {
        public DirectoryObjectReferenceDto Trustee { get; set; }

        public bool? Automapping { get; set; }
    }
}
