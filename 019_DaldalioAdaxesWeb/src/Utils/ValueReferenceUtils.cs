using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Utils {
	/// <summary>
	/// Contains various utility methods for processing value references.
	/// </summary>
	internal static class ValueReferenceUtils {
		/// <summary>
		/// Resolves the expression on behalf of the authenticated user's object.
		/// </summary>
		/// <param name="expression">Value reference expression.</param>
		/// <param name="httpContext">Defines the HTTP context of  a request.</param>
		/// <param name="ignoreInvalidValueReferences">
		/// Specifies whether an exception should be thrown
		/// when there are invalid value references in the expression.
		/// </param>
		/// <returns>The result of the evaluation of the expression.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="httpContext"/> is null.
		/// </exception>
		/// <exception cref="ResolveValueReferenceException">
		/// The authenticated user has no directory object.
		/// <br/> -or-
		/// <paramref name="ignoreInvalidValueReferences"/> is false
		/// and the value expression contains any invalid value reference.
		/// </exception>
		public static string ResolveOnCurrentUser(string expression,
			IHttpContext httpContext, bool ignoreInvalidValueReferences ) {
			// Text without references, or with a malformed item, is only unescaped and needs no
			// signed-in user object.
			if ( ! ValueReferenceUtils.ContainValueReferences( expression ) ) {
				return AdmValueReferenceUtils.Instance.Unescape( expression );
			}

			AuthenticatedUserInfo currentUser = AuthenticatedUserInfo.GetCurrentUserInfo( httpContext );
			// A null user object ends in an exception whose message depends on whether the user's
			// domain is unmanaged.
			if ( currentUser.AdmObject == null ) {
				string message;
				if ( currentUser.IsUserFromUnmanagedDomain ) {
					PrincipalCracker principalCracker =
						new PrincipalCracker( httpContext.CurrentUser.Name );
					message = string.Format( CultureInfo.CurrentCulture,
						Strings.YourDomainInNotManagedTemplate, principalCracker.NormalizedDomainName );
				} else {
					message = Strings.YouNotAllowedReadYourProps;
				}
				throw new ResolveValueReferenceException( message );
			}

			return Resolve( expression, ( IAdmTop )currentUser.AdmObject, httpContext, ignoreInvalidValueReferences );
		}

		/// <summary>
		/// Resolves the expression on behalf of the specified object.
		/// </summary>
		/// <param name="expression">Value reference expression.</param>
		/// <param name="admObject">Specifies the directory object.</param>
		/// <param name="httpContext">Defines the HTTP context of  a request.</param>
		/// <param name="ignoreInvalidValueReferences">
		/// Specifies whether an exception should be thrown
		/// when there are invalid value references in the expression.
		/// </param>
		/// <returns>The result of the evaluation of the expression.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="admObject"/> is null.</exception>
		/// <exception cref="ResolveValueReferenceException">
		/// <paramref name="ignoreInvalidValueReferences"/> is false
		/// and the value expression contains any invalid value reference.
		/// </exception>
		public static string Resolve( string expression,
			IAdmTop admObject, IHttpContext httpContext, bool ignoreInvalidValueReferences ) {
			// This fixed key must match the one used by ValueReferenceProcessor so both paths
			// treat the expression alike.
			const string expressionPropertyName = "9B96EC64-A5CD-4D02-9FA3-DC42675258C8";
			ResolveValueReferenceContext context = ValueReferenceUtils.CreateContext(
				admObject, httpContext );
			ValueReferenceResolver resolver = new ValueReferenceResolver(
				new Dictionary<string, object[]>( 1 ) {
					{ expressionPropertyName, new object[] { expression } }
				}, context );

			// Validation runs before resolution so that invalid references throw instead of
			// resolving quietly.
			if ( ! ignoreInvalidValueReferences ) {
				PropertyValueWithValueReferences resolvedValueReferences = null;
				if ( resolver.ValuesWithValueReferences.ContainsKey( expressionPropertyName ) ) {
					PropertyValueWithValueReferences[] resolvedPropertyValues =
						resolver.ValuesWithValueReferences[expressionPropertyName];
					// Only a single resolved value is checked; any other count skips validation.
					if ( resolvedPropertyValues.Length == 1 ) {
						resolvedValueReferences = resolvedPropertyValues[0];
					}
				}
				if ( resolvedValueReferences != null )
					ValueReferenceUtils.EnsureAllValueReferencesAreValid( resolvedValueReferences );
			}

			// The argument is passed as true, the same as in
			// ValueReferenceProcessor.ResolveExpressions.
			IDictionary<string, object[]> resolvedProperties = resolver.ResolveAllValueReferences( true );
			object[] resolvedExpression;
			if ( !resolvedProperties.TryGetValue( expressionPropertyName, out resolvedExpression ) )
				return null;
			if ( resolvedExpression == null || resolvedExpression.Length == 0 )
				return null;
			// The cast assumes the resolver returns a string for a string expression and throws
			// InvalidCastException otherwise.
			return ( string )resolvedExpression[0];
		}

		private static bool ContainValueReferences( string str ) {
			if ( str == null )
				throw new ArgumentNullException( "str" );

			ValueReferenceExpression expression = new ValueReferenceExpression( str );
			foreach ( ValueReferenceExpressionItem expressionItem in expression.Items ) {
				// An invalid item counts as a reference, so the expression goes through the
				// resolver, which can report it, rather than being only unescaped.
				if ( expressionItem.ValueReference != null || ! expressionItem.IsValid )
					return true;
			}
			return false;
		}

		private static ResolveValueReferenceContext CreateContext( IAdmTop admObject, IHttpContext httpContext ) {
			// Retrieve the service to read the schema.
			IAdmService service = AdaxesServiceFactory.Instance.GetNearestService( httpContext );
			IServiceDirectorySchema serviceSchema = ( IServiceDirectorySchema )service.Schema;
			// Initialize the value reference context.
			// Aliases resolver is based on service schema.
			IPropertyAliasResolver aliasesResolver = new SchemaBasedPropertyAliasResolver(
				( ( IADs )admObject ).Class, serviceSchema, new AdmAttributeAliasProvider().GetAliases( service ) );
			// Values are read directly from the directory object.
			IPropertyValueRetriever valueRetriever = new AdmTopPropertyValueRetriever( admObject );
			// Property syntax is detected through the service schema.
			IPropertySyntaxDetector syntaxDetector = new ServiceSchemaPropertySyntaxDetector( serviceSchema );

			ResolveValueReferenceContext context = new ResolveValueReferenceContext( aliasesResolver, valueRetriever, syntaxDetector );
			context.RegisterValueModifier( AttributeNames.UserPrincipalName, new UpnGeneratedValueModifier(
				context.DirectoryTypes, AdsiHelper.GetObjectDomain( ( ( IADs )admObject ).ADsPath ), null ) );
			return context;
		}

		private static void EnsureAllValueReferencesAreValid( PropertyValueWithValueReferences valueWithValueReferences ) {
			if ( valueWithValueReferences.InvalidValueReferences.Count == 0 ) {
				return;
			}

			// Invalid value references are enclosed and separated with commas.
			string errorMessage = ValueReferenceUtils.BuildErrorMessage( valueWithValueReferences.InvalidValueReferences,
				Strings.InvalidValueRefTemplate, Strings.InvalidValueRefsTemplate );
			throw new ResolveValueReferenceException( errorMessage );
		}

		/// <summary>
		/// Same list format as ValueReferenceProcessor.BuildWarningMessage, but the expression is
		/// not included in the message.
		/// </summary>
		private static string BuildErrorMessage( IList<string> valueReferences,
			string singleValueReferenceMessage, string multipleValueReferenceMessage ) {
			if ( valueReferences.Count == 0 )
				return string.Empty;
			if ( valueReferences.Count == 1 ) {
				return string.Format( CultureInfo.CurrentCulture, singleValueReferenceMessage,
					FormattedMessageUtils.EnclosePropertyValue( valueReferences[0], false ) );
			}

			// Enumerate all value references but the last one, separated by commas.
			StringBuilder builder = new StringBuilder();
			for ( int i = 0; i < valueReferences.Count - 1; ++i ) {
				builder.Append( FormattedMessageUtils.EnclosePropertyValue( valueReferences[i], false ) );
				if ( i < valueReferences.Count - 2 ) {
					builder.Append( ", " );
				}
			}
			string singleValueReferences = valueReferences[valueReferences.Count - 1];
			return string.Format( CultureInfo.CurrentCulture, multipleValueReferenceMessage,
				builder, FormattedMessageUtils.EnclosePropertyValue( singleValueReferences, false ) );
		}
	}
}
