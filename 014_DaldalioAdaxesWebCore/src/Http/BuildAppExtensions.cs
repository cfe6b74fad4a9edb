/*
 * Builds and wires a WebApplication from caller options. BuildApp seeds BuildAppOptions with
 * defaults, lets the configure callback change them, and then reads them to register MVC, JSON
 * settings, authentication and the Autofac container. After Build it assembles the middleware
 * pipeline in a fixed order, ending with authentication, authorization and controller endpoints.
 * The JSON lambdas hold the options object and read it when the options are actually built.
 */
using Autofac;
using Autofac.Core;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Daldalio.Adaxes.Web.Core.Http
{
	public static class BuildAppExtensions
	{
		public static WebApplication BuildApp(this WebApplicationBuilder builder, Action<BuildAppOptions> configure)
		{
			ExceptionHelper.ThrowIfNull(builder, "builder");
			ExceptionHelper.ThrowIfNull(configure, "configure");

			// GetCallingAssembly gives the assembly whose code called BuildApp. Its attributed
			// services are registered in the container below unless configure replaces
			// AppAssembly.
			var builderOptions = new BuildAppOptions
			{
				AppAssembly = Assembly.GetCallingAssembly(),
			};
			// Defaults are added before configure runs, so the callback can see, remove or extend
			// them.
			builderOptions.AutofacModules.Add(new CoreModule());
			builderOptions.AppPartAssemblies.Add(typeof(CoreModule).Assembly);

			configure(builderOptions);

			builder.Services.AddHttpContextAccessor();
			builder.Services.AddControllers(
				options =>
				{
					options.Filters.Add<VerifyRequestSignatureFilter>();
					options.Filters.Add<ApiExceptionFilterAttribute>();
					// Without this formatter, a string returned by an action goes to the remaining
					// formatters, such as JSON, instead of being written as plain text.
					options.OutputFormatters.RemoveType<StringOutputFormatter>();
				})
				.AddApplicationParts(builderOptions.AppPartAssemblies)
				.ConfigureApiBehaviorOptions(options => 
				{
					options.InvalidModelStateResponseFactory = (context) => 
					{
						// Binding and validation failures are wrapped in InvalidRequestException
						// and pass through the same error-result conversion as the exception
						// filter, so both produce the same response shape.
						return new InvalidRequestException(null, context.ModelState).ToErrorResult().ToActionResult();
					};
				});

			builder.Services.AddOptions<JsonOptions>().Configure(opts =>
			{
				opts.JsonSerializerOptions.PropertyNameCaseInsensitive = true;
				opts.JsonSerializerOptions.IncludeFields = true;
				opts.JsonSerializerOptions.AllowOutOfOrderMetadataProperties = true;
				opts.JsonSerializerOptions.MaxDepth = 64;

				// configure polymorphism
				opts.JsonSerializerOptions.TypeInfoResolver = new DefaultJsonTypeInfoResolver()
				{
					Modifiers =
					{
						(typeInfo) =>
						{
							// Types without an entry in DerivedTypes keep the default contract.
							// The ??= keeps polymorphism options that are already present, such as
							// ones from attributes, and appends the configured derived types to
							// them.
							if (!builderOptions.JsonSerializer.DerivedTypes.TryGetValue(typeInfo.Type, out JsonDerivedType[] derivedTypes))
							{
								return;
							}

							typeInfo.PolymorphismOptions ??= new JsonPolymorphismOptions();

							foreach (JsonDerivedType derivedType in derivedTypes)
							{
								typeInfo.PolymorphismOptions.DerivedTypes.Add(derivedType);
							}
						}
					}
				};
			}).Configure<ICryptoManager>((opts, cryptoManager) =>
			{
				// ICryptoManager is resolved from the container when the options are built.
				// System.Text.Json uses the first listed converter that accepts a type, so these
				// two core converters take precedence over caller converters for the same type.
				opts.JsonSerializerOptions.Converters.Add(
						new EncryptedStringJsonConverter(cryptoManager.Decrypt));
				opts.JsonSerializerOptions.Converters.Add(
						new ExceptionJsonConverter());

				// When Converters is null, only the two core converters are added.
				if (builderOptions.JsonSerializer.Converters != null)
				{
					foreach (var converter in builderOptions.JsonSerializer.Converters)
					{
						opts.JsonSerializerOptions.Converters.Add(converter);
					}
				}
			});

			builder.Services.AddEndpointsApiExplorer();
			builder.Services.AddSwaggerGen();

			builder.Services.AddAuthentication("AdmAuth").AddAdmAuth();

			// Modules are registered in list order, then attributed services, then the caller's
			// ConfigureContainer. Because Autofac's last registration wins by default, the
			// callback can override earlier registrations.
			builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory())
				.ConfigureContainer<ContainerBuilder>(
					(_, containerBuilder) =>
					{
						foreach (IModule module in builderOptions.AutofacModules)
						{
							containerBuilder.RegisterModule(module);
						}

						containerBuilder.RegisterServicesViaAttributes(builderOptions.AppAssembly);

						builderOptions.ConfigureContainer?.Invoke(containerBuilder);
					});

			WebApplication app = builder.Build();

			app.UseRequestLocalization(options =>
			{
				options.SetDefaultCulture("en-US");

				var cultures = new List<CultureInfo>();

				// Names the runtime cannot resolve throw CultureNotFoundException and are left out
				// instead of failing startup.
				string[] defaultCultureNames = ["en-US", "en", "de-DE", "de-GE", "de", "fr-FR", "fr"];

				foreach (var cultureName in defaultCultureNames)
				{
					try
					{
						cultures.Add(CultureInfo.GetCultureInfo(cultureName));
					}
					catch (CultureNotFoundException)
					{
						// omiting culture from list due to runtime being misconfigured
					}
				}

				if (builderOptions.SupportedCultures != null)
				{
					foreach (var addCulture in builderOptions.SupportedCultures)
					{
						// An extra culture is skipped when its exact Name appears in the fixed
						// list, even if that name failed to resolve. For example, with
						// SupportedCultures [en-US, ru-RU] only ru-RU is appended. Duplicates
						// within SupportedCultures are not filtered.
						if (Array.IndexOf(defaultCultureNames, addCulture.Name) < 0)
						{
							cultures.Add(addCulture);
						}
					}
				}

				options.SupportedCultures = cultures;
				options.SupportedUICultures = cultures;
			});

			if (app.Environment.IsDevelopment())
			{
				app.UseSwagger();
				app.UseSwaggerUI();
			}

			// Logging comes before the file middleware, so static file requests pass through it
			// too.
			app.UseMiddleware<LogRequestMiddleware>();

			if (builderOptions.UseDefaultFiles)
			{
				// UseDefaultFiles only rewrites the request path, so it must run before
				// UseStaticFiles to take effect.
				app.UseDefaultFiles();
			}

			app.UseStaticFiles();

			if (builderOptions.IndexMiddlewareType != null)
			{
				app.UseMiddleware(builderOptions.IndexMiddlewareType);
			}

			// This type is passed to UseMiddleware without a null check, so configure must set it;
			// the other two middleware types are optional.
			app.UseMiddleware(builderOptions.InitAdaxesServiceMiddlewareType);
			if (builderOptions.InitActiveConfigurationMiddlewareType != null)
			{
				app.UseMiddleware(builderOptions.InitActiveConfigurationMiddlewareType);
			}

			// Request state is initialized before authentication and authorization run.
			app.UseMiddleware<InitRequestStateMiddleware>().UseAuthentication().UseAuthorization();

			app.MapControllers();

			return app;
		}

		/// <summary>
		/// Registers each assembly as an MVC application part so that its controllers are
		/// discovered.
		/// </summary>
		private static IMvcBuilder AddApplicationParts(this IMvcBuilder builder, IEnumerable<Assembly> assemblies)
		{
			foreach (var asmbl in assemblies)
			{
				builder.AddApplicationPart(asmbl);
			}

			return builder;
		}
	}
}
