using System;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// An Exchange configuration object (policy, dial plan, expansion server, database) as the
    /// web client lists it. The id is the object GUID in "D" form.
    /// </summary>
    public class ExchangeConfigurationObjectDto
    {
        public ExchangeConfigurationObjectDto(Guid guid, string displayName)
        {
            Id = guid.ToString("D", CultureInfo.InvariantCulture);
            DisplayName = displayName;
        }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The Exchange organization the object belongs to.
        /// </summary>
        public string Organization { get; set; }
    }
}
