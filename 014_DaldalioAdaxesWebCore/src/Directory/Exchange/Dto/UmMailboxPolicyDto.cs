using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Unified Messaging mailbox policy; AssociatedDialPlan is the name of its dial plan.
    /// </summary>
    public class UmMailboxPolicyDto : ExchangeConfigurationObjectDto
    {
        public UmMailboxPolicyDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }

        public string AssociatedDialPlan { get; set; }

        public int DialPlanType { get; set; }

        public int ExtNumberDigits { get; set; }

        public int MinPinLength { get; set; }
    }
}
