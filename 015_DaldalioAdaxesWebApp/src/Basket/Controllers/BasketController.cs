/*
 * Web API for a basket of GUID items, open only to authorized users of the app web interface
 * configuration. Every action first checks that the basket is enabled and answers 405 otherwise.
 * It then delegates item changes, the persistence option and renewal to IBasketUtils.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.App.Basket.Controllers
{
    [AdmAuthorize]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.AppWebInterface)]
    public class BasketController : ApiController
    {
        public BasketController(IAppConfigurationRestrictor configurationRestrictor, IBasketUtils basketUtils)
        {
            if (configurationRestrictor == null)
            {
                throw new ArgumentNullException(nameof(configurationRestrictor));
            }

            if (basketUtils == null)
            {
                throw new ArgumentNullException(nameof(basketUtils));
            }

            this.configurationRestrictor = configurationRestrictor;
            this.basketUtils = basketUtils;
        }

        [HttpGet]
        [ActionName("Option")]
        public BasketOptions GetOptions()
        {
            // GET and PUT share the action name Option. The GET reads the persist flag from the
            // current items.
            EnsureBasketEnabled();
            return new BasketOptions(this.basketUtils.GetItems().PersistItems);
        }

        [HttpPut]
        [ActionName("Option")]
        public void SetOptions([FromBody] BasketOptions basketOptions)
        {
            // The null check runs before the enabled check, so a missing body throws
            // ArgumentNullException even when the basket is disabled.
            if (basketOptions == null)
            {
                throw new ArgumentNullException(nameof(basketOptions));
            }

            EnsureBasketEnabled();
            this.basketUtils.SetPersistBasket(basketOptions.PersistItems);
        }

        [HttpPost]
        [ActionName("Add")]
        public void AddToBasket([FromBody] Guid[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            EnsureBasketEnabled();

            // Adding needs the AddToBasket permission on top of the basket being enabled; removing
            // needs no such permission.
            if (!configurationRestrictor.AddToBasket.IsAllowed)
            {
                throw ErrorUtils.CreateActionNotAllowedException(null, null);
            }

            this.basketUtils.AddItems(items);
        }

        [HttpPost]
        [ActionName("Remove")]
        public void RemoveFromBasket([FromBody] Guid[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            EnsureBasketEnabled();
            this.basketUtils.RemoveItems(items);
        }

        [HttpPut]
        [ActionName(nameof(Renew))]
        public bool Renew()
        {
            EnsureBasketEnabled();
            // Returns the IBasketUtils renewal result unchanged.
            return this.basketUtils.RenewBasket();
        }

        private void EnsureBasketEnabled()
        {
            if (!this.configurationRestrictor.BasketEnabled)
            {
                throw new WebApiException(Strings.ErrorBasketNotAvailable, HttpStatusCode.MethodNotAllowed);
            }
        }

        private readonly IAppConfigurationRestrictor configurationRestrictor;
        private readonly IBasketUtils basketUtils;
    }
}
