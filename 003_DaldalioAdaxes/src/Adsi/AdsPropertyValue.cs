using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using IADsPropertyValue = Daldalio.Adaxes.Interop.Adsi.Cache.IADsPropertyValue;
using IADsPropertyValue2 = Daldalio.Adaxes.Interop.Adsi.Cache.IADsPropertyValue2;
using ADSTYPEENUM = Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM;

using Daldalio.Adaxes.Adsi.Exceptions;
using StringsRes = Daldalio.Adaxes.Adsi.Resources.Strings;
using AdsiStringsRes = Daldalio.Adaxes.Adsi.Resources.AdsiStrings;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Represents an ADSI property value and provides the mechanism for setting and retrieving data of any ADSI type.
    /// </summary>
    /// <remarks>
    /// <para>Each instance of <see cref="AdsPropertyValue"/> holds a value of given <see cref="ADSTYPEENUM">type</see>, which could be changed.
    /// Value can be set using one of the property setters, associated with the required type. The type is assigned automatically when property setter is used.
    /// The values are retrieved using property getters, which throw an exception if the type of the value does not match the required one.
    /// Setters could be used as many times as needed.
    /// </para>
    /// 
    /// <para>Usage example:</para>
    /// <para><code>
    /// AdsPropertyValue propValue = new AdsPropertyValue();
    /// string val1 = propValue.CaseExactString;
    /// </code>
    /// In this case, an exception will be thrown because the value type of the 'propValue' has not been assigned yet (it is <see cref="ADSTYPEENUM.ADSTYPE_INVALID"/> by default).</para>
    /// 
    /// <para>To get the type and value of the <see cref="AdsPropertyValue">instance of the object</see> use the <see cref="ToString"/> method.</para>
    /// </remarks>
    [Serializable]
    [ComVisible(true)]
    [Guid("4157A601-2235-48dd-82CB-E1BE6DDD93B7")]
    public class AdsPropertyValue : IADsPropertyValue, IADsPropertyValue2, ISerializable
    {
        private const string nameAdsType = "AdsType";
        private const string nameValue = "Value";


        private AdsType adsType;
        private object valueHolder;

        private const string valueTypeSeparator = ":";


        #region AdsPropertyValue constructors

        /// <summary>Initializes a new instance of the <see cref="AdsPropertyValue"/> class.</summary>
        public AdsPropertyValue()
            : this(null, ADSTYPEENUM.ADSTYPE_INVALID)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="AdsPropertyValue"/> class with a given value and type.</summary>
        /// <param name="value">
        /// An object containing the value of the property. Its type should correspond to the type of the property.
        /// Topics of <see cref="AdsType"/> and <see cref="ADSTYPEENUM"/> provide information about object value types for each ADSI type. </param>
        /// <param name="type"> <see cref="ADSTYPEENUM">Type</see> of the instance</param>
        internal AdsPropertyValue(object value, ADSTYPEENUM type)
        {
            SetValue(value, type, false);
        }

        /// <summary>Initializes a new instance of the <see cref="AdsPropertyValue"/> class from serialized data.</summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected AdsPropertyValue(SerializationInfo info, StreamingContext context)
        {
		    ExceptionHelper.ThrowIfNull(info, "info");

		    // The type is restored from its int form, matching GetObjectData. The value is
		    // restored as the object that was stored, with no suitability check.
		    ADSTYPEENUM type = (ADSTYPEENUM)info.GetInt32(nameAdsType);
		    adsType = AdsType.GetAdsType(type);
		    valueHolder = info.GetValue(nameValue, typeof(object));
        }
        #endregion



        #region AdsPropertyValue public members

        /// <summary>Gets or sets the <see cref="ADSTYPEENUM">type</see> of the instance.</summary>
        /// <value><see cref="ADSTYPEENUM">Type</see> of the instance</value>
	    public ADSTYPEENUM ADsType
	    {
		    get
		    {
			    return adsType.Type;
		    }
		    set
		    {
			    // Only the type changes here. The stored value is kept, and the next read checks
			    // whether it still suits the new type.
			    adsType = AdsType.GetAdsType(value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_BOOLEAN"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_BOOLEAN"/> type.</value>
        /// <remarks>
        ///	Any non-zero value is stored as <see langword="true"/>, zero as <see langword="false"/>. The getter returns 0 or 1 depending 
        ///	on the value of the instance.
        /// </remarks>
	    public int Boolean
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_BOOLEAN;
			    // The value is stored as a bool, so any non-zero int set here reads back as 1. For
			    // example, 7 is stored as true and returned as 1.
			    return ( (bool)GetObjectProperty(ref type)) ? 1 : 0;
		    }
		    set
		    {
			    // Stored as a bool rather than the int given, so that the round trip normalizes to
			    // 0 or 1.
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_BOOLEAN, value != 0);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING"/> type.</value>
	    public string CaseExactString
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING;
			    return (string)GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING"/> type.</value>
	    public string CaseIgnoreString
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
			    return (string)GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_DN_STRING"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_DN_STRING"/> type.</value>
	    public string DNString
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_DN_STRING;
			    return (string)GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_DN_STRING, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_INTEGER"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_INTEGER"/> type.</value>
	    public int Integer
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_INTEGER;
			    return (int)GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_INTEGER, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_LARGE_INTEGER"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_LARGE_INTEGER"/> type.</value>
        public object LargeInteger
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_LARGE_INTEGER;
			    return GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_LARGE_INTEGER, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_NUMERIC_STRING"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_NUMERIC_STRING"/> type.</value>
	    public string NumericString
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_NUMERIC_STRING;
			    return (string)GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_NUMERIC_STRING, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_OCTET_STRING"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_OCTET_STRING"/> type.</value>
	    public object OctetString
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
			    return GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_OCTET_STRING, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING"/> type.</value>
	    public string PrintableString
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING;
			    return (string)GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR"/> type.</value>
	    public object SecurityDescriptor
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR;
			    return GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR, value);
		    }
	    }

        /// <summary>Gets or sets the value of the <see cref="ADSTYPEENUM.ADSTYPE_UTC_TIME"/> type.</summary>
        /// <value>The value of the <see cref="ADSTYPEENUM.ADSTYPE_UTC_TIME"/> type.</value>
        public DateTime UTCTime
	    {
		    get
		    {
			    ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_UTC_TIME;
			    return (DateTime)GetObjectProperty(ref type);
		    }
		    set
		    {
			    PutObjectProperty(ADSTYPEENUM.ADSTYPE_UTC_TIME, value);
		    }
	    }

        /// <summary>Clears the value property.</summary>
        /// <remarks>Sets the <see cref="ADSTYPEENUM.ADSTYPE_INVALID">Invalid Type</see> for the <see cref="ADsType"/> and resets it's value.</remarks>
        public void Clear()
        {
            // The type is reset first. While it is ADSTYPE_INVALID, every typed getter fails
            // whatever the stored value is.
            ADsType = ADSTYPEENUM.ADSTYPE_INVALID;
            valueHolder = null;
        }

        /// <summary>Retrieves the value of a property of a specified type.</summary>
        /// <param name="typeArg">The <see cref="ADSTYPEENUM">type</see> of the value that is to be retrieved.</param>
        /// <returns>
        /// The value of the property as an object. The object type depends on the property type.
        /// </returns>
        public object GetObjectProperty(ref ADSTYPEENUM typeArg)
        {
            // ADSTYPE_UNKNOWN means "the stored type". The parameter is passed by ref, so the
            // actual type is written back for the caller to inspect.
            if (typeArg == ADSTYPEENUM.ADSTYPE_UNKNOWN)
            {
                typeArg = ADsType;
            }

            // Values are never converted between types. Asking for any type other than the stored
            // one fails with E_ADS_CANT_CONVERT_DATATYPE, and so does reading an instance left as
            // ADSTYPE_INVALID under a concrete type.
            if (typeArg != ADsType)
            {
                throw new Adaxes.Adsi.ComExceptionBuilder(-2147463156 /*E_ADS_CANT_CONVERT_DATATYPE*/, null).CreateException();
            }

            // Getters hand out a clone made by the type, so callers cannot alter the stored value
            // through the returned object.
            return GetValue(true);
        }

        /// <summary>Sets the value of the property to a specified type.</summary>
        /// <param name="typeArg">The type of the value that is to be set.</param>
        /// <param name="valueArg">The value to be set, in the form of an object.</param>
        /// <exception cref="DirectoryComException" />
        public void PutObjectProperty(ADSTYPEENUM typeArg, object valueArg)
        {
            // Only this entry point rejects ADSTYPE_INVALID. Clear reaches that state through the
            // ADsType setter instead.
            if (typeArg == ADSTYPEENUM.ADSTYPE_INVALID)
            {
                throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStringsRes.ErrorParameterCanBeTemplate, "type", ADSTYPEENUM.ADSTYPE_INVALID), -2147463160 /*E_ADS_BAD_PARAMETER*/);
            }

            SetValue(valueArg, typeArg, true);
        }

        /// <summary>Populates a <see cref="SerializationInfo" /> with the data needed to serialize the target object.</summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="info" /> parameter is <see langword="null" />.
        /// </exception>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ExceptionHelper.ThrowIfNull(info, "info");

	        // The type is written as an int so that the constructor taking SerializationInfo can
	        // rebuild the AdsType through GetAdsType.
	        info.AddValue(nameAdsType, (int)adsType.Type);
	        info.AddValue(nameValue, valueHolder);
        }


        /// <summary>Returns a <see cref="string"/> that represents the <see cref="AdsPropertyValue">instance</see>.</summary>
        /// <returns> A <see cref="String" /> that represents the current <see cref="AdsPropertyValue">instance</see>. </returns>
        /// <example> The following example shows how to use the ToString() method of the instance of <see cref="AdsPropertyValue">this class</see> to show type and value. <br />
        /// <code>
        /// AdsPropertyValue propValue = new AdsPropertyValue();
        /// propValue.NumericString = "100";
        /// Console.WriteLine(propValue.ToString()); // ADSTYPE_NUMERIC_STRING, 100
        /// </code>
        /// </example>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(); 
            sb.Append(adsType.Type);
            // With no value stored, only the type name is printed, for example "ADSTYPE_INVALID".
            if (valueHolder != null)
            {
                sb.Append(", ");
                sb.Append(valueHolder);
            }
            return sb.ToString();
        }
        #endregion

        #region Serialization methods
        internal static string Serialize(AdsPropertyValue adsPropertyValue)
        {
            // A null instance maps to null, and Deserialize maps null or empty text back to null.
            if (adsPropertyValue == null)
            {
                return null;
            }

            AdsType type = AdsType.GetAdsType(adsPropertyValue.ADsType);
            // The text form is the enum's integer value, the separator, and the type's own text
            // form of the value. For example, a numeric string "100" becomes "N:100", where N is
            // the integer of ADSTYPE_NUMERIC_STRING.
            return ((int)type.Type).ToString(CultureInfo.InvariantCulture) + valueTypeSeparator + type.Serialize(ExtractValue(adsPropertyValue, false));
        }

        internal static AdsPropertyValue Deserialize(string strPropertyValue)
        {
            if (string.IsNullOrEmpty(strPropertyValue))
            {
                return null;
            }

            // The text is split at the first separator only, so the value part may itself contain
            // separators. For example, "N:a:b" gives type N and value "a:b".
            int sepInd = strPropertyValue.IndexOf(valueTypeSeparator, StringComparison.Ordinal);
            // Text without a separator is kept whole as a case-ignore string.
            if (sepInd == -1)
            {   // Note: It's suspicious case byt can be applicable for some attibutes
                return new AdsPropertyValue(strPropertyValue, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
            }

            int type;
            // A prefix that is not an integer, or not a defined ADSTYPEENUM value, is not treated
            // as a type. The whole text, prefix included, becomes a case-ignore string. For
            // example, "abc:def" stays "abc:def".
            if (!Int32.TryParse(strPropertyValue.Substring(0, sepInd), NumberStyles.Number, CultureInfo.InvariantCulture, out type) ||
                !Enum.IsDefined(typeof(ADSTYPEENUM), type))
            {   // Note: It's suspicious case byt can be applicable for some attibutes
                return new AdsPropertyValue(strPropertyValue, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
            }

            string strValue;
            try
            {
                // A separator at the end of the text yields an empty value string, which is passed
                // on to the type's Deserialize.
                strValue = strPropertyValue.Substring(sepInd + 1);
            }
            catch (ArgumentOutOfRangeException)
            {   // Note: It's suspicious case byt can be applicable for some attibutes
                return new AdsPropertyValue(strPropertyValue, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
            }

            ADSTYPEENUM valueType = (ADSTYPEENUM)type;
            // The deserialized value is stored without cloning, through the internal constructor.
            return new AdsPropertyValue(AdsType.GetAdsType(valueType).Deserialize(strValue), valueType);
        }
        #endregion

        #region Static methods
        internal static object ExtractValue(object value, bool useCloning)
        {
            // A null value is rejected here, whereas Serialize handles a null instance itself
            // before calling this method.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // This class itself implements IADsPropertyValue2, so its instances also reach the
            // IADsPropertyValue2 branch below, which returns a value through GetObjectProperty.
            if (value.GetType() == typeof(AdsPropertyValue))
            {
                (value as AdsPropertyValue).GetValue(useCloning);
            }

            // IADsPropertyValue2 is tried before IADsPropertyValue so that an object implementing
            // both is read with one untyped call rather than through the per-type switch.
            IADsPropertyValue2 pv2 = value as IADsPropertyValue2;
            if (pv2 != null)
            {
                return ExtractValue(pv2);
            }

            IADsPropertyValue pv1 = value as IADsPropertyValue;
            if (pv1 != null)
            {
                return ExtractValue(pv1);
            }

            // Objects implementing neither ADSI property value interface are rejected.
            throw new ArgumentException( ExceptionHelper.FormatMessage(StringsRes.ErrorObjectNotImplementInterfaceTemplate, typeof(IADsPropertyValue).FullName), "value");
        }

        /// <exception cref="NotSupportedException">The value type is not supported</exception>
        private static object ExtractValue(IADsPropertyValue value)
        {
            switch (value.ADsType)
            {
                case ADSTYPEENUM.ADSTYPE_DN_STRING:
                    return value.DNString;
                case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
                    return value.CaseExactString;
                case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
                    return value.CaseIgnoreString;
                case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
                    return value.PrintableString;
                case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
                    return value.NumericString;
                case ADSTYPEENUM.ADSTYPE_BOOLEAN:
                    return value.Boolean;
                case ADSTYPEENUM.ADSTYPE_INTEGER:
                    return value.Integer;
                case ADSTYPEENUM.ADSTYPE_OCTET_STRING:
                    return value.OctetString;
                case ADSTYPEENUM.ADSTYPE_UTC_TIME:
                    return value.UTCTime;
                case ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
                    return value.LargeInteger;
                case ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR:
                    return value.SecurityDescriptor;
                // Both of these types carry no value and map to null instead of throwing.
                case ADSTYPEENUM.ADSTYPE_INVALID:
                case ADSTYPEENUM.ADSTYPE_UNKNOWN:
                    return null;
                // Only the types listed above can be read through IADsPropertyValue. Any other
                // type throws NotSupportedException.
                default:
                    throw new NotSupportedException(ExceptionHelper.FormatMessage(AdsiStringsRes.ErrorTypeNotSupportedTemplate, value.ADsType));
            }
        }

        private static object ExtractValue(IADsPropertyValue2 value)
        {
            // ADSTYPE_UNKNOWN asks the object for whatever type it currently holds, so the caller
            // does not have to know the type in advance.
            ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_UNKNOWN;
            return value.GetObjectProperty(ref type);
        }
       
        #endregion

        #region Private members

        private object GetValue(bool useCloning)
        {
            // The check is repeated on read because the ADsType setter can change the type without
            // touching the stored value, leaving the two out of step.
            if (!adsType.IsTypeSuitable(valueHolder))
            {
                throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStringsRes.ErrorValueCanNotBeConvertedTypeTemplate, valueHolder, adsType.Type), -2147463156 /*E_ADS_CANT_CONVERT_DATATYPE*/);
            }

            if (useCloning)
            {
                return adsType.Clone(valueHolder);
            }

            return valueHolder;
        }

        private void SetValue(object value, ADSTYPEENUM type, bool useCloning)
        {
            // ADSTYPE_UNKNOWN makes the type follow the runtime type of the value instead of being
            // taken from the argument.
            if (type == ADSTYPEENUM.ADSTYPE_UNKNOWN)
            {
                adsType = AdsType.GetAdsType(value);
            }
            else
            {
                adsType = AdsType.GetAdsType(type);
            }

            // The type is assigned before the suitability check. If the check fails, the instance
            // keeps the new type together with its previous value.
            if (!adsType.IsTypeSuitable(value))
            {
                throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStringsRes.ErrorValueCanNotBeConvertedTypeTemplate, value, adsType.Type), -2147463156 /*E_ADS_CANT_CONVERT_DATATYPE*/);
            }

            // The constructor stores the caller's object as is. Setters called through
            // PutObjectProperty store a clone.
            if (useCloning)
            {
                valueHolder = adsType.Clone(value);
            }
            else
            {
                valueHolder = value;
            }
        }

        #endregion
    }
}
