namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Defines the type of accepted senders.
    /// </summary>
    public enum ExchangeAcceptFromType
    {
        All,
        Known,
        Specific,
    }
}
