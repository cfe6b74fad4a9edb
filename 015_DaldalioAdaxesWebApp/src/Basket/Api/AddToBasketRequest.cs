using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.Basket.Api
{
    /// <summary>
    /// Represents a request to add directory objects to the basket.
    /// </summary>
    public class AddToBasketRequest
    {
        #region Properties
        /// <summary>
        /// Gets or sets the identifiers of the directory objects to be added to the basket.
        /// </summary>
        [Required]
        public DirectoryObjectKey[] Ids { get; set; }
        #endregion //Properties
    }
}
