using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// An Exchange parameter with a Boolean value.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class BooleanValueExchangeParameter : SingleValueExchangeParameter
	{
		#region Construction and destruction.

		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="directoryPropertyName">See <see cref="SingleValueExchangeParameter.DirectoryPropertyName"/>.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="directoryPropertyName"/> is <see langword="null"/>.</exception> 
		public BooleanValueExchangeParameter(string directoryPropertyName)
			: this(directoryPropertyName, false)
		{
		}

		/// <summary>
		/// Creates a new instance of the class with the specified default value.
		/// </summary>
		/// <param name="directoryPropertyName">See <see cref="SingleValueExchangeParameter.DirectoryPropertyName"/>.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="directoryPropertyName"/> is <see langword="null"/>.</exception> 
		/// <param name="defaultValue"><see cref="ExchangeParameter.DefaultValue"/>.</param>
		public BooleanValueExchangeParameter(string directoryPropertyName, bool defaultValue)
			: base(directoryPropertyName)
		{
			// A default is set only when it is true; for false the base default is left unset, and
			// Value still reads false when nothing is stored.
			if (defaultValue)
				DefaultValue = true;
		}

		#endregion Construction and destruction.
		#region ExchangeParameter Members (value references).

		/// <summary>
		/// Boolean values carry no value references, so they are passed through unchanged.
		/// </summary>
		protected override object ResolveValueReferences
			(object valueToResolve, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			return valueToResolve;
		}
		
		#endregion ExchangeParameter Members (value references).

		#region Default value serialization.

		protected override string SerializeDefaultValue(object defaultValueToSerialize)
		{
			return ((bool)defaultValueToSerialize).ToString(CultureInfo.InvariantCulture);
		}

		protected override object DeserializeDefaultValue(string serializedDefaultValue)
		{
			// Must be "True" or "False", matching the invariant-culture ToString above; any other
			// string throws FormatException.
			return bool.Parse(serializedDefaultValue);
		}

		#endregion Default value serialization.

		#region IBooleanValueExchangeParameter Members (public).

		/// <summary>
		/// Gets or sets the parameter's Boolean value.
		/// </summary>
		/// <value><see langword="true"/> or <see langword="false"/>.</value>
		public bool Value
		{
			get
			{
				// A null stored value reads as false, so an unset parameter cannot be told apart
				// from an explicit false.
				object val = GetValue();
				if (val == null)
					return false;
				else
					return (bool)val;
			}
			set
			{
				SetValue(value);
			}
		}

		#endregion IBooleanValueExchangeParameter Members (public).
	}
}
