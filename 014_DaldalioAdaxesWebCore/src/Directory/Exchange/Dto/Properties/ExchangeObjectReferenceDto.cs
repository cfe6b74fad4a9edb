using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// A recipient in an Exchange property: either a directory object reference or an external
    /// reference known only by its Exchange identifier.
    /// </summary>
    public class ExchangeObjectReferenceDto
    {
        /// <summary>
        /// A <see cref="DirectoryObjectReferenceDto"/> or an <see cref="ExchangeExternalReferenceDto"/>.
        /// </summary>
        public object Reference { get; set; }

        public static ExchangeObjectReferenceDto Create(DirectoryObjectReferenceDto reference)
        {
            return new ExchangeObjectReferenceDto { Reference = reference };
        }

        public static ExchangeObjectReferenceDto Create(ExchangeExternalReferenceDto reference)
        {
            return new ExchangeObjectReferenceDto { Reference = reference };
        }
    }
}
