using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// A policy that the client shows by name only (address book, OWA, role assignment, retention, ...).
    /// </summary>
    public class ExchangePolicyDto : ExchangeConfigurationObjectDto
    {
        public ExchangePolicyDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }
    }
}
