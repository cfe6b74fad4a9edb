using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Reference to a recipient that is not in the directory: only its Exchange identifier is
    /// known, with whatever the service reports about it.
    /// </summary>
    public class ExchangeExternalReferenceDto
    {
        public string Identifier { get; set; }

        public ReferencedObjectInfoDto ObjectInfo { get; set; }
    }
}
