/*
 * Models a parameter whose value comes from a list of predefined entries, optionally allowing
 * custom or empty input. ValueToString turns a predefined entry, an entry ID, a list index or any
 * other object into a string. It then checks that string against the AllowEmptyValue and
 * AllowCustomValue rules and the list, and escapes it for non-regular targets.
 * WriteXmlTypeSpecific and ReadXmlTypeSpecific store the two flags as attributes and the entries
 * as child elements. ResolveValueReferences builds a copy in which each entry's display name and
 * value, and a string default, have their references resolved.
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
	public class AdmParameterListOfValues : AdmParameterBase, IAdmParameterListOfValues {
		private const string currentXmlVersion      = "1.0";
		private const string xmlElementValues       = "values";
		private const string xmlElementValue        = "value";

		private const string xmlAttributePredefinedValueId	= "valueId";
		private const string xmlAttributeAllowCustom		= "allowCustom";
		private const string xmlAttributeAllowEmptyValue	= "allowEmptyValue";
		private const string xmlAttributePredefinedDisplayName = "displayName";
		private const string xmlAttributePredefinedValue    = "val";
		private const string xmlAttributeIsDefault          = "isDefault";

		/// <summary>
		/// May be null or hold null slots; every loop in this class skips null entries, and reading
		/// XML with no entries leaves it null.
		/// </summary>
		private IAdmParameterPredefinedValue[] values;
		private bool allowCustomValue;
		private bool allowEmptyValue;
		
		//IAdmParameterListOfValues Members
		public IAdmParameterPredefinedValue[] Values {
			get {
				return values;
			}
			set {
				values = value;
			}
		}

		public bool AllowCustomValue {
			get {
				return allowCustomValue;
			}
			set {
				allowCustomValue = value;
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

		public IAdmParameterPredefinedValue CreateValue() {
			return new AdmParameterPredefinedValue();
		}

		/// <summary>
		/// Returns the first non-null entry whose Value equals the argument by ordinal,
		/// case-sensitive comparison, unlike the case-insensitive lookups used by ValueToString.
		/// </summary>
		public IAdmParameterPredefinedValue GetPredefinedValue( string valueArg ) {
			if( values == null )
				return null;
			foreach( IAdmParameterPredefinedValue val in values )
				if( val != null )
					if( StringComparer.Ordinal.Equals( valueArg, val.Value ) ) {
						return val;
					}
			return null;
		}

		//AdmParameterBase override members
		public override object DefaultValue {
			// Falls back only when the base default is null, and then yields the ID (not the
			// Value) of the first entry flagged IsDefault; with several flagged entries the
			// earliest one wins.
			get {
				object result = base.DefaultValue;
				if( result == null && Values != null ) {
					foreach( IAdmParameterPredefinedValue val in Values ) {
						if( val == null ) {
							continue;
						}
						if( val.IsDefault ) {
							result = val.ID;
							break;
						}
					}
				}
				return result;
			}
		}

		public override string ValueToString( object valueArg, ADM_VALUETARGET_ENUM valueTargetArg ) {
			string valueStr = string.Empty;
			if( valueArg != null ) {
				// A predefined entry object contributes its Value; it need not belong to this
				// list, but the list check below still applies to that string.
				if( valueArg is IAdmParameterPredefinedValue value ) {
					valueStr = value.Value;
				} else if( valueArg is string valueAsString ) {
					// A string shaped like an entry ID must match some entry's ID
					// case-insensitively or the call throws; any other string is taken literally
					// as the value.
					if( AdmParameterPredefinedValue.IsValueId( valueAsString ) ) {
						IAdmParameterPredefinedValue predefValue = FindPredefinedValueById( valueAsString );
						if( predefValue == null ) {
							throw new InvalidParameterValueException( string.Format( CultureInfo.CurrentCulture, ParameterStrings.ErrorParamValueNotInPredefinedListTemplate, DisplayName ) );
						}
						valueStr = predefValue.Value;
					} else {
						valueStr = valueAsString;
					}
				} else if( valueArg is int ) {
					// An int is a zero-based index into the list, e.g. 1 with three entries picks
					// the second entry's Value; a null slot at that index leaves the value empty.
					int index = ( int )valueArg;
					if( values == null || index < 0 || index >= values.Length ) {
						throw new ArgumentException( Resources.Strings.ErrorIndexOutOfArrayBounds, nameof( valueArg ) );
					}
					IAdmParameterPredefinedValue predefValue = values[ index ];
					if( predefValue != null ) {
						valueStr = predefValue.Value;
					}
				} else {
					valueStr = ConvertValueToString( valueArg );
				}
			}

			// Runs after conversion, so a null slot picked by index or an entry with an empty
			// Value is rejected here when empty values are not allowed.
			if( !AllowEmptyValue && string.IsNullOrEmpty( valueStr ) ) {
				throw new InvalidParameterValueException( string.Format( CultureInfo.CurrentCulture, ParameterStrings.ErrorParamValueCannotBeEmptyTemplate, DisplayName ) );
			}
			// An allowed empty value skips the list check; otherwise, without custom values, the
			// string must match an entry's Value case-insensitively, so with entries "Sales" and
			// "HR" the input "sales" passes and "IT" throws.
			if( !( string.IsNullOrEmpty( valueStr ) && AllowEmptyValue ) && !AllowCustomValue && !IsValueInPredefinedList( valueStr ) ) {
				throw new InvalidParameterValueException( string.Format( CultureInfo.CurrentCulture, ParameterStrings.ErrorParamValueNotInAllowedList, valueStr, DisplayName ) );
			}
			// For any target other than ADM_VALUETARGET_REGULAR the validated string goes through
			// Transform.EscapeLdapFilterValue; the checks above always see the unescaped text.
			return valueTargetArg != ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR ? Transform.EscapeLdapFilterValue( valueStr ) : valueStr;
		}

		//AdmParameterBase overriden abstract members and metods
		protected override ADM_PARAMETERTYPE_ENUM ParameterType {
			get {
				return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST;
			}
		}

		/// <summary>
		/// The helper calls come before WriteStartElement so that they act on the parameter's own
		/// element and not on the values element.
		/// </summary>
		protected override void WriteXmlTypeSpecific( XmlWriter writer ) {
			if( writer == null ) {
				throw new ArgumentNullException( nameof( writer ) );
			}
			XmlSerializationHelper.WriteVersionAttribute( writer, currentXmlVersion );
			XmlSerializationHelper.WriteBoolAttribute( writer, xmlAttributeAllowCustom, null, allowCustomValue );
			XmlSerializationHelper.WriteBoolAttribute( writer, xmlAttributeAllowEmptyValue, null, allowEmptyValue );
//write predefined values
			writer.WriteStartElement( xmlElementValues );
			// Null slots are dropped, so after a write and read round trip the indexes that
			// ValueToString accepts can shift.
			if( values != null ) {
				foreach( IAdmParameterPredefinedValue predefVal in values ) {
					if( predefVal == null ) {
						continue;
					}

					writer.WriteStartElement( xmlElementValue );
					writer.WriteAttributeString( xmlAttributePredefinedValueId, predefVal.ID );
					writer.WriteAttributeString( xmlAttributePredefinedDisplayName, predefVal.RawDisplayName );
					writer.WriteAttributeString( xmlAttributePredefinedValue, predefVal.Value );
					XmlSerializationHelper.WriteBoolAttribute( writer, xmlAttributeIsDefault, null, predefVal.IsDefault );
					writer.WriteEndElement();	//End xmlElementValue
				}
			}
			writer.WriteEndElement(); //End xmlElementValues
		}

		protected override void ReadXmlTypeSpecific( XmlReader reader ) {
			if( reader == null ) {
				throw new ArgumentNullException( nameof( reader ) );
			}
			// The ReadToDescendant calls below move the reader off the parameter element, so the
			// flag attributes must be read first.
			allowCustomValue = XmlSerializationHelper.ReadBoolAttribute( reader, xmlAttributeAllowCustom, null, true );
			allowEmptyValue = XmlSerializationHelper.ReadBoolAttribute( reader, xmlAttributeAllowEmptyValue, null, true );
//values
			var valuesList = new List<IAdmParameterPredefinedValue>();
			if( reader.ReadToDescendant( xmlElementValues ) ) {
				if( reader.ReadToDescendant( xmlElementValue ) ) {
					do {
						// The initializer replaces the ID generated by the constructor with the
						// stored ID, so entry IDs survive a round trip.
						AdmParameterPredefinedValue predefValue = new AdmParameterPredefinedValue {
							ID = XmlSerializationHelper.ReadStringAttribute( reader, xmlAttributePredefinedValueId, null, true ),
							DisplayName = XmlSerializationHelper.ReadStringAttribute( reader, xmlAttributePredefinedDisplayName, null, true ),
							Value = XmlSerializationHelper.ReadStringAttribute( reader, xmlAttributePredefinedValue, null, true ),
							IsDefault = XmlSerializationHelper.ReadBoolAttribute( reader, xmlAttributeIsDefault, null, true )
						};
						valuesList.Add( predefValue );
					} while( reader.ReadToNextSibling( xmlElementValue ) );
				}
			}
			// A values element with no entries yields null rather than an empty array.
			values = valuesList.Count > 0 ? valuesList.ToArray() : null;
			// Advances the reader past the node it was left on after the entry loop.
			reader.Read();
		}

		internal override AdmParameterBase ResolveValueReferences( IResolveValueReferenceContextFactory contextFactory, out string[] warnings ) {
			warnings = null;
			// The copy starts from MemberwiseClone(false); its Values array is replaced below so
			// that resolving leaves this instance's entries unchanged.
			AdmParameterListOfValues result = ( AdmParameterListOfValues )MemberwiseClone( false );
			List<string> warningsList = new List<string>();
			string escapedValue = null;

			IAdmParameterPredefinedValue[] predefinedValues = Values;
			if( predefinedValues != null && predefinedValues.Length > 0 ) {
				result.Values = new IAdmParameterPredefinedValue[Values.Length];
				for( int i = 0; i < Values.Length; i++ ) {
					IAdmParameterPredefinedValue value = Values[ i ];
					IAdmParameterPredefinedValue newValue = null;
					if( value != null ) {
						// Each non-null entry is rebuilt with its ID and IsDefault kept and its
						// raw display name and value resolved; null slots stay null at the same
						// index.
						newValue = new AdmParameterPredefinedValue( value, true ) {
							DisplayName = ResolveValueReferenceInParameterConfig( value.RawDisplayName, contextFactory, escapedValue, warningsList ),
							Value = ResolveValueReferenceInParameterConfig( value.Value, contextFactory, escapedValue, warningsList )
						};
					}
					result.Values[ i ] = newValue;
				}
			}

			// Reads the overriding getter, so when only an entry is flagged default, that entry's
			// ID is resolved and set as the copy's explicit default.
			string defaultValueStr = DefaultValue as string;
			if( !string.IsNullOrEmpty( defaultValueStr ) ) {
				result.DefaultValue = ResolveValueReferenceInParameterConfig( defaultValueStr, contextFactory, escapedValue, warningsList );
			}

			// warnings stays null unless at least one resolution added a warning.
			if( warningsList.Count > 0 ) {
				warnings = warningsList.ToArray();
			}
			return result;
		}

		//Privates
		private bool IsValueInPredefinedList( string val ) {
			// An empty or null input matches an entry whose Value is empty or null; other inputs
			// match by invariant, case-insensitive comparison.
			if( values == null )
				return false;
			foreach( IAdmParameterPredefinedValue value in values ) {
				if( value != null ) {
					if( string.IsNullOrEmpty( value.Value ) && string.IsNullOrEmpty( val ) ) {
						return true;
					}
					if( StringComparer.InvariantCultureIgnoreCase.Equals( val, value.Value ) ) {
						return true;
					}
				}
			}
			return false;
		}

		private IAdmParameterPredefinedValue FindPredefinedValueById( string id ) {
			// Matches IDs by invariant, case-insensitive comparison and returns null for an empty
			// ID or a missing list, which ValueToString turns into an error.
			if( string.IsNullOrEmpty( id ) || values == null ) {
				return null;
			}
			foreach( IAdmParameterPredefinedValue value in values ) {
				if( value != null ) {
					if( StringComparer.InvariantCultureIgnoreCase.Equals( id, value.ID ) ) {
						return value;
					}
				}
			}
			return null;
		}
	}
}
