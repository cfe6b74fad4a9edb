namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Provides types of Exchange configuration object identifiers.
    /// </summary>
    public enum ExchangeConfigurationObjectIdentifierType
    {
        /// <summary>
        /// Identifier is the distinguished name (DN) of some configuration object.
        /// </summary>
        DN,

        /// <summary>
        /// Identifier is the GUID of some configuration object.
        /// </summary>
        Guid,

        /// <summary>
        /// Identifier is the name of some configuration object.
        /// </summary>
        Name
    }
}
