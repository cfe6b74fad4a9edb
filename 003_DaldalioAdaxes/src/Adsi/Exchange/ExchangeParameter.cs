/*
 * Serves as the abstract base for one Exchange parameter stored as a named directory property in a
 * property list. It tracks a value, an optional default, an exception to rethrow on read, and an
 * ADSI control code. The control code is NONE for an unchanged value, UPDATE for a value to write
 * and CLEAR for a value to remove. LoadFromPropertyList fills this state from the list and its
 * additional data, and SaveToPropertyList writes it back. Derived classes supply value conversion,
 * default-value serialization and value-reference resolution. Typed properties in derived classes
 * go through GetValue and SetValue, which keep the control code in step with the value.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	internal abstract class ExchangeParameter
	{
		#region Class members.
			#region Private fields.
		/// <summary>
		/// When set, GetValue throws this exception instead of returning a value; SetValue and
		/// Reset clear it.
		/// </summary>
		private DirectoryComException getValueException;
		private object _value;
		private object defaultValue;

		private ADS_PROPERTY_OPERATION_ENUM controlCode;
		private string directoryPropertyName;

		/// <summary>
		/// COM error code raised by the property list's Item method for a missing property;
		/// LoadFromPropertyList treats it as nothing to load.
		/// </summary>
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
		#endregion
		
			#region Constructor.
		protected ExchangeParameter(string directoryPropertyName)
		{
			this.directoryPropertyName = directoryPropertyName;
		}
		#endregion
		
		#region Abstract methods.
		protected abstract bool TryConvertValueFromPropertyEntry(
			object[] propertyListValues,
			PropertyListSerializationContext context,
			out object value);

		protected abstract object[] ConvertToPropertyListValues(object value, PropertyListSerializationContext context);

		protected abstract string SerializeDefaultValue(object defaultValueToSerialize);

		protected abstract object DeserializeDefaultValue(string serializedDefaultValue);

		protected abstract object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings);
		#endregion

		#region Public properties.
		public virtual ADS_PROPERTY_OPERATION_ENUM ControlCode
		{
			get
			{
				return controlCode;
			}

			set
			{
				// Setting the current code again does nothing, so setting CLEAR a second time does
				// not touch _value.
				if (controlCode == value) return;

				if (value == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
				{
					// Switching to NONE keeps _value as it is.
					controlCode = value;
				}
				else if (value == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
				{
					if (_value == null)
						// No sense to update such values.
						controlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
					else
						controlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
				}
				else if (value == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
				{
					// All pending get values become meaningless.
					_value = null;
					controlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
				}
				else
				{
					// Other ADSI operations, such as append or delete, are rejected.
					throw new NotSupportedException(AdsiStrings.ErrorControlCodeNotSupported);
				}
			}
		}

		public string DirectoryPropertyName
		{
			get { return directoryPropertyName; }
		}

		public bool ModificationEnabled
		{
			// True for both UPDATE and CLEAR; setting true asks for UPDATE, which the ControlCode
			// setter turns into CLEAR when there is no value.
			get { return ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE; }

			set
			{
				ControlCode = value ? 
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE : 
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;
			}
		}

		public DirectoryComException GetValueException
		{
			get { return getValueException; }
			set { getValueException = value; }
		}
		
		public object DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
		#endregion

		#region Public methods.
		/// <summary>
		/// The default value and the property name survive a reset.
		/// </summary>
		public virtual void Reset()
		{
			_value = null;
			getValueException = null;
			controlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;
		}

		public void LoadFromPropertyList(PropertyListSerializationContext context)
		{
			#region Preconditions
			if (string.IsNullOrEmpty(directoryPropertyName))
				throw new InvalidOperationException();
			#endregion

			// The list's additional data must be null or an ExchangeParameterAdditionalData; any
			// other type makes the cast throw.
			ExchangeParameterAdditionalData pla =
				(ExchangeParameterAdditionalData)context.PropertyList.GetAdditionalData();
			if (pla != null)
			{
				getValueException = pla.GetValueException;
				// The current default is replaced only when serialized default text is present.
				if (pla.SerializedDefaultValue != null)
				{
					defaultValue = DeserializeDefaultValue(pla.SerializedDefaultValue);
				}
			}

			IADsPropertyEntry ple;
			try
			{
				ple = (IADsPropertyEntry)context.PropertyList.Item(directoryPropertyName);
			}
			catch (COMException e)
			{
				// A missing property returns without changing the value or the control code; the
				// exception and default loaded above still apply.
				if (e.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
					return;
				throw;
			}

			if (ple.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
			{
				// Goes through the property setter, so any value held in _value is discarded.
				ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
				return;
			}
			if (ple.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE || 
				ple.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
			{
				object[] rawValues = AdsPropertyEntry.ExtractRawValues<object>(ple);
				object v;
				// When the conversion fails, the value and the control code are left unchanged.
				if (TryConvertValueFromPropertyEntry(rawValues, context, out v))
				{
					_value = v;
					// Uses the property setter, so an UPDATE entry whose converted value is null
					// becomes CLEAR.
					ControlCode = ple.ControlCode;
				}
			}
		}

		public void SaveToPropertyList(PropertyListSerializationContext context, bool saveModificationsOnly)
		{
			#region Preconditions
			if (string.IsNullOrEmpty(directoryPropertyName))
				throw new InvalidOperationException();
			#endregion

			AdsPropertyEntry ape;

			// Additional data is written only when there is an exception or a default to carry, so
			// LoadFromPropertyList can read them back.
			if (getValueException != null || defaultValue != null)
			{
				ExchangeParameterAdditionalData pla = new ExchangeParameterAdditionalData();
				if (getValueException != null)
				{
					pla.GetValueException = getValueException;
				}
				if (defaultValue != null)
				{
					pla.SerializedDefaultValue = SerializeDefaultValue(defaultValue);
				}
				context.PropertyList.SetAdditionalData(pla);
			}

			if (ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
			{
				// A clear entry carries no values, so its ADS type is left as unknown.
				ape = new AdsPropertyEntry(
						directoryPropertyName,
						ADSTYPEENUM.ADSTYPE_UNKNOWN,
						ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
						new object[0]
					);
			}
			else if (ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
			{
				// An unchanged value goes into a full save but is left out when only modifications
				// are saved.
				if (saveModificationsOnly || _value == null)
					return;

				object[] propertyListValues = ConvertToPropertyListValues(_value, context);
				if (propertyListValues == null || propertyListValues.Length == 0)
					return;

				// The ADS type of the whole entry is taken from the first converted value.
				ADSTYPEENUM adsType = AdsType.GetAdsType(propertyListValues[0]).Type;
				ape = new AdsPropertyEntry(
						directoryPropertyName, adsType,
						ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE,
						propertyListValues
					);
			}
			else if (ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				object[] propertyListValues = ConvertToPropertyListValues(_value, context);
				// An update that converts to no values writes no entry at all.
				if (propertyListValues == null || propertyListValues.Length == 0)
					return;

				ADSTYPEENUM adsType = AdsType.GetAdsType(propertyListValues[0]).Type;
				ape = new AdsPropertyEntry(
						directoryPropertyName, adsType,
						ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
						propertyListValues
					);
			}
			else
			{
				return;
			}
			// Each path that reaches this line has built an entry for this property.
			context.PropertyList.PutPropertyItem(ape);
		}

		public virtual void ResolveContainedValueReferences(
			ResolveValueReferenceContext context,
			string parameterDisplayName,
			List<string> warnings)
		{
			if (_value != null)
			{
				object resolvedValue = ResolveValueReferences(_value, context, parameterDisplayName, warnings);
				// A reference that resolves to null on an UPDATE becomes a CLEAR. In any other
				// state _value simply becomes null, and GetValue then falls back to the default.
				if (resolvedValue == null && controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
				{
					// Value references were resolved to null.
					ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
				}
				else
				{
					_value = resolvedValue;
				}
			}
		}

		public bool IsValueInitiated()
		{
			// True once any of three things holds: a value is present, a change is pending, or a
			// read error is stored.
			return _value != null || controlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE || 
				getValueException != null;
		}
		#endregion

		#region Protected methods.
		protected virtual bool AreValuesEqual(object x, object y)
		{
			// Derived classes can override this to compare by type; SetValue uses it to decide
			// whether anything changed.
			return object.Equals(x, y);
		}

		// Reads internal _value variable. Default value is taken into account.
		protected object GetValue()
		{
			// A stored read error has priority over both the value and the default.
			if (getValueException != null)
				throw getValueException;

			// ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR means that value is drop to null.
			if (_value == null && controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
				return defaultValue;
			// Example: with _value null and a default of 5, NONE returns 5 but CLEAR returns null.
			return _value;
		}

		// Sets internal _value and initializes changed flag.
		protected virtual void SetValue(object newValue)
		{
			// A new value always discards the stored read error.
			getValueException = null;
			// Example: with a default of 10 and nothing loaded, setting null gives CLEAR, so
			// GetValue then returns null instead of 10.
			if (_value == null && defaultValue != null && newValue == null)
			{
				controlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
				return;
			}

			// Setting the value that is already held keeps the current control code, so it is not
			// marked as an UPDATE.
			if (AreValuesEqual(_value, newValue)) return;
			_value = newValue;
			controlCode = _value == null ? ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR : 
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
		}
		#endregion
		#endregion
	}
}
