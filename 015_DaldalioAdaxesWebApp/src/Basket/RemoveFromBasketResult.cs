using System.Collections.Generic;
using Daldalio.Adaxes.Models;


namespace Daldalio.Adaxes.Web.App.Basket
{
    /// <summary>
    /// Represents the result of removal of the directory objects from the basket.
    /// </summary>
    public class RemoveFromBasketResult
    {
        ///<summary>
        /// Gets a list of removed directory objects.
        /// </summary>
        public IList<DirectoryObjectKey> Removed { get; } = new List<DirectoryObjectKey>();
    }
}
