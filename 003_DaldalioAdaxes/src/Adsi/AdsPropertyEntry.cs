using System;
using System.Text;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Represents a property cache entry that specifies a property and one or more values
	/// for the property. Also specifies the operation that should be applied to the property
	/// for <see cref="IADsPropertyList">IADsPropertyList</see>.
	/// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("FB6D8AB1-D64F-4adc-B7A2-528EDB39565F")]
    [System.Runtime.InteropServices.ComVisible(true)]
	public class AdsPropertyEntry : IADsPropertyEntry
	{
		#region fields

		/// <summary>
		/// HRESULT returned to COM callers for a bad argument, used by the array check in Values
		/// and by Create.
		/// </summary>
		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

		private string name;
        private ADSTYPEENUM adsType;
        private ADS_PROPERTY_OPERATION_ENUM controlCode;
        private object[] values;

		#endregion fields

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdsPropertyEntry"/> class.
		/// </summary>
		public AdsPropertyEntry() : this(null, ADSTYPEENUM.ADSTYPE_INVALID, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE, null)
		{
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="AdsPropertyEntry"/> class. 
        /// Also specifies the attribute's syntax in the Active Directory schema.
        /// </summary>
        /// <param name="name">Name of the property to be directly modified.</param>
        /// <param name="adsType">Syntax of the attribute in the Active Directory schema.</param>
        /// <param name="controlCode">The operation to be performed on the property.</param>
        /// <param name="rawValues">The property values.</param>
        internal AdsPropertyEntry(string name, ADSTYPEENUM adsType, ADS_PROPERTY_OPERATION_ENUM controlCode, params object[] rawValues)
		{
			this.name = name;
            this.controlCode = controlCode;
            this.adsType = adsType;
            
            // A null array leaves values null, which Values and ExtractRawValues read back as an
            // empty list; an empty array gives a zero-length array.
            if (rawValues != null)
			{
                values = new object[rawValues.Length];
				for (int i = 0; i < values.Length; i++)
				{
                    object rawValue = rawValues[i];
                    ADSTYPEENUM type;
                    // A string value keeps the entry's declared string syntax, so a string paired
                    // with a distinguished-name or other string syntax is not collapsed to the
                    // syntax inferred from the CLR type; every other value takes the syntax
                    // inferred from its own type.
                    if (rawValue is string && AdsType.IsStringType(adsType))
                        type = adsType;
                    else
                        type = AdsType.GetAdsType(rawValues[i]).Type;

                    // Each raw value is wrapped here, so after construction every element
                    // implements the value interface, the same rule the Values setter enforces.
                    values[i] = new AdsPropertyValue(rawValue, type);
                }
            }
        }

        #endregion constructors

        #region properties

		/// <include file='XmlComments.xml' path='comments/property[@name="Name"]/*' />
		public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <include file='XmlComments.xml' path='comments/property[@name="ADsType"]/*' />
        public ADSTYPEENUM ADsType
        {
            get { return adsType; }
            set { adsType = value; }
        }

        /// <include file='XmlComments.xml' path='comments/property[@name="ControlCode"]/*' />
        public ADS_PROPERTY_OPERATION_ENUM ControlCode
        {
            get { return controlCode; }
            set { controlCode = value; }
        }
        
        /// <include file='XmlComments.xml' path='comments/property[@name="Values"]/*' />
        public object Values
        {
			get { return values; }
			set 
			{
				// Only an object array or null is accepted; any other type fails before the items
				// are inspected.
				object[] valuesArray = value as object[];
				
				// if value is not null and not an array.
				if (value != null && valuesArray == null)
					throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();
				
				// set to null
				if (valuesArray == null)
				{
					values = null;
					return;
				}
				
				// validate array items
				for (int i = 0; i < valuesArray.Length; i++)
					if (!(valuesArray[i] is IADsPropertyValue))
						throw new DirectoryComException(ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorArrayItemMustImplementInterfaceTemplate, typeof(IADsPropertyValue).FullName),
							E_ADS_BAD_PARAMETER);
						
				values = valuesArray;
			}
        }
        #endregion properties

		#region methods
		
		/// <include file='XmlComments.xml' path='comments/method[@name="Clear"]/*' />
		public void Clear()
		{
			Name = string.Empty;
			ADsType = ADSTYPEENUM.ADSTYPE_INVALID;
			ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;
			// Goes through the Values setter; null is accepted there and clears the list.
			Values = null;
		}
		
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AdsPropertyEntry"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AdsPropertyEntry"/>.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			
			// ControlCode is always written, so an entry with no name still yields text such as
			// the operation's enum name.
			sb.Append(ControlCode);
			
			if (!string.IsNullOrEmpty(Name))
			{
				sb.Append(", ");
				sb.Append(Name);
			}
			return sb.ToString();
		}

		#region Static: Create

		/// <summary>
		/// Creates an instance of the <see cref="AdsPropertyEntry"/> class.
		/// ADsType is determined from the types of <paramref name="values"/>.
		/// </summary>
		/// <param name="name">Name of the property to be directly modified.</param>
		/// <param name="controlCode">The operation to be performed on the property.</param>
		/// <param name="values">Property values.</param>
		/// <returns>AdsPropertyEntry instance.</returns>
		public static AdsPropertyEntry Create(string name, ADS_PROPERTY_OPERATION_ENUM controlCode, object[] values)
		{
			ExceptionHelper.ThrowIfNull(name, "name");
			
			// A null or empty list, or a null first value, turns the request into a clear of the
			// property with unknown syntax, whatever control code was passed.
			if (values == null || values.Length == 0 || values[0] == null)
				return new AdsPropertyEntry(name, ADSTYPEENUM.ADSTYPE_UNKNOWN, 
				                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, null);
			
			// determine adsType from the values' type
			AdsType adsType = AdsType.GetAdsType(values[0]);
			// A first value whose CLR type maps to no syntax is rejected with the bad-parameter
			// HRESULT instead of producing an entry with unknown syntax.
			if (adsType.Type == ADSTYPEENUM.ADSTYPE_UNKNOWN)
				throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER, null).CreateException();
				
			return new AdsPropertyEntry(name, adsType.Type, controlCode, values);
		}
		
		/// <summary>
		/// Extracts CLR raw values from a COM property entry.
		/// </summary>
		/// <typeparam name="T">Value type.</typeparam>
		/// <param name="entry">IADsPropertyEntry implementation.</param>
		/// <returns>CLR value list.</returns>
		public static T[] ExtractRawValues<T>(IADsPropertyEntry entry)
		{
			ExceptionHelper.ThrowIfNull(entry, "entry");
			
            // Public callers always get cloned object values, so changing the returned items
            // cannot alter the entry.
            return ExtractRawValues<T>(entry, true);
        }
        
		/// <summary>
		/// Extracts CLR raw values from this property entry.
		/// </summary>
		/// <typeparam name="T">Value type.</typeparam>
        /// <param name="useCloning">Need to clone object values.</param>
		/// <returns>CLR value list.</returns>
		internal T[] ExtractRawValues<T>(bool useCloning)
		{
            return ExtractRawValues<T>(this, useCloning);
		}

		/// <summary>
		/// Extracts CLR raw values from a COM property entry.
		/// </summary>
		/// <typeparam name="T">Value type.</typeparam>
		/// <param name="entry">IADsPropertyEntry implementation.</param>
        /// <param name="useCloning">Need to clone object values.</param>
		/// <returns>CLR value list.</returns>
        public static T[] ExtractRawValues<T>(IADsPropertyEntry entry, bool useCloning)
        {
            // Both null and an empty list give an empty array, never null.
            if (entry.Values == null || ((object[])entry.Values).Length == 0)
                return new T[] { };

            object[] values = (object[])entry.Values;
            T[] list = new T[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                // Each element is cast to T directly, so a value of another type throws
                // InvalidCastException instead of being skipped.
                list[i] = (T)AdsPropertyValue.ExtractValue(values[i], useCloning);
            }

            return list;
        }

        /// <summary>
        /// Extracts a value from a COM property entry. Returns false if the property's value list is empty
        /// or a cast of the property's value to the specified generic type has failed.
        /// </summary>
        /// <typeparam name="T">Type of the property's value.</typeparam>
        internal static bool TryExtractValue<T>(IADsPropertyEntry entry, out T result)
        {
            // Values are read without cloning, because the single value is only cast and returned.
            var values = ExtractRawValues<object>(entry, false);
            // Only exactly one non-null value counts as success; several values fail rather than
            // returning the first.
            if (values.IsNullOrEmpty() || values.Length != 1 || values[0] == null)
            {
                result = default(T);
                return false;
            }

            // A failed cast is turned into a false result, matching how an empty list is reported.
            try
            {
                result = (T)values[0];
            }
            catch (InvalidCastException)
            {
                result = default(T);
                return false;
            }

            return true;
        }

        #endregion Static: Create
        #endregion methods
    }
}
