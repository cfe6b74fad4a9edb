using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Common.Core;

namespace Daldalio.Adaxes.Web.Common.Directory.ValueReferences
{
	/// <summary>
	/// Turns property values entered with value references into expressions whose aliases are
	/// resolved against the target class.
	/// </summary>
	public class PropertyValueWithValueReferencesFactory : IPropertyValueWithValueReferencesFactory
	{
		private readonly IAdaxesService adaxesService;
		private readonly IAdmObjectProvider objectProvider;

		public PropertyValueWithValueReferencesFactory(IAdaxesService adaxesService,
			IAdmObjectProvider objectProvider )
		{
			if ( adaxesService == null )
			{
				throw new ArgumentNullException( "adaxesService" );
			}
			if ( objectProvider == null )
			{
				throw new ArgumentNullException( "objectProvider" );
			}

			this.adaxesService = adaxesService;
			this.objectProvider = objectProvider;
		}

		/// <summary>
		/// Throws if the value is null or the property name is null or empty. Two property names
		/// are handled in special ways, and every other value goes through
		/// TryCreateValueReferencesExpression unchanged.
		/// </summary>
		public object Create( object value, string propertyName, string targetObjectClassName )
		{
			if ( value == null )
			{
				throw new ArgumentNullException( "value" );
			}

			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty( propertyName, "propertyName" );

			if ( StringComparer.OrdinalIgnoreCase.Equals( "userParameters", propertyName ) )
			{
				// resolve alias-value pairs of butes
				UserParametersValue userParametersValue = value as UserParametersValue;
				// A userParameters value of another type is returned as it is.
				if ( userParametersValue == null )
				{
					return value;
				}

				userParametersValue.ProfilePath = TryCreateValueReferencesExpression(
					userParametersValue.ProfilePath, targetObjectClassName );

				userParametersValue.HomeDirectory = TryCreateValueReferencesExpression(
					userParametersValue.HomeDirectory, targetObjectClassName );

				userParametersValue.InitialProgram = TryCreateValueReferencesExpression(
					userParametersValue.InitialProgram, targetObjectClassName );

				userParametersValue.WorkDirectory = TryCreateValueReferencesExpression(
					userParametersValue.WorkDirectory, targetObjectClassName );

				return userParametersValue;
			}
			else if ( StringComparer.OrdinalIgnoreCase.Equals( "adm-UserOrGroupThatCanJoinComputerToDomain", propertyName ) )
			{
				object resultValue = TryCreateValueReferencesExpression(
					value, targetObjectClassName );

				Sid sid;
				if ( Sid.TryParse( resultValue as string, out sid ) )
				{
					DirectoryObjectKey key = new SidDirectoryObjectKey( sid );

					try
					{
						resultValue = this.objectProvider.GetObject( key ).GetObjectDN();
					}
					catch ( Exception )
					{
						// Exception on finding an\or on resolving may be excepted.
						// Exception on finding the object may be excepted, because 
						// the object may not exist yet, e.g. is being created now.
					}
				}
				return resultValue;
			}

			return TryCreateValueReferencesExpression( value, targetObjectClassName );
		}

		/// <summary>
		/// Returns the input unchanged when it is not a string. A string with no references comes
		/// back as a string, and otherwise the result is a ValueReferenceExpression rather than a
		/// string.
		/// </summary>
		public Object TryCreateValueReferencesExpression( Object propertyValue, string targetObjectClassName )
		{
			var propertyValueString = propertyValue as string;
			if ( propertyValueString == null )
			{
				// Only strings can contain value references.
				return propertyValue;
			}

			var refExpr = new ValueReferenceExpression( propertyValueString );
			if ( refExpr.FindAllValueReferences().Count == 0 )
			{
				// If there is no value references in attribute value, do not replace %> and %< with % symbols, 
				// because this strings may not be value references.
				// For instance, if MPR in userparms, we have an expression: "255.255.255.0/0.0.0.0/1/255.255%>++%<0.1"
				// It has all "%" symbols doubled. It must still work after this "reverse resolving".

				return propertyValueString.Replace( "%%", "%" );
			}

			var attributeAliases = this.adaxesService.GetAttributeAliases();

			IPropertyAliasResolver propertyAliasResolver;
			// With no class name, aliases are resolved without the schema.
			if ( string.IsNullOrEmpty( targetObjectClassName ) )
			{
				propertyAliasResolver = new PlainPropertyAliasResolver( attributeAliases );
			}
			else
			{
				var schema = ( INtdsSchema ) this.adaxesService.Schema;
				propertyAliasResolver = new SchemaBasedPropertyAliasResolver( targetObjectClassName, schema, attributeAliases );
			}

			refExpr.ResolveAllAliases( propertyAliasResolver );

			return refExpr;
		}
	}
}
