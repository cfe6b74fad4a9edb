/*
 * UM dial plan identified by GUID and display name. Its PhoneContext is what an EUM proxy
 * address's PhoneContext is matched against through DialPlanMetadataId.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Unified Messaging dial plan.
    /// </summary>
    public class UMDialPlanDto : ExchangeConfigurationObjectDto
    {
        public UMDialPlanDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }

        public int Digits { get; set; }

        public string PhoneContext { get; set; }
    }
}
