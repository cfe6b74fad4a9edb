/*
 * Resolves value-reference expressions against a directory object or the authenticated user, and
 * returns the first resolved value in DTO form. The string and object overloads all funnel into
 * Resolve(ResolveValueReferencesParams). That method sets a custom localization context, builds a
 * context from the service schema, attribute aliases and a property value retriever, runs
 * ValueReferenceResolver on a one-entry dictionary, and can collect invalid references. The
 * Criteria overloads hand the same kind of context to Criteria.ResolveValueReferences. Empty
 * results become null, and the ThrowIfEmptyResult option turns null into a
 * ResolveValueReferencesException.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils.ValueReferences
{
	[ServiceRegistration(typeof(IValueReferenceUtils))]
	public class ValueReferenceUtils : IValueReferenceUtils
	{
		private readonly IAdaxesService adaxesService;
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
		private readonly ILocalizationContextInitializer localizationContextInitializer;
		private readonly IDirectoryPropertyValueConverter valueConverter;

		public ValueReferenceUtils(
			IAdaxesService adaxesService,
			IAuthenticatedUserInfoProvider authUserInfoProvider,
			ILocalizationContextInitializer localizationContextInitializer,
			IDirectoryPropertyValueConverter valueConverter)
		{
			this.adaxesService = adaxesService;
			this.authUserInfoProvider = authUserInfoProvider;
			this.localizationContextInitializer = localizationContextInitializer;
			this.valueConverter = valueConverter;
		}

		public string Resolve(
			string expression,
			IDirectoryObject admObject,
			string propertyName)
		{
			return Resolve(expression, admObject, propertyName, ResolveValueReferenceOptions.None);
		}

		public string Resolve(
			string expression,
			IDirectoryObject admObject,
			string propertyName,
			ResolveValueReferenceOptions options)
		{
			// The object overload is asked for a String result, and a null result passes through
			// this cast as null.
			return (string) Resolve(
				expression,
				admObject,
				propertyName,
				DirectoryValueType.String,
				options);
		}

		public object Resolve(
			string expression,
			IDirectoryObject admObject,
			string propertyName,
			DirectoryValueType resultType,
			ResolveValueReferenceOptions options)
		{
			// A null object fails here, before any parameters are built.
			if (admObject is null)
			{
				throw new ArgumentNullException(nameof(admObject));
			}

			var args = new ResolveValueReferencesParams()
			{
				Expression = expression,
				DirectoryObject = admObject,
				PropertyName = propertyName,
				Options = options,
				ResultType = resultType
			};
			return Resolve(args);
		}

		public string Resolve(
			string expression,
			IDirectoryObject admObject,
			string propertyName,
			out string[] invalidValueReferences)
		{
			return Resolve(expression, admObject, propertyName, out invalidValueReferences, ResolveValueReferenceOptions.None);
		}

		public string Resolve(
			string expression,
			IDirectoryObject admObject,
			string propertyName,
			out string[] invalidValueReferences,
			ResolveValueReferenceOptions options)
		{
			var args = new ResolveValueReferencesParams()
			{
				Expression = expression,
				DirectoryObject = admObject,
				PropertyName = propertyName,
				Options = options,
				ResultType = DirectoryValueType.String,
				ReturnInvalidValueReferences = true,
			};
			// The core method fills InvalidValueReferences on args as a side effect, so it must be
			// read after the call. For an empty expression it is an empty array.
			var result = (string) Resolve(args);
			invalidValueReferences = args.InvalidValueReferences;

			return result;
		}

		public object Resolve(ResolveValueReferencesParams parameters)
		{
			ExceptionHelper.ThrowIfNull(parameters, nameof(parameters));

			// The using declaration keeps the custom localization context active until return,
			// covering resolution, conversion and the final validation.
			using var localizationContextInit = this.localizationContextInitializer.SetCustomContext();

			object result;
			if (string.IsNullOrEmpty(parameters.Expression))
			{
				// A null or empty expression builds no resolver, reports no invalid references and
				// yields null. Validation below still runs, so ThrowIfEmptyResult still throws.
				parameters.InvalidValueReferences = Array.Empty<string>();
				result = null;
			}
			else
			{
				// With no property name, a fixed key only labels the dictionary slot for the
				// expression, and the lookup below reads back the same key.
				var propertyName = parameters.PropertyName ?? "9B96EC64-A5CD-4D02-9FA3-DC42675258C8";
				var context = this.CreateContext(parameters.DirectoryObject, parameters.CustomProperties);
				var resolver = new ValueReferenceResolver(
					new Dictionary<string, object[]>() {[propertyName] = new object[] {parameters.Expression}},
					context);

				if (parameters.ReturnInvalidValueReferences)
				{
					// Invalid references are flattened across every value of every entry; with one
					// entry, that is just this expression's.
					var allInvalidValueReferences = resolver.ValuesWithValueReferences
						.SelectMany(x => x.Value.SelectMany(y => y.InvalidValueReferences));
					parameters.InvalidValueReferences = allInvalidValueReferences.ToArray();
				}

				// Only the first resolved value is kept. For example, a key that resolves to
				// ["Sales", "HR"] yields "Sales". A missing key, a null array or an empty array
				// all give null.
				if (resolver.ResolveAllValueReferences(true)
						.TryGetValue(propertyName, out var values)
					&& values?.Length > 0)
				{
					result = values[0];
				}
				else
				{
					result = null;
				}

				// Adaxes resolves to empty string, but no reason to break expected behavior
				if (result is string str && string.IsNullOrEmpty(str))
				{
					result = null;
				}

				// When a property name was given, conversion is keyed by that name; otherwise the
				// requested ResultType drives it. The auth-user string overloads pass a null name
				// with String.
				if (result != null)
				{
					if (parameters.PropertyName != null)
					{
						result = this.valueConverter.ToDto(parameters.PropertyName, result);
					}
					else
					{
						result = this.valueConverter.ToDto(parameters.ResultType, result);
					}
				}
			}

			// This runs on both branches so that the empty-expression case also honours
			// ThrowIfEmptyResult.
			ValidateResolvingResult(parameters.Expression, parameters.Options, result);

			return result;
		}

		public Criteria Resolve(Criteria criteria, IDirectoryObject admObject, out string[] warnings)
		{
			ExceptionHelper.ThrowIfNull(admObject, nameof(admObject));

			// No custom properties are passed, so values come only from the object.
			var valueRefContext = this.CreateContext(admObject, null);

			return criteria.ResolveValueReferences(valueRefContext,
				CriteriaResolveValueReferenceOptions.None,
				out warnings);
		}

		public DN ResolveDN(string expression, IDirectoryObject admObject, ResolveValueReferenceOptions options)
		{
			// A null property name means the value is converted by the String result type before
			// it is parsed as a DN.
			var result = this.Resolve(expression, admObject, null, options);
			// An empty or unresolved result returns null here, unless ThrowIfEmptyResult was set,
			// in which case Resolve has already thrown.
			if (string.IsNullOrEmpty(result))
			{
				return null;
			}

			try
			{
				return new DN(result);
			}
			catch (InvalidDNException exc)
			{
				throw new ResolveValueReferencesException(
					string.Format(
						CultureInfo.CurrentCulture,
						Strings.ResolveValRefsInvalidDNTemplate,
						expression,
						result),
					exc);
			}
		}

		public string ResolveOnAuthUser(string expression)
		{
			return this.ResolveOnAuthUser(expression, ResolveValueReferenceOptions.None);
		}

		public string ResolveOnAuthUser(string expression, ResolveValueReferenceOptions options)
		{
			var authUser = this.authUserInfoProvider.GetAuthUser();
			return this.Resolve(expression, authUser, null, options);
		}

		public string ResolveOnAuthUser(string expression, out string[] invalidValueReferences)
		{
			return this.ResolveOnAuthUser(expression, out invalidValueReferences, ResolveValueReferenceOptions.None);
		}

		public string ResolveOnAuthUser(string expression, out string[] invalidValueReferences,
			ResolveValueReferenceOptions options)
		{
			var authUser = this.authUserInfoProvider.GetAuthUser();
			return this.Resolve(expression, authUser, null, out invalidValueReferences, options);
		}

		public DirectoryValueDto ResolveOnAuthUser(DirectoryValueDto input, string propertyName)
		{
			ExceptionHelper.ThrowIfNull(input, nameof(input));
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

			// Only a value that converts to a string can hold an expression; a value of any other
			// type comes back unchanged.
			if (!(this.valueConverter.FromDto(input.Value, input.Type, null) is string expression))
			{
				return input;
			}

			var authUser = this.authUserInfoProvider.GetAuthUser();
			// Because a property name is passed, conversion is keyed by that name, and the result
			// type argument is not used.
			var resolvedExpression = this.Resolve(expression, authUser, propertyName, default(DirectoryValueType), ResolveValueReferenceOptions.None);

			return DirectoryValueDto.Create(resolvedExpression);
		}

		public Criteria ResolveOnAuthUser(Criteria criteria, out string[] warnings)
		{
			// Null criteria, or criteria without value references, skip the auth-user lookup;
			// warnings are then null, not an empty array.
			if (criteria is null || !criteria.HasValueReferences())
			{
				warnings = null;
				return criteria;
			}
			var authUser = this.authUserInfoProvider.GetAuthUser();
			return this.Resolve(criteria, authUser, out warnings);
		}

		public DN ResolveDNOnAuthUser(string expression, ResolveValueReferenceOptions options)
		{
			var authUser = this.authUserInfoProvider.GetAuthUser();
			return this.ResolveDN(expression, authUser, options);
		}

		/// <summary>
		/// The context combines an alias resolver built from the object's class, the service schema
		/// and the attribute aliases; a value retriever; and a syntax detector on the same schema.
		/// admObject.Class is read, so admObject must be non-null here.
		/// </summary>
		private ResolveValueReferenceContext CreateContext(
			IDirectoryObject admObject,
			IDictionary<string, object> customProps)
		{
			var directorySchema = (IServiceDirectorySchema) this.adaxesService.Schema;

			var aliasResolver = new SchemaBasedPropertyAliasResolver(
				admObject.Class,
				directorySchema,
				this.adaxesService.GetAttributeAliases()
			);

			var propertyValueRetriever = this.CreateValueRetriever(admObject, customProps);

			var propertySyntaxDetector = new ServiceSchemaPropertySyntaxDetector(directorySchema);

			return new ResolveValueReferenceContext(aliasResolver, propertyValueRetriever, propertySyntaxDetector);
		}

		private IPropertyValueRetriever CreateValueRetriever(
			IDirectoryObject admObject,
			IDictionary<string, object> customProps)
		{
			CustomPropertyValueRetriever customPropertyValueRetriever = null;
			// Custom values get their own retriever only when at least one is supplied.
			if (!(customProps is null || customProps.Count == 0))
			{
				customPropertyValueRetriever = new CustomPropertyValueRetriever();
				foreach (var item in customProps)
				{
					customPropertyValueRetriever.AddCustomValue(item.Key, item.Value);
				}
			}

			if (!(admObject is null))
			{
				// This cast throws InvalidCastException for any IDirectoryObject that does not
				// also implement IRawAdapteeProvider.
				var admObjectRetriever = (IRawAdapteeProvider<Interop.Adsi.IAdmTop>) admObject;

				IPropertyValueRetriever valueRetriever;
				// An adaptee that supplies its own retriever is used as it is; otherwise values
				// are read directly from the raw adaptee.
				if (admObjectRetriever.Adaptee is IPropertyValueRetrieverProvider retrieverProvider)
				{
					valueRetriever = retrieverProvider.GetRetriever();
				}
				else
				{
					valueRetriever = new AdmTopPropertyValueRetriever(admObjectRetriever.Adaptee);
				}

				if (customPropertyValueRetriever is null)
				{
					return valueRetriever;
				}

				// The custom retriever is listed before the object's retriever in the composite.
				return new CompositePropertyValueRetriever(
					customPropertyValueRetriever,
					valueRetriever);
			}
			else if (!(customPropertyValueRetriever is null))
			{
				return customPropertyValueRetriever;
			}

			// With neither an object nor custom values, an empty composite is returned, leaving
			// references nothing to read from.
			return new CompositePropertyValueRetriever(Array.Empty<IPropertyValueRetriever>());
		}

		private static void ValidateResolvingResult(
			string expression,
			ResolveValueReferenceOptions options,
			object result)
		{
			// HasFlag makes the check apply even when other flags are combined with it. Empty
			// strings were already turned into null, so they throw too.
			if (options.HasFlag(ResolveValueReferenceOptions.ThrowIfEmptyResult) && result is null)
			{
				throw new ResolveValueReferencesException(
					string.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorResolvingValRefsIsEmptyTemplate,
						expression
					));
			}
		}
	}
}
