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
	/// Resolves value references.
	/// Warns about invalid and circular value references.
	/// </summary>
	internal class ValueReferenceProcessor {
		/// <summary>
		/// Built once per processor and reused by every call to ResolveExpressions, so all
		/// expressions resolve against the same object and schema.
		/// </summary>
		private ResolveValueReferenceContext context;
		/// <summary>
		/// Case-insensitive keys match the comparer used for the source and result maps, so
		/// warnings can be looked up by any casing of the property name.
		/// </summary>
		private Dictionary<string, string[]> warnings =
			new Dictionary<string, string[]>( StringComparer.OrdinalIgnoreCase );

		/// <summary>
		/// Initializes a new instance of <see cref="ValueReferenceProcessor"/>.
		/// </summary>
		/// <param name="admObject">Specifies the directory object that will be processed.</param>
		/// <param name="httpContext">Specifies the HTTP context of a request.</param>
		/// <exception cref="ArgumentNullException">any parameter is null.</exception>
		public ValueReferenceProcessor( IAdmTop admObject, IHttpContext httpContext ) {
			// Both arguments are checked before GetNearestService, which reads httpContext, and
			// before admObject is cast to IADs.
			if ( admObject == null )
				throw new ArgumentNullException( "admObject" );
			if ( httpContext == null )
				throw new ArgumentNullException( "httpContext" );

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
			
			// Alias resolution and syntax detection both use the nearest service's schema, while
			// values come from admObject itself.
			this.context = new ResolveValueReferenceContext( aliasesResolver, valueRetriever, syntaxDetector );
			// Unqualified UPN values resolve against the domain taken from the object's ADsPath.
			this.context.RegisterValueModifier( AttributeNames.UserPrincipalName, new UpnGeneratedValueModifier(
				this.context.DirectoryTypes, AdsiHelper.GetObjectDomain( ( ( IADs )admObject ).ADsPath ), null ) );
		}

		/// <summary>
		/// Gets warnings about invalid and circular value references
		/// by property names associated with those warnings.
		/// </summary>
		public IDictionary<string, string[]> Warnings {
			get {
				return this.warnings;
			}
		}

		/// <summary>
		/// Resolves the value reference expression.
		/// Warnings about invalid and circular value references are placed to the <see cref="Warnings"/>.
		/// </summary>
		/// <param name="expression">Value reference expression.</param>
		/// <returns>The result of the evaluation of the expression.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="expression"/> is null.</exception>
		public object ResolveExpression( string expression ) {
			// Null and empty input are both rejected here, before a dictionary entry is built.
			ExceptionHelper.ThrowIfNullOrEmpty( expression, "expression" );

			Dictionary<string, object> source = new Dictionary<string, object>( 1 );
			// The single expression is keyed by a fixed GUID string so it can go through the
			// multi-property path; a real property of that name in the source would collide.
			source.Add( "9B96EC64-A5CD-4D02-9FA3-DC42675258C8", expression );
			IDictionary<string, object> resolved = this.ResolveExpressions( source );
			object result;
			// If the resolver drops the key or yields no value, ResolveExpressions leaves it out
			// of the result and the method returns null.
			if ( ! resolved.TryGetValue( "9B96EC64-A5CD-4D02-9FA3-DC42675258C8", out result ) )
				return null;
			return result;
		}

		/// <summary>
		/// Resolves the value references in expressions.
		/// Expressions that containes the value references
		/// are evaluated is such a way that the value references
		/// are replaced with the appropriate values.
		/// Warnings about invalid and circular value references are placed to <see cref="Warnings"/>.
		/// </summary>
		/// <param name="source">
		/// Mapping from property names (keys) to value reference expressions (values).
		/// </param>
		/// <returns>
		/// Mapping from property names (keys) to results
		/// produced by evaluation of the expressions (values).
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> is null.</exception>
		public IDictionary<string, object> ResolveExpressions( IDictionary<string, object> source ) {
			if ( source == null )
				throw new ArgumentNullException( "source" );

			// Warnings always reflect only the most recent call, so results from an earlier call
			// are lost.
			this.warnings.Clear();
			// A second key differing only in case from an earlier one makes Add throw
			// ArgumentException.
			Dictionary<string, object[]> sourceValues = new Dictionary<string, object[]>(
				source.Count, StringComparer.OrdinalIgnoreCase );
			foreach ( KeyValuePair<string, object> property in source )
				sourceValues.Add( property.Key, new object[] { property.Value } );

			ValueReferenceResolver resolver = new ValueReferenceResolver( sourceValues, this.context );
			// Each property is wrapped as a one-element array because the resolver works on
			// multi-valued properties.
			IDictionary<string, object[]> valuesWithResolvedRefs = resolver.ResolveAllValueReferences( true );
			Dictionary<string, object> result = new Dictionary<string, object>(
				valuesWithResolvedRefs.Count, StringComparer.OrdinalIgnoreCase );
			foreach ( KeyValuePair<string, object[]> resolvedProperty in valuesWithResolvedRefs ) {
				// A property whose resolved value is null or empty is left out of the result
				// entirely rather than mapped to null.
				if ( resolvedProperty.Value == null || resolvedProperty.Value.Length == 0 ) {
					continue;
				}
				// Only the first value is kept, matching the single value wrapped in on input.
				result.Add( resolvedProperty.Key, resolvedProperty.Value[0] );
			}
			// Warnings are gathered after resolution, once the resolver can report which
			// references are circular.
			foreach ( KeyValuePair<string, PropertyValueWithValueReferences[]> property
				in resolver.ValuesWithValueReferences ) {
				AddPropertyWarnings( property.Key, property.Value, resolver );
			}
			return result;
		}

		/// <summary>
		/// A property gets an entry in Warnings only when at least one of its values has an invalid
		/// or circular reference.
		/// </summary>
		private void AddPropertyWarnings( string propertyName,
			PropertyValueWithValueReferences[] values, ValueReferenceResolver valueReferenceResolver ) {
			List<string> warnings = new List<string>();

			foreach ( PropertyValueWithValueReferences value in values ) {
				// Add invalid value references warning.
				if ( value.InvalidValueReferences.Count > 0 ) {
					string invalidValueRefWarning = BuildWarningMessage( value.InvalidValueReferences,
						value.ToString(), Strings.InvalidValueRefTemplate, Strings.InvalidValueRefsTemplate );
					warnings.Add( invalidValueRefWarning );
				}

				// Add circular value references warning.
				List<string> circularValueReferences = new List<string>();
				IList<ValueReference> valueReferences = value.FindAllValueReferences();
				foreach ( ValueReference valueReference in valueReferences ) {
					if ( valueReferenceResolver.IsValueReferenceCircular( valueReference ) ) {
						circularValueReferences.Add( valueReference.ToString() );
					}
				}
				if ( circularValueReferences.Count > 0 ) {
					string circularValueRefWarning = BuildWarningMessage( circularValueReferences,
						value.ToString(), Strings.CircularValueRefTemplate, Strings.CircularValueRefsTemplate );
					warnings.Add( circularValueRefWarning );
				}
			}

			if ( warnings.Count > 0 ) {
				// Add would throw on a repeated property name; that cannot happen because the
				// warnings map is cleared at the start of each call.
				this.warnings.Add( propertyName, warnings.ToArray() );
			}
		}

		/// <summary>
		/// Both templates take the expression as their last argument; the multiple form takes the
		/// earlier references, the last reference, then the expression.
		/// </summary>
		private static string BuildWarningMessage( IList<string> valueReferences,
			string valueReferenceExpression, string singleValueReferenceMessage,
			string multipleValueReferenceMessage ) {
			if ( valueReferences.Count == 0 )
				return string.Empty;
			if ( valueReferences.Count == 1 ) {
				return string.Format( CultureInfo.CurrentCulture, singleValueReferenceMessage,
					FormattedMessageUtils.EnclosePropertyValue( valueReferences[0], false ),
					FormattedMessageUtils.EnclosePropertyValue( valueReferenceExpression, false ) );
			}

			// Enumerate all value references but the last one, separated by commas.
			StringBuilder builder = new StringBuilder();
			// For references a, b and c, the builder holds a and b separated by ", " and c goes
			// into its own format slot.
			for ( int i = 0; i < valueReferences.Count - 1; ++i ) {
				builder.Append( FormattedMessageUtils.EnclosePropertyValue( valueReferences[i], false ) );
				if ( i < valueReferences.Count - 2 ) {
					builder.Append( ", " );
				}
			}
			string singleValueReferences = valueReferences[valueReferences.Count - 1];
			return string.Format( CultureInfo.CurrentCulture, multipleValueReferenceMessage,
				builder, FormattedMessageUtils.EnclosePropertyValue( singleValueReferences, false ),
				FormattedMessageUtils.EnclosePropertyValue( valueReferenceExpression, false ) );
		}
	}
}
