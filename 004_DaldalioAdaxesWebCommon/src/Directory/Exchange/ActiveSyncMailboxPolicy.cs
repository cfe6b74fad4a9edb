/*
 * Holds three boolean settings on top of what ExchangeConfigurationObject provides. Each property
 * reads and writes its backing field directly, with no validation or side effects, and all three
 * start out false.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    public class ActiveSyncMailboxPolicy: ExchangeConfigurationObject
    {
        private bool nonProvisionableDeviceAllowed;

        public bool NonProvisionableDeviceAllowed
        {
            get { return nonProvisionableDeviceAllowed; }
            set { nonProvisionableDeviceAllowed = value; }
        }

        private bool devicePasswordRequired;

        public bool DevicePasswordRequired
        {
            get { return devicePasswordRequired; }
            set { devicePasswordRequired = value; }
        }

        private bool defaultPolicy;

        public bool DefaultPolicy
        {
            get { return defaultPolicy; }
            set { defaultPolicy = value; }
        }
    }
}
