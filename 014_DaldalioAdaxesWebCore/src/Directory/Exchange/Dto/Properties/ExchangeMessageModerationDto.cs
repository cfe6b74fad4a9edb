using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Message approval of a recipient. When written back, a null member is left unchanged.
    /// </summary>
    public class ExchangeMessageModerationDto
    {
        public bool? ModerationEnabled { get; set; }

        public ExchangeDirectoryObjectsValueDto ModeratedBy { get; set; }

        public ExchangeDirectoryObjectsValueDto BypassModerationFrom { get; set; }

        public ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM? SendModerationNotificationType { get; set; }
    }
}
