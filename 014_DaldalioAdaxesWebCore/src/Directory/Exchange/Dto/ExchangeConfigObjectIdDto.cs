namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Reference to an Exchange configuration object: its id (a GUID in "D" form or a custom
    /// name) and the name shown for it.
    /// </summary>
    public class ExchangeConfigObjectIdDto
    {
        public ExchangeConfigObjectIdDto(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The key in ExchangePropertiesDto.Metadata of the object looked up for this id.
        /// </summary>
        public string MetadataId { get; set; }
    }
}
