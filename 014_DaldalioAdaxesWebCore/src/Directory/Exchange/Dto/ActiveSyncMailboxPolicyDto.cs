/*
 * Carries one mobile device policy, identified by the guid and display name given to the base DTO,
 * with flags for non-provisionable devices, required device passwords and default status.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Mobile device mailbox policy.
    /// </summary>
    public class ActiveSyncMailboxPolicyDto : ExchangeConfigurationObjectDto
    {
        public ActiveSyncMailboxPolicyDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }

        public bool NonProvisionableDeviceAllowed { get; set; }

        public bool DevicePasswordRequired { get; set; }

        public bool DefaultPolicy { get; set; }
    }
}
