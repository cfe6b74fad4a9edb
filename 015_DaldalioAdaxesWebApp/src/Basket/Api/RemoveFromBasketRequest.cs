using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.Basket.Api
{
    /// <summary>
    /// Represents a request to remove directory objects from the basket.
    /// </summary>
    public class RemoveFromBasketRequest
    {
        #region Properties
        /// <summary>
        /// Gets or sets the identifiers of the directory objects to be removed from the basket.
        /// </summary>
        [Required]
        public DirectoryObjectKey[] Ids { get; set; }
        #endregion //Properties
    }
}
