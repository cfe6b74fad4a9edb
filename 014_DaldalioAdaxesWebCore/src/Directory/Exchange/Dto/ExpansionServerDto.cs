using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Expansion server of distribution groups; Version is the server's serial number.
    /// </summary>
    public class ExpansionServerDto : ExchangeConfigurationObjectDto
    {
        public ExpansionServerDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }

        public string Version { get; set; }
    }
}
