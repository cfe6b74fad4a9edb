/*
 * Sharing policy: an Exchange configuration object identified by the GUID and display name passed
 * to the base constructor, plus its domains text and two flags.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Sharing policy.
    /// </summary>
    public class SharingPolicyDto : ExchangeConfigurationObjectDto
    {
        public SharingPolicyDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }

        public string Domains { get; set; }

        public bool SharingEnabled { get; set; }

        public bool DefaultPolicy { get; set; }
    }
}
