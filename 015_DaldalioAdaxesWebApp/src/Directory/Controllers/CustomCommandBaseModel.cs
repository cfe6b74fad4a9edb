/*
 * Base request model that holds only the custom command identifier, which is set at construction
 * and exposed read-only; the argument and prepare-parameters models derive from it.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class CustomCommandBaseModel
    {
        public CustomCommandBaseModel(Guid customCommandId)
        {
            this.customCommandId = customCommandId;
        }

        /// <summary>
        /// Custom command identifier
        /// </summary>
        [Required]
        public Guid CustomCommandId => customCommandId;

        private readonly Guid customCommandId;
    }
}
