/*
 * Models a parameter whose value names a property, optionally restricted to a configured set of
 * names. ValueToString converts the input to a string and rejects an empty value unless
 * AllowEmptyValue is set. When AvailableProperties selects specific properties, it also rejects a
 * name outside SpecificProperties, and it escapes the result for non-regular targets.
 * WriteXmlTypeSpecific and ReadXmlTypeSpecific store the flag and the enum as attributes and the
 * two string arrays as lists of child elements. ResolveValueReferences resolves references only in
 * the string default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Parameters {
	[System.Runtime.InteropServices.ComVisible( true )]
	public class AdmParameterPropertyName : AdmParameterBase, IAdmParameterPropertyName {
		private const string CurrentXmlVersion = "1.0";

		private const string XmlAttributeAllowEmptyValue	= "allowEmptyValue";
		private const string XmlAttributeAvailableType		= "availableType";
		private const string XmlElementObjectTypes			= "objectTypes";
		private const string XmlElementObjectType			= "objectType";
		private const string XmlElementObjectSpecificProps	= "specificProperties";
		private const string XmlElementObjectAllowedProp	= "prop";

		private bool allowEmptyValue;
		private ADM_AVAILABLEPROPERTIES_ENUM availableProperties;
		private string[] objectTypes;
		private string[] specificProperties;

		//IAdmParameterPropertyName Members
		public ADM_AVAILABLEPROPERTIES_ENUM AvailableProperties {
			get {
				return availableProperties;
			}
			set {
				availableProperties = value;
			}
		}

		public string[] ObjectTypeGuids {
			get {
				return objectTypes;
			}
			set {
				objectTypes = value;
			}
		}

		public string[] SpecificProperties {
			get {
				return specificProperties;
			}
			set {
				specificProperties = value;
			}
		}

		public bool AllowEmptyValue {
			get {
				return allowEmptyValue;
			}
			set {
				allowEmptyValue = value;
			}
		}

		//AdmParameterBase overriden abstract members and metods
		protected override ADM_PARAMETERTYPE_ENUM ParameterType {
			get {
				return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_PROPERTYNAME;
			}
		}

		public override string ValueToString( object valueArg, ADM_VALUETARGET_ENUM valueTargetArg ) {
			string valueStr = string.Empty;
			if( valueArg != null ) {
				// A string is used as is; anything else goes through the base
				// ConvertValueToString.
				string strValue = valueArg as string;
				if( strValue != null ) {
					valueStr = strValue;
				} else {
					valueStr = ConvertValueToString( valueArg );
				}
			}

			if( !AllowEmptyValue && string.IsNullOrEmpty( valueStr ) ) {
				throw new InvalidParameterValueException( string.Format( CultureInfo.CurrentCulture, ParameterStrings.ErrorParamValueCannotBeEmptyTemplate, DisplayName ) );
			}
			// Only a non-empty name is checked, e.g. with specific properties selected and
			// SpecificProperties {"mail"}, "Mail" passes and "cn" throws.
			if( !string.IsNullOrEmpty( valueStr ) && !IsPropertyAllowed( valueStr ) ) {
				throw new InvalidParameterValueException( string.Format( CultureInfo.CurrentCulture, ParameterStrings.ErrorParamPropertyNotAllowedTemplate, valueStr, DisplayName ) );
			}
			// Escaping through Transform.EscapeLdapFilterValue is applied only for non-regular
			// targets, and only after validation.
			return valueTargetArg != ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR ? Transform.EscapeLdapFilterValue( valueStr ) : valueStr;
		}

		protected override void WriteXmlTypeSpecific( XmlWriter writer ) {
			if( writer == null ) {
				throw new ArgumentNullException( nameof( writer ) );
			}

			XmlSerializationHelper.WriteVersionAttribute( writer, CurrentXmlVersion );
			XmlSerializationHelper.WriteBoolAttribute( writer, XmlAttributeAllowEmptyValue, null, allowEmptyValue );
			// The enum is stored as its integer value; ReadXmlTypeSpecific checks it against the
			// enum's defined members before casting back.
			XmlSerializationHelper.WriteIntAttribute( writer, XmlAttributeAvailableType, null, ( int )availableProperties );
//ObjectTypes
			writer.WriteStartElement( XmlElementObjectTypes );
			// A null array writes an empty element, which ReadXmlTypeSpecific turns back into
			// null.
			if( objectTypes != null ) {
				foreach( string str in objectTypes ) {
					writer.WriteElementString( XmlElementObjectType, str );
				}
			}
			writer.WriteEndElement();
//SpecificProperties
			writer.WriteStartElement( XmlElementObjectSpecificProps );
			if( specificProperties != null ) {
				foreach( string str in specificProperties ) {
					writer.WriteElementString( XmlElementObjectAllowedProp, str );
				}
			}
			writer.WriteEndElement();
		}

		protected override void ReadXmlTypeSpecific( XmlReader reader ) {
			if( reader == null ) {
				throw new ArgumentNullException( nameof( reader ) );
			}

			allowEmptyValue = XmlSerializationHelper.ReadBoolAttribute( reader, XmlAttributeAllowEmptyValue, null, true );
			int availablePropsInt = XmlSerializationHelper.ReadIntAttribute( reader, XmlAttributeAvailableType, null, true );
			// An integer that is not a defined member of ADM_AVAILABLEPROPERTIES_ENUM fails the
			// read here instead of being cast.
			ExceptionHelper.ThrowIfValueNotInEnum( typeof( ADM_AVAILABLEPROPERTIES_ENUM ), availablePropsInt );
			availableProperties = ( ADM_AVAILABLEPROPERTIES_ENUM )availablePropsInt;

			List<string> objTypes = new List<string>();
			if( reader.ReadToDescendant( XmlElementObjectTypes ) ) {
				if( reader.ReadToDescendant( XmlElementObjectType ) ) {
					do {
						// ReadString returns the element's text content, which becomes one object
						// type entry.
						string objectType = reader.ReadString();
						objTypes.Add( objectType );
					} while( reader.ReadToNextSibling( XmlElementObjectType ) );
				}
			}
			if( objTypes.Count > 0 ) {
				objectTypes = objTypes.ToArray();
			} else {
				objectTypes = null;
			}
			// Moves the reader on from where the object type loop stopped before searching for the
			// property elements.
			reader.Read();

			List<string> specifProps = new List<string>();
			if( reader.ReadToDescendant( XmlElementObjectAllowedProp ) ) {
				do {
					string specifProp = reader.ReadString();
					specifProps.Add( specifProp );
				} while( reader.ReadToNextSibling( XmlElementObjectAllowedProp ) );
			}
			// An empty list becomes null, and IsPropertyAllowed treats null as no restriction.
			if( specifProps.Count > 0 ) {
				specificProperties = specifProps.ToArray();
			} else {
				specificProperties = null;
			}
			reader.Read();
		}

		internal override AdmParameterBase ResolveValueReferences( IResolveValueReferenceContextFactory contextFactory, out string[] warnings ) {
			warnings = null;
			// Only the default value is resolved; the copy from MemberwiseClone(false) keeps every
			// other setting as is.
			AdmParameterPropertyName result = ( AdmParameterPropertyName )MemberwiseClone( false );
			List<string> warningsList = new List<string>();

			string escapedValue = null;
			string defaultValueStr = DefaultValue as string;
			if( !string.IsNullOrEmpty( defaultValueStr ) ) {
				result.DefaultValue = ResolveValueReferenceInParameterConfig( defaultValueStr, contextFactory, escapedValue, warningsList );
			}

			if( warningsList.Count > 0 ) {
				warnings = warningsList.ToArray();
			}
			return result;
		}

		//Privates
		private bool IsPropertyAllowed( string propName ) {
			// Restricts only when AvailableProperties selects specific properties and the list is
			// non-null, matching names by invariant, case-insensitive comparison; a non-null empty
			// array therefore allows no name.
			if( string.IsNullOrEmpty( propName ) ) {
				return true;
			}
			if( availableProperties != ADM_AVAILABLEPROPERTIES_ENUM.ADM_AVAILABLEPROPERTIES_SPECIFICPROPERTIES ) {
				return true;
			}
			if( specificProperties == null ) {
				return true;
			}
			foreach( string str in specificProperties ) {
				if( StringComparer.InvariantCultureIgnoreCase.Equals( str, propName ) )
					return true;
			}
			return false;
		}
	}
}
