using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Forwarding and recipient limit of a recipient. When written back, a null member is left
    /// unchanged.
    /// </summary>
    public class ExchangeDeliveryOptionsDto
    {
        public NullableValueDto<ExchangeForwardToDto> ForwardTo { get; set; }

        /// <summary>
        /// -1 when not shown.
        /// </summary>
        public int? RecipientLimits { get; set; }
    }
}
