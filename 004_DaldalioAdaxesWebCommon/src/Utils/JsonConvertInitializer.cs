/*
 * Sets up a JSON serializer settings object with two converter providers: the core one first, then
 * one that holds the shared converters used for server-client exchange.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Common.Utils.Json;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public static class JsonConvertInitializer
    {
        /// <summary>
        /// appConvertersRegistrar may be null. When it is given, it receives the same converter
        /// list after the shared converters are added, so an app can append or change entries.
        /// </summary>
        public static void Init(
            JsonSerializerSettings serializerSettings, 
            Action<IList<JsonConverter>> appConvertersRegistrar = null)
        {
            // The list order is the order in which the providers are passed to
            // JsonSerializerInitializer.
            var converterProviders = new List<JsonConverterProvider>
            {
                // 1. Smart converter that should be used by each app
                new CoreJsonConverterProvider(),

                // 2. Converters for server-client interop
                new CommonJsonConverterProvider(appConvertersRegistrar)
            };
            JsonSerializerInitializer.Init(serializerSettings, converterProviders);
        }

        /// <summary>
        /// Adds six shared converters, then hands the list to the app's callback.
        /// </summary>
        private class CommonJsonConverterProvider : JsonConverterProvider
        {
            private readonly Action<IList<JsonConverter>> appConvertersRegistrar;

            public CommonJsonConverterProvider(Action<IList<JsonConverter>> appConvertersRegistrar)
            {
                this.appConvertersRegistrar = appConvertersRegistrar;
            }

            public override void AddConverters(IList<JsonConverter> container)
            {
                container.Add(new Common.Http.ExceptionJsonConverter());
                container.Add(new ExchangeMailParametersJsonConverter());
                container.Add(new ExchangeEmailAddressConverter());
                container.Add(new ExchangeMailboxFeatureConverter());
                container.Add(new IPAddressConverter());
                container.Add(new BusinessUnitMembershipRuleConverter());
                // Runs last in this provider, so app converters follow the shared ones in the
                // list.
                appConvertersRegistrar?.Invoke(container);
            }
        }
    }
}
