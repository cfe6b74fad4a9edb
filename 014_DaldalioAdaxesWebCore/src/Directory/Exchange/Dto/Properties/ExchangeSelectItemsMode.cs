namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Defines the mode of items selection.
    /// </summary>
    public enum ExchangeSelectItemsMode
    {
        None,
        All,
        Specific,
    }
}
