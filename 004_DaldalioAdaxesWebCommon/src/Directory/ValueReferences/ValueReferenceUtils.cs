/*
 * Resolves expressions containing value references into plain strings, reading property values
 * from a given directory object or from the authenticated user. Each call builds a fresh context:
 * an alias resolver for the object's class, a property value retriever, a syntax detector and a
 * default UPN suffix taken from the object's domain. The expression is placed as the single value
 * of a placeholder property, and the resolver runs inside a custom localization context. Options
 * can wrap the retriever to encode values for LDAP filters, or make an empty result throw
 * ResolveValueReferencesException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Directory.ValueReferences
{
	public class ValueReferenceUtils : IValueReferenceUtils
	{
		private IAdaxesServiceProvider adaxesServiceProvider;
		private IAuthenticatedUserInfoProvider authUserInfoProvider;
		private IAdsiConvert adsiConvert;
		private IResourceProvider resourceProvider;
		private Utils.Localization.ILocalizationContextInitializer localizationContextInitializer;
		/// <summary>
		/// Fixed dictionary key that carries the expression through the resolver, which works on
		/// maps from property names to values. CreateResolver inserts the expression under this
		/// key, and ResoleValueReferences reads the result back from it.
		/// </summary>
		private const string fakePropertyName = "9B96EC64-A5CD-4D02-9FA3-DC42675258C8";

		public ValueReferenceUtils(
			IAdaxesServiceProvider adaxesServiceProvider,
			IAuthenticatedUserInfoProvider authUserInfoProvider,
			IAdsiConvert adsiConvert,
			IResourceProvider resourceProvider,
			ILocalizationContextInitializer localizationContextInitializer )
		{
			if ( adaxesServiceProvider == null )
			{
				throw new ArgumentNullException( "adaxesServiceProvider" );
			}
			if ( authUserInfoProvider == null )
			{
				throw new ArgumentNullException( "authUserInfoProvider" );
			}
			if ( adsiConvert == null )
			{
				throw new ArgumentNullException( "adsiConvert" );
			}
			if ( resourceProvider == null )
			{
				throw new ArgumentNullException( "resourceProvider" );
			}

			this.adaxesServiceProvider = adaxesServiceProvider;
			this.authUserInfoProvider = authUserInfoProvider;
			this.adsiConvert = adsiConvert;
			this.resourceProvider = resourceProvider;
			this.localizationContextInitializer = localizationContextInitializer;
		}

		public string Resolve( string expression, IAdmTopWrapper admObject )
		{
			return Resolve( expression, admObject, ResolveValueReferenceOptions.None );
		}

		/// <summary>
		/// A null or empty expression skips the resolver and yields an empty string. The
		/// empty-result check still runs afterwards, so with ThrowIfEmptyResult an empty expression
		/// throws as well.
		/// </summary>
		public string Resolve(
			string expression,
			IAdmTopWrapper admObject,
			ResolveValueReferenceOptions options )
		{
			if ( admObject == null )
			{
				throw new ArgumentNullException( "admObject" );
			}

			string resolvedString;
			if (string.IsNullOrEmpty(expression))
			{
				resolvedString = string.Empty;
			}
			else
			{
				ValueReferenceResolver resolver = CreateResolver( expression, admObject, options );
				resolvedString = this.ResoleValueReferences( resolver );
			}

			ValidateResolvingResult( expression, options, resolvedString );

			return resolvedString;
		}

		public string Resolve( string expression,
			IAdmTopWrapper admObject,
			out string[] invalidValueReferences )
		{
			return Resolve( expression, admObject, out invalidValueReferences, ResolveValueReferenceOptions.None );
		}

		/// <summary>
		/// Works like the options overload above but also reports invalid references. They are
		/// gathered from the resolver's parsed values before resolving, across every property and
		/// value it holds, which here means the one placeholder value. An empty expression gives an
		/// empty array.
		/// </summary>
		public string Resolve(
			string expression,
			IAdmTopWrapper admObject,
			out string[] invalidValueReferences,
			ResolveValueReferenceOptions options )
		{
			if ( admObject == null )
			{
				throw new ArgumentNullException( "admObject" );
			}

			string resolvedString;
			if ( string.IsNullOrEmpty( expression ) )
			{
				invalidValueReferences = new string[0];
				resolvedString = string.Empty;
			}
			else
			{
				ValueReferenceResolver resolver = CreateResolver( expression, admObject, options );
				var values = resolver.ValuesWithValueReferences;

				var invalidRefs = new List<string>();

				foreach ( var kvp in values )
				{
					foreach ( var value in kvp.Value )
					{
						foreach ( var invalidRef in value.InvalidValueReferences )
						{
							invalidRefs.Add( invalidRef );
						}
					}
				}

				invalidValueReferences = invalidRefs.ToArray();

				resolvedString = this.ResoleValueReferences( resolver );

			}
			ValidateResolvingResult( expression, options, resolvedString );

			return resolvedString;
		}

		public string ResolveOnAuthUser( string expression )
		{
			return ResolveOnAuthUser( expression, ResolveValueReferenceOptions.None );
		}

		/// <summary>
		/// Looks up the authenticated user and resolves against it; a null user is rejected by
		/// Resolve with ArgumentNullException.
		/// </summary>
		public string ResolveOnAuthUser( string expression, ResolveValueReferenceOptions options )
		{
			var authUser = authUserInfoProvider.GetAuthUser();

			return Resolve( expression, authUser, options );
		}


		public string ResolveOnAuthUser( string expression, out string[] invalidValueReferences )
		{
			return ResolveOnAuthUser( expression, out invalidValueReferences, ResolveValueReferenceOptions.None );
		}

		public string ResolveOnAuthUser( string expression, out string[] invalidValueReferences, ResolveValueReferenceOptions options )
		{
			var authUser = authUserInfoProvider.GetAuthUser();

			return Resolve( expression, authUser, out invalidValueReferences, options );
		}

		/// <summary>
		/// Fetches the nearest service on each call, so schema and aliases are read anew every
		/// time. Aliases are resolved for the object's class, and values are read from the wrapped
		/// object. With EncodeForLdapFilter, that retriever is wrapped so values come out as filter
		/// text. The default UPN suffix is the domain name derived from the object's ADsPath.
		/// </summary>
		private ResolveValueReferenceContext CreateContext( IAdmTopWrapper admObject, ResolveValueReferenceOptions options )
		{
			var adaxesService = adaxesServiceProvider.GetNearestService();

			var schema = ( INtdsServiceSchema ) adaxesService.Schema;
			var propertyAliasResolver = new SchemaBasedPropertyAliasResolver(
				admObject.Class,
				schema,
				adaxesService.GetAttributeAliases()
				);

			IPropertyValueRetriever valueRetriever = new AdmTopPropertyValueRetriever( admObject.GetWrappedObject() );
			if ( options.HasFlag( ResolveValueReferenceOptions.EncodeForLdapFilter ) )
			{
				valueRetriever = new EncodeValuesForLdapFilterRetriever( valueRetriever );
			}

			var syntaxDetector = new ServiceSchemaPropertySyntaxDetector( schema );

			var context = new ResolveValueReferenceContext( propertyAliasResolver, valueRetriever, syntaxDetector );

			// The wrapped object is cast to IADs to get its path; an object that does not
			// implement IADs fails this cast.
			var admObjectPath = ( ( IADs ) admObject.GetWrappedObject() ).ADsPath;
			context.DefaultUpnSuffix = adsiConvert.GetObjectDomainName( new AdsPath( admObjectPath ) );

			return context;
		}

		/// <summary>
		/// Builds a one-entry map from the placeholder key to a one-element array holding the
		/// expression, which is the input form the resolver takes.
		/// </summary>
		private ValueReferenceResolver CreateResolver(
			string expression,
			IAdmTopWrapper admObject,
			ResolveValueReferenceOptions options )
		{
			var context = CreateContext( admObject, options );

			return new ValueReferenceResolver(
				new Dictionary<string, object[]>( 1 ) { { fakePropertyName, new object[] { expression } } },
				context );
		}

		/// <summary>
		/// The custom localization context is disposed when the block ends, even on exceptions. A
		/// missing key or a null or empty value array gives an empty string; otherwise the first
		/// value is cast to string.
		/// </summary>
		private string ResoleValueReferences( ValueReferenceResolver valueReferenceResolver )
		{
			using ( this.localizationContextInitializer.SetCustomContext() )
			{
				object[] value;
				if ( !valueReferenceResolver.ResolveAllValueReferences( true ).TryGetValue( fakePropertyName, out value ) )
				{
					return string.Empty;
				}

				if ( value == null || value.Length == 0 )
				{
					return string.Empty;
				}

				return ( string ) value[0];
			}
		}

		/// <summary>
		/// Throws only when ThrowIfEmptyResult is set and the result is null or empty. The message
		/// template is filled with the original expression using the current culture.
		/// </summary>
		private void ValidateResolvingResult( string expression, ResolveValueReferenceOptions options, string result )
		{
			if ( options.HasFlag( ResolveValueReferenceOptions.ThrowIfEmptyResult ) && string.IsNullOrEmpty( result ) )
			{
				string messageTemplate = this.resourceProvider.GetString( "Directory.ErrorResolvingValRefsIsEmptyTemplate_Srv" );
				throw new ResolveValueReferencesException( string.Format( CultureInfo.CurrentCulture, messageTemplate, expression ) );
			}
		}

		/// <summary>
		/// Decorator that returns the nested retriever's values unchanged and alters only how each
		/// value is turned into text for an LDAP filter.
		/// </summary>
		private class EncodeValuesForLdapFilterRetriever : PropertyValueRetriever
		{
			private IPropertyValueRetriever nestedRetriever;

			public EncodeValuesForLdapFilterRetriever( IPropertyValueRetriever nestedRetriever )
			{
				this.nestedRetriever = nestedRetriever;
			}

			public override object[] GetPropertyValues( string propertyName )
			{
				return this.nestedRetriever.GetPropertyValues( propertyName );
			}

			/// <summary>
			/// Checks run in order: null, DateTime, timestamp attributes, byte arrays, then the
			/// base conversion; the first match wins.
			/// </summary>
			public override string ConvertToString( string propertyName, object val, IPropertySyntaxDetector syntaxDetector )
			{
				if ( val == null )
				{
					// When filtering by NULL, such filter is interpeted as 
					// "property have no value", e.g. has no lastlogon timestamp. 
					// If an error occurs while getting a property, it must not be 
					// skipped, so NULL value is encoded.
					return @"\00";
				}
				else if ( val is DateTime )
				{
					return ( ( DateTime ) val ).ToGeneralizedTime();
				}

				// Timestamp attributes are recognised by name. A large-integer or long value is
				// read as a UTC file time and written in generalized time form, while the never
				// and unspecified markers become DateTime.MaxValue instead. Values of other types
				// for these attributes fall through to the checks below.
				if ( AttributeNames.TimestampAttributes.Contains( propertyName ) )
				{
					long? valLong = null;

					if ( val is IADsLargeInteger )
					{
						valLong = ( ( IADsLargeInteger ) val ).ToInt64();
					}
					else if ( val is long )
					{
						valLong = ( long ) val;
					}

					if ( valLong != null )
					{
						if ( valLong.Value.IsNever() || valLong.Value.IsUnspecified() )
						{
							return DateTime.MaxValue.ToGeneralizedTime();
						}
						else
						{
							return DateTime.FromFileTimeUtc( valLong.Value ).ToGeneralizedTime();
						}
					}
				}

				var val8 = val as byte[];
				if ( val8 != null )
				{
					// escape binary data to include in LDAP filter 
					// as octet strings (http://www.ietf.org/rfc/rfc2254.txt)
					// IMPORTANT: Output of this method IS NOT YET ACCEPTABLE for LDAP search
					// because it has backslash ('\') characters in it that have to be
					// escaped by done by caller code (Adaxes Engine).
					// If an octet string is split into 2 lines of escaped text,
					// the first line that ends with ')' must end with '\\'.
					return Transform.ToRfc2254HexString( val8 );
				}

				// Anything not handled above, such as strings or non-timestamp numbers, uses the
				// base conversion.
				return base.ConvertToString( propertyName, val, syntaxDetector );
			}
		}
	}
}
