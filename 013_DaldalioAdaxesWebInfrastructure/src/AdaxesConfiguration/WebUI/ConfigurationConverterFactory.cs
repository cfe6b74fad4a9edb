/*
 * Creates configuration converters through factory delegates that Autofac supplies. Each list
 * method first calls contextCreator and then passes that single context to the matching list
 * factory. Converters returned by one call therefore share a context, while every separate call
 * invokes contextCreator again. The generic method resolves one converter directly from the
 * component context.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
	[ServiceRegistration(typeof(IConfigurationConverterFactory))]
	public class ConfigurationConverterFactory : IConfigurationConverterFactory
	{
		private Func<ConfigurationConverterContext> contextCreator;
		/// <summary>
		/// Autofac's parameterized Func relationship passes the given context into the converters'
		/// constructors. The converters shown here each take a ConfigurationConverterContext.
		/// </summary>
		private Func<ConfigurationConverterContext, IEnumerable<IConfigurationConverter>> converterCreator;
		private Func<ConfigurationConverterContext, IEnumerable<IRestApiConfigurationConverter>> restApiConverterCreator;
		private IComponentContext componentContext;

		public ConfigurationConverterFactory(Func<ConfigurationConverterContext> contextCreator,
			Func<ConfigurationConverterContext, IEnumerable<IConfigurationConverter>> converterCreator
			, Func<ConfigurationConverterContext, IEnumerable<IRestApiConfigurationConverter>> restApiConverterCreator,
			IComponentContext componentContext)
		{
			ExceptionHelper.ThrowIfNull(contextCreator, nameof(contextCreator));
			ExceptionHelper.ThrowIfNull(converterCreator, nameof(converterCreator));
			ExceptionHelper.ThrowIfNull(restApiConverterCreator, nameof(restApiConverterCreator));
			ExceptionHelper.ThrowIfNull(componentContext, nameof(componentContext));

			this.contextCreator = contextCreator;
			this.converterCreator = converterCreator;
			this.restApiConverterCreator = restApiConverterCreator;
			this.componentContext = componentContext;
		}

		public IEnumerable<IConfigurationConverter> CreateConfigurationConverters()
		{
			var context = contextCreator();

			return converterCreator(context);
		}

		public IEnumerable<IRestApiConfigurationConverter> CreateRestApiConfigurationConverters()
		{
			var context = contextCreator();

			return restApiConverterCreator(context);
		}

		public T CreateConfigurationConverter<T>()
			where T : IConfigurationConverter
		{
			// This path bypasses contextCreator, so the converter's context is whatever the
			// container supplies when it resolves T.
			return this.componentContext.Resolve<T>();
		}
	}
}
