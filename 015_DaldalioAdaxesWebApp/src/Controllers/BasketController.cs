/*
 * Serves the signed-in user's basket under api/my/basket by calling the injected IBasket directly
 * and returning its result synchronously, with no mediator in between. Every action first calls
 * EnsureBasketEnabled, which refuses the call when the host settings turn the basket off.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Basket;
using Daldalio.Adaxes.Web.App.Basket.Api;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.App.Controllers
{
    /// <summary>
    /// Being applied at class level, the authentication requirement and the WebInterface
    /// configuration restriction cover all four actions.
    /// </summary>
    [Authorize] // default policy here
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
    [ApiController]
    [Route("api/my/basket")]
    public class BasketController : ControllerBase
    {
        private readonly IHostAppOperationsSettings hostAppSettings;
        private readonly IBasket basket;

        public BasketController(IHostAppOperationsSettings hostAppSettings, IBasket basket)
        {
            ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));
            ExceptionHelper.ThrowIfNull(basket, nameof(basket));

            this.hostAppSettings = hostAppSettings;
            this.basket = basket;
        }

        [HttpGet("count")]
        public int GetCount([FromQuery] GetBasketCountRequest request)
        {
            EnsureBasketEnabled();
            // IgnoreCache from the query string is handed to IBasket.GetCount unchanged.
            return basket.GetCount(request.IgnoreCache);
        }

        /// <summary>
        /// Clear reports with the same RemoveFromBasketResult type as RemoveFromBasket.
        /// </summary>
        [HttpPost("clear")]
        public RemoveFromBasketResult Clear()
        {
            EnsureBasketEnabled();
            return basket.Clear();
        }

        [HttpPost("add")]
        public AddToBasketResult AddToBasket(AddToBasketRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureBasketEnabled();
            // The Ids list goes to the basket exactly as received, with no filtering or
            // de-duplication here.
            return basket.Add(request.Ids);
        }

        [HttpPost("remove")]
        public RemoveFromBasketResult RemoveFromBasket(RemoveFromBasketRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureBasketEnabled();
            return basket.Remove(request.Ids);
        }

        private void EnsureBasketEnabled()
        {
            if (!hostAppSettings.BasketEnabled)
            {
                // Unlike the approvals gate, this throws with a message taken from the Strings
                // resources.
                throw new ActionNotAllowedException(Strings.ErrorBasketNotAvailable);
            }
        }
    }
}
