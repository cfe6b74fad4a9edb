namespace Daldalio.Adaxes.Web.App.Basket.Api
{
    /// <summary>
    /// Represents a request to get the number of objects in the basket.
    /// </summary>
    public class GetBasketCountRequest
    {
        #region Properties
        /// <summary>
        /// Indicates whether to ignore the cache when retrieving information.
        /// </summary>
        public bool IgnoreCache { get; set; }
        #endregion //Properties
    }
}
