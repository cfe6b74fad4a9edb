/*
 * Holds one AdmByteQuantifiedSize as an Exchange parameter value tied to a directory property. In
 * the property list, a size is stored as an AdsLargeInteger of its TotalSize. It is read back from
 * either a large-integer object or a boxed long. Default values are written as invariant-culture
 * decimal strings of TotalSize. The public Value property copies in both directions, and null
 * passes through as null.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// A COM-visible Exchange parameter with AdmByteQuantifiedSize values.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class ByteQuantifiedSizeValueParameter : SingleValueExchangeParameter
	{
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="directoryPropertyName">See <see cref="SingleValueExchangeParameter.DirectoryPropertyName"/>.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="directoryPropertyName"/> is <see langword="null"/>.</exception> 
		public ByteQuantifiedSizeValueParameter(string directoryPropertyName)
			: base(directoryPropertyName)
		{
		}

		#region ExchangeParameter Members (value references).

		protected override object ResolveValueReferences
			(object valueToResolve, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			// A size holds no value references, so it is returned unchanged.
			return valueToResolve;
		}
		
		#endregion ExchangeParameter Members (value references).

		protected override object ConvertToPropertyListValue(object value, PropertyListSerializationContext context)
		{
			if (value == null)
				return null;

			// Only TotalSize is written, so the size is rebuilt from that byte count alone when
			// read back.
			return new AdsLargeInteger(((AdmByteQuantifiedSize)value).TotalSize);
		}

		protected override object ConvertFromPropertyListValue(object propertyListValue, PropertyListSerializationContext context)
		{
			if (propertyListValue == null)
				return null;

			// The stored value may be an IADsLargeInteger or a boxed long. A boxed long fails the
			// interface cast with InvalidCastException, and the catch unboxes it instead. For
			// example, a boxed 1048576L becomes a size of 1048576. Any other type throws from the
			// fallback cast.
			try
			{
				return new AdmByteQuantifiedSize(AdsLargeInteger.ToInt64((IADsLargeInteger)propertyListValue));
			}
			catch (InvalidCastException)
			{
				return new AdmByteQuantifiedSize((long)propertyListValue);
			}
		}

		#region Default value serialization.

		protected override string SerializeDefaultValue(object defaultValueToSerialize)
		{
			// Invariant culture keeps the text free of group separators and local digits. For
			// example, 1073741824 is written as plain digits and read back by the invariant parse
			// below.
			return ((AdmByteQuantifiedSize)defaultValueToSerialize).TotalSize.ToString(CultureInfo.InvariantCulture);
		}

		protected override object DeserializeDefaultValue(string serializedDefaultValue)
		{
			return new AdmByteQuantifiedSize(long.Parse(serializedDefaultValue, CultureInfo.InvariantCulture));
		}

		#endregion Default value serialization.

		#region ByteQuantifiedSizeValueParameter Members (public). 
		/// <summary>
		/// Gets or sets Exchange mailbox size value.
		/// </summary>
		public IAdmByteQuantifiedSize Value
		{
			get
			{
				// Returns a copy, so callers cannot change the stored size. Unlike the auto-reply
				// parameter, an unset value comes back as null.
				AdmByteQuantifiedSize internalValue = this.ValueInternal;
				if (internalValue == null)
					return null;
				return new AdmByteQuantifiedSize(internalValue);
			}
			set
			{
				if (value == null)
				{
					this.ValueInternal = null;
				}
				else
				{
					// Copies the argument, so later changes to the caller's object do not reach
					// the parameter.
					this.ValueInternal = new AdmByteQuantifiedSize(value);
				}
			}
		}
		
		internal AdmByteQuantifiedSize ValueInternal
		{
			get
			{
				return (AdmByteQuantifiedSize)this.GetValue();
			}
			set
			{
				SetValue(value);
			}
		}
		
		#endregion ByteQuantifiedSizeValueParameter Members (public). 
	}
}
