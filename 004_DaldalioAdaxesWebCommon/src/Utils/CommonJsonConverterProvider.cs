/*
 * Supplies the JSON converters common to the web application, then hands the same list to an
 * optional application callback.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Common.Utils.Json;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class CommonJsonConverterProvider : JsonConverterProvider
    {
        private readonly Action<IList<JsonConverter>> appConvertersRegistrar;

        public CommonJsonConverterProvider(Action<IList<JsonConverter>> appConvertersRegistrar)
        {
            this.appConvertersRegistrar = appConvertersRegistrar;
        }

        public override void AddConverters(IList<JsonConverter> container)
        {
            ExceptionHelper.ThrowIfNull(container, nameof(container));

            // The common converters are added first, so the application callback sees them in the
            // list and can add its own after them.
            container.Add(new Daldalio.Adaxes.Web.Common.Http.ExceptionJsonConverter());
            container.Add(new ExchangeEmailAddressConverter());

            // A null registrar is allowed, in which case only the common converters are
            // registered.
            appConvertersRegistrar?.Invoke(container);
        }
    }
}
