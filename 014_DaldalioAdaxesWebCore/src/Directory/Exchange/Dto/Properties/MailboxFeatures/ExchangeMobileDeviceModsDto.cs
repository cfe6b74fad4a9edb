using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Changes to one mobile device of a mailbox, found by its id; a null member is left
    /// unchanged.
    /// </summary>
    public class ExchangeMobileDeviceModsDto
    {
        public string DeviceId { get; set; }

        public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM? DeviceAccessState { get; set; }

        public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM? WipeStatus { get; set; }

        public bool? IsWaitingForDeletion { get; set; }
    }
}
