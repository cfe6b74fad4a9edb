using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Exchange properties of a mail-enabled group. When written back, a null member is left
    /// unchanged.
    /// </summary>
    public class ExchangeMailGroupPropertiesDto
    {
        public bool? SendOofMessageToOriginator { get; set; }

        public bool? ReportToManager { get; set; }

        public bool? ReportToOriginator { get; set; }

        public NullableValueDto<ExchangeConfigObjectIdDto> ExpansionServer { get; set; }
    }
}
