using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// Converts raw parameters to strongly typed objects.
	/// </summary>
	public static class ParameterDtoConverter
	{
		/// <summary>
		/// Converts an array of raw parameters to strongly typed objects.
		/// </summary>
		/// <param name="admParameters">A collection of raw parameters to be converted.</param>
		/// <param name="valueRefsAllowed">A boolean value indicating whether value references (i.e. %ve% strings) are allowed in strongly typed parameter values.</param>
		/// <param name="serviceContext">A service context that should be used to derive additional context required by some parameter types.</param>
		/// <returns>An array of strongly typed parameters or null if <paramref name="admParameters"/> is null or an empty collection.</returns>
		public static ParameterInfoDtoBase[] FromRawParameters(IAdmParameter[] admParameters, bool valueRefsAllowed, IAdmServiceContext serviceContext)
		{
			// Both a null array and an empty array return null rather than an empty array, so
			// callers must treat null as "no parameters".
			if (admParameters.IsNullOrEmpty())
			{
				return null;
			}

			var result = new List<ParameterInfoDtoBase>(admParameters.Length);

			foreach (var admParameter in admParameters)
			{
				// Every parameter gets its own converter; an unsupported parameter type throws
				// NotSupportedException and aborts the whole batch rather than being skipped.
				var strongParameter = CreateConverter(admParameter, valueRefsAllowed, serviceContext).GetParameterInfo();

				// Converters that yield no info object are dropped, so the result can be shorter
				// than the input and indexes do not line up with admParameters.
				if (strongParameter != null)
				{
					result.Add(strongParameter);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Converts a raw parameter to a strongly typed object.
		/// </summary>
		/// <param name="admParameter">A raw parameter to be converted.</param>
		/// <param name="valueRefsAllowed">A boolean value indicating whether value references (i.e. %ve% strings) are allowed in strongly typed parameter values.</param>
		/// <param name="serviceContext">A service context that should be used to derive additional context required by some parameter types.</param>
		/// <returns>A strongly typed parameter.</returns>
		public static ParameterInfoDtoBase FromRawParameter(IAdmParameter admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
		{
			if (admParameter == null)
			{
				throw new ArgumentNullException(nameof(admParameter));
			}

			var converter = CreateConverter(admParameter, valueRefsAllowed, serviceContext);
			return converter.GetParameterInfo();
		}

		/// <summary>
		/// Converts a value in raw parameter format to a value in strongly typed parameter format.
		/// </summary>
		/// <param name="rawValue">A raw parameter value to be converted.</param>
		/// <param name="admParameter">A raw parameter.</param>
		/// <param name="valueRefsAllowed">A boolean value indicating whether value references (i.e. %ve% strings) are allowed in strongly typed parameter values.</param>
		/// <param name="serviceContext">A service context that should be used to derive additional context required by some parameter types.</param>
		/// <returns>A strongly typed parameter value or null if <paramref name="rawValue"/> is invalid.</returns>
		public static object FromRawParameterValue(object rawValue, IAdmParameter admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
		{
			if (rawValue == null)
			{
				throw new ArgumentNullException(nameof(rawValue));
			}

			if (admParameter == null)
			{
				throw new ArgumentNullException(nameof(admParameter));
			}

			var converter = CreateConverter(admParameter, valueRefsAllowed, serviceContext);

			// Any conversion failure is reported as null instead of an exception, so a null result
			// cannot be told apart from a converter that legitimately returns null.
			try
			{
				return converter.FromRawValue(rawValue);
			}
			catch (Exception)
			{
				//adsi command runtime can throw 'not supported exceptions'
				//so we must try...catch
				return null;
			}
		}

		/// <summary>
		/// Converts a strongly typed parameter value to a raw parameter value.
		/// </summary>
		/// <param name="value">A strongly typed value to be converted.</param>
		/// <param name="admParameter">A raw parameter.</param>
		/// <param name="valueRefsAllowed">A boolean value indicating whether value references (i.e. %ve% strings) are allowed in strongly typed parameter values.</param>
		/// <param name="serviceContext">A service context that should be used to derive additional context required by some parameter types.</param>
		/// <returns>A raw parameter value.</returns>
		public static object ToRawParameterValue(object value, IAdmParameter admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
		{
			if (admParameter == null)
			{
				throw new ArgumentNullException(nameof(admParameter));
			}

			return CreateConverter(admParameter, valueRefsAllowed, serviceContext).ToRawValue(value);
		}

		private static Converter CreateConverter(IAdmParameter admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
		{
			// Each case casts to the interface matching the type tag; a parameter whose Type
			// disagrees with its runtime interface throws InvalidCastException here.
			switch (admParameter.Type)
			{
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:
					return new CheckParameterConverter((IAdmParameterCheck)admParameter, valueRefsAllowed, serviceContext);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT:
					return new TextParameterConverter((IAdmParameterText)admParameter, valueRefsAllowed, serviceContext);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME:
					return new DateTimeParameterConverter((IAdmParameterDateTime)admParameter, valueRefsAllowed, serviceContext);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST:
					return new ListOfValuesParameterConverter((IAdmParameterListOfValues)admParameter, valueRefsAllowed, serviceContext);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST:
					return new CheckListParameterConverter((IAdmParameterCheckList)admParameter, valueRefsAllowed, serviceContext);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT:
					return new DirectoryObjectParameterConverter((IAdmParameterDirectoryObject)admParameter, valueRefsAllowed, serviceContext);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_PROPERTYNAME:
					return new PropertyNameParameterConverter((IAdmParameterPropertyName)admParameter, valueRefsAllowed, serviceContext);
				default:
					throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Adaxes.Adsi.Resources.Strings.ErrorParameterTypeNotSupported, admParameter.DisplayName));
			}
		}

		/// <summary>
		/// Holds the raw parameter, the value-reference flag and the service context for one
		/// conversion; each concrete converter casts AdmParameter back to its own interface.
		/// </summary>
		private abstract class Converter
		{
			protected readonly IAdmServiceContext ServiceContext;

			private readonly IAdmParameter admParameter;
			private readonly bool valueRefsAllowed;

			protected Converter(IAdmParameter admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
			{
				this.admParameter = admParameter;
				this.valueRefsAllowed = valueRefsAllowed;
				ServiceContext = serviceContext;
			}

			protected IAdmParameter AdmParameter => admParameter;

			protected bool ValueRefsAllowed => valueRefsAllowed;

			public abstract ParameterInfoDtoBase GetParameterInfo();

			public abstract object FromRawValue(object rawValue);

			public abstract object ToRawValue(object value);
		}

		/// <summary>
		/// Raw check states are ints: 0 unchecked, 1 checked, 2 undetermined. Strongly typed values
		/// are bool? or a value-reference string.
		/// </summary>
		private class CheckParameterConverter : Converter
		{
			private const int checkParamUncheckedValue = 0;
			private const int checkParamCheckedValue = 1;
			private const int checkParamUndeterminedValue = 2;

			public CheckParameterConverter(IAdmParameterCheck admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
				: base(admParameter, valueRefsAllowed, serviceContext)
			{
			}

			public override ParameterInfoDtoBase GetParameterInfo()
			{
				var checkParameter = (IAdmParameterCheck)AdmParameter;
				object defaultValue = null;
				var defaultValueFound = false;

				// With value references allowed, a string default is passed through unchanged as a
				// possible value reference and the int state is ignored.
				if (ValueRefsAllowed)
				{
					// VR issue:
					// the check parameter cannot escape VRs because it is an int,
					// so we must guess whether a string can be a VR manually
					if (checkParameter.DefaultValue is string vrProbablyString)
					{
						defaultValue = vrProbablyString;
						defaultValueFound = true;
					}
				}

				if (!defaultValueFound)
				{
					var defaultStateRaw = checkParameter.DefaultState;

					// An undetermined state on a two-state checkbox has no bool? equivalent the UI
					// can show, so it becomes false; three-state boxes keep null.
					if (!ValueRefsAllowed &&
					    defaultStateRaw == checkParamUndeterminedValue &&
					    !checkParameter.ThreeStateCheck)
					{
						// VR issue:
						// VRs can be evaluated to %ve% or <<ParameterExpansion>> strings,
						// but raw value can be only int, so VR is resolved to the default value;
						// here, we convert the default raw value to null or bool:
						// for three-state checkboxes, we have null == undefined == VR;
						// otherwise, we have false == undefined
						defaultValue = false;
					}
					else
					{
						defaultValue = FromStateValue(defaultStateRaw);
					}
				}

				return new ParameterCheckBoxInfoDto(
					checkParameter.ID,
					checkParameter.Name,
					checkParameter.DisplayName,
					defaultValue,
					checkParameter.Hint,
					checkParameter.HelpText,
					checkParameter.ThreeStateCheck);
			}

			public override object FromRawValue(object rawValue)
			{
				if (rawValue == null)
				{
					return null;
				}

				if (ValueRefsAllowed)
				{
					// VR issue:
					// the check parameter cannot escape VRs because it is an int,
					// so we must guess whether a string can be a VR manually
					if (rawValue is string vrProbablyString)
					{
						return vrProbablyString;
					}
				}

				// Int states map directly; any other raw type is converted to a string and
				// resolved to a state by the parameter itself.
				if (rawValue is int rawState)
				{
					return FromStateValue(rawState);
				}

				var admParameter = (IAdmParameterCheck)AdmParameter;
				var rawString = admParameter.ValueToString(rawValue, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
				var state = admParameter.GetStateByValue(rawString);
				return FromStateValue(state);
			}

			/// <summary>
			/// This is the inverse of FromStateValue: null becomes 2, true 1, false 0. A string is
			/// passed through as a value reference, and any other type becomes unchecked.
			/// </summary>
			public override object ToRawValue(object value)
			{
				if (value == null)
				{
					return checkParamUndeterminedValue;
				}

				if (value is bool)
				{
					var boolValue = (bool)value;
					return boolValue ? checkParamCheckedValue : checkParamUncheckedValue;
				}

				if (value is string vrString)
				{
					return vrString;
				}

				return checkParamUncheckedValue;
			}

			private static bool? FromStateValue(int rawValue)
			{
				switch (rawValue)
				{
					case checkParamUndeterminedValue:
						return null;
					case checkParamCheckedValue:
						return true;
					case checkParamUncheckedValue:
						return false;
				}

				// Unknown state numbers, for example 5, are read as unchecked rather than
				// rejected.
				return false;
			}
		}

		private class TextParameterConverter : Converter
		{
			public TextParameterConverter(IAdmParameterText admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
				: base(admParameter, valueRefsAllowed, serviceContext)
			{
			}

			public override ParameterInfoDtoBase GetParameterInfo()
			{
				var textParameter = (IAdmParameterText)AdmParameter;
				ParameterTextValueType valueType;

				// The newer interface gives an explicit value type; older parameters only expose
				// the Numeric flag, so they map to Numeric or Text.
				if (textParameter is IAdmParameterText2 textParameter2)
				{
					valueType = textParameter2.ValueType;
				}
				else
				{
					valueType = textParameter.Numeric ? ParameterTextValueType.Numeric : ParameterTextValueType.Text;
				}

				return new ParameterTextInfoDto(
					textParameter.ID,
					textParameter.Name,
					textParameter.DisplayName,
					textParameter.DefaultValue,
					textParameter.Hint,
					textParameter.HelpText,
					valueType,
					textParameter.MinNumericValue,
					textParameter.MaxNumericValue,
					textParameter.AllowEmptyValue,
					textParameter.LimitText);
			}

			/// <summary>
			/// Non-string raw values, numbers included, are dropped as null rather than converted.
			/// </summary>
			public override object FromRawValue(object rawValue)
			{
				// VR issue:
				// even if rawValue is a VR, we just return it
				// because the text parameter value must be a string
				if (rawValue is string vrString)
				{
					return vrString;
				}

				return null;
			}

			public override object ToRawValue(object value)
			{
				if (!ValueRefsAllowed)
				{
					// VR issue:
					// text parameter does not support VRs,
					// so we must escape any string value that can be a VR
					if (value is string text && !string.IsNullOrEmpty(text))
					{
						return AdmValueReferenceUtils.Instance.Escape(text);
					}
				}

				// Null is stored as an empty string so the raw value is never null; with value
				// references allowed, strings pass through unescaped.
				return value ?? string.Empty;
			}
		}

		private class CheckListParameterConverter : Converter
		{
			public CheckListParameterConverter(IAdmParameterCheckList admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
				: base(admParameter, valueRefsAllowed, serviceContext)
			{
			}

			public override ParameterInfoDtoBase GetParameterInfo()
			{
				var checkListParameter = (IAdmParameterCheckList)AdmParameter;
				// A null Items array gives an empty check list; each item reuses the check
				// converter so defaults follow the same rules.
				var rawItems = checkListParameter.Items ?? Array.Empty<IAdmParameterCheck>();
				var items = new ParameterCheckBoxInfoDto[rawItems.Length];

				for (int i = 0; i < rawItems.Length; i++)
				{
					var converter = new CheckParameterConverter(rawItems[i], ValueRefsAllowed, ServiceContext);
					items[i] = (ParameterCheckBoxInfoDto)converter.GetParameterInfo();
				}

				return new ParameterCheckListInfoDto(
					checkListParameter.ID,
					checkListParameter.Name,
					checkListParameter.DisplayName,
					checkListParameter.DefaultValue,
					checkListParameter.Hint,
					checkListParameter.HelpText,
					items,
					checkListParameter.MinimumSelectedItems);
			}

			public override object FromRawValue(object rawValue)
			{
				// With no available items, any selection is treated as invalid and null is
				// returned.
				var availableValues = ((IAdmParameterCheckList)AdmParameter).Items;

				if (availableValues == null)
				{
					return null;
				}

				var availableValueIds = new HashSet<string>();

				foreach (var availableValue in availableValues)
				{
					availableValueIds.Add(availableValue.ID);
				}

				// Only string arrays of item IDs are accepted; any other shape returns null.
				if (!(rawValue is string[] checkedValueIds))
				{
					return null;
				}

				var hasCustomValues = false;

				foreach (var checkedValueId in checkedValueIds)
				{
					if (!availableValueIds.Contains(checkedValueId))
					{
						hasCustomValues = true;
						break;
					}
				}

				// Unknown IDs are silently filtered out while the original order is kept. For
				// example, with items {a, b} and input [a, x, b], the result is [a, b].
				if (hasCustomValues)
				{
					// The capacity is only a hint; at least one ID is known to be unknown, so
					// Length - 1 is an upper bound for the count.
					var clearGuids = new List<string>(checkedValueIds.Length - 1);

					foreach (var checkedValueId in checkedValueIds)
					{
						if (availableValueIds.Contains(checkedValueId))
						{
							clearGuids.Add(checkedValueId);
						}
					}

					checkedValueIds = clearGuids.ToArray();
				}

				return checkedValueIds;
			}

			public override object ToRawValue(object value)
			{
				return value ?? Array.Empty<string>();
			}
		}

		private class ListOfValuesParameterConverter : Converter
		{
			public ListOfValuesParameterConverter(IAdmParameterListOfValues admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
				: base(admParameter, valueRefsAllowed, serviceContext)
			{
			}

			public override ParameterInfoDtoBase GetParameterInfo()
			{
				var listParameter = (IAdmParameterListOfValues)AdmParameter;
				
				var rawValues = listParameter.Values;
				ParameterPredefinedValueDto[] values;

				if (rawValues == null)
				{
					values = Array.Empty<ParameterPredefinedValueDto>();
				}
				else
				{
					values = new ParameterPredefinedValueDto[rawValues.Length];

					// Predefined values are copied as plain display name, ID and default flag
					// without running a converter.
					for (int i = 0; i < rawValues.Length; i++)
					{
						// we don't need to use converter here because only 'smart list' parameter has predefined values
						// which can be a strongly typed object already, and any converter just return string predefined values as-is
						var rawValue = rawValues[i];

						values[i] = new ParameterPredefinedValueDto(rawValue.DisplayName, rawValue.ID, rawValue.IsDefault);
					}
				}

				return new ParameterListInfoDto(
					listParameter.ID,
					listParameter.Name,
					listParameter.DisplayName,
					listParameter.DefaultValue,
					listParameter.Hint,
					listParameter.HelpText,
					values,
					listParameter.AllowCustomValue,
					listParameter.AllowEmptyValue);
			}

			public override object FromRawValue(object rawValue)
			{
				var listParameter = (IAdmParameterListOfValues)AdmParameter;

				string rawString;

				try
				{
					// The raw value is normalized to its regular string form so it can be matched
					// against the predefined values.
					rawString = listParameter.ValueToString(rawValue, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
				}
				catch (Exception)
				{
					// ValueToString() can throw exception for id-values with invalid schema class guid format
					// it means that handling warnings happens on later stages
					rawString = Convert.ToString(rawValue, CultureInfo.InvariantCulture);
					// An unresolved value-ID string falls back to the parameter default instead of
					// exposing the raw ID to the UI.
					if (rawString != null && rawString.StartsWith("ADAXESVALUEID:", StringComparison.OrdinalIgnoreCase))
					{
						return listParameter.DefaultValue;
					}

					return rawString;
				}

				var predefinedValue = listParameter.GetPredefinedValue(rawString);
				// A match is returned as its predefined ID; anything else is kept as a custom
				// string value.
				return predefinedValue != null ? (object)predefinedValue.ID : rawString;
			}

			public override object ToRawValue(object value)
			{
				var listParameter = (IAdmParameterListOfValues)AdmParameter;
				// The direct cast throws InvalidCastException when given a non-string value, and
				// null is passed to the lookup.
				var predefinedValue = listParameter.GetPredefinedValue((string)value);

				if (predefinedValue != null)
				{
					return predefinedValue.ID;
				}

				// Only custom values, meaning those not matched as predefined, are escaped when
				// value references are not allowed.
				if (!ValueRefsAllowed)
				{
					// VR issue:
					// list does not support VRs for custom values,
					// so we must escape any string value that can be a VR
					if (value is string text && !string.IsNullOrEmpty(text))
					{
						return AdmValueReferenceUtils.Instance.Escape(text);
					}
				}

				return value ?? string.Empty;
			}
		}

		private class DateTimeParameterConverter : Converter
		{
			public DateTimeParameterConverter(IAdmParameterDateTime admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
				: base(admParameter, valueRefsAllowed, serviceContext)
			{
			}

			public override ParameterInfoDtoBase GetParameterInfo()
			{
				var dateParameter = (IAdmParameterDateTime)AdmParameter;
				var defaultValue = dateParameter.DefaultValue;

				// Unspecified-kind dates are labelled UTC without shifting the clock value, so
				// 10:00 stays 10:00 and is then serialized as UTC.
				if (defaultValue is DateTime defaultDate && defaultDate.Kind == DateTimeKind.Unspecified)
				{
					defaultValue = DateTime.SpecifyKind(defaultDate, DateTimeKind.Utc);
				}

				var minDate = dateParameter.MinDate;

				if (minDate is DateTime actualMinDate && actualMinDate.Kind == DateTimeKind.Unspecified)
				{
					minDate = DateTime.SpecifyKind(actualMinDate, DateTimeKind.Utc);
				}

				var maxDate = dateParameter.MaxDate;

				if (maxDate is DateTime actualMaxDate && actualMaxDate.Kind == DateTimeKind.Unspecified)
				{
					maxDate = DateTime.SpecifyKind(actualMaxDate, DateTimeKind.Utc);
				}

				return new ParameterDateTimeInfoDto(
					dateParameter.ID,
					dateParameter.Name,
					dateParameter.DisplayName,
					defaultValue,
					dateParameter.Hint,
					dateParameter.HelpText,
					dateParameter.AllowChangeTime,
					minDate,
					maxDate);
			}

			public override object FromRawValue(object rawValue)
			{
				// Blank strings, including whitespace-only ones, count as "no date" just like
				// null.
				if (rawValue == null ||
				    rawValue is string rawString && string.IsNullOrWhiteSpace(rawString))
				{
					return null;
				}

				// A string that still holds a value reference after expansion is returned as-is so
				// the UI can show the template.
				if (ValueRefsAllowed)
				{
					// VR issue:
					// the date parameter cannot escape VRs, but AdmValueFactory
					// substitutes <<ParameterExpansion>> into raw value form if present,
					// so we must check is raw value is still a VR manually
					if (rawValue is string rawVrString &&
					    ValueReferenceExpression.ContainsValueReferences(rawVrString))
					{
						return rawVrString;
					}
				}

				try
				{
					return Syntax.Date.FromAny(rawValue, LocalizationContext.Current);
				}
				catch (Exception)
				{
					//adsi command runtime can throw 'not supported exceptions'
					//so we must try...catch
					return null;
				}
			}

			public override object ToRawValue(object value)
			{
				return value ?? string.Empty;
			}
		}

		private class DirectoryObjectParameterConverter : Converter
		{
			public DirectoryObjectParameterConverter(IAdmParameterDirectoryObject admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
				: base(admParameter, valueRefsAllowed, serviceContext)
			{
			}

			public override ParameterInfoDtoBase GetParameterInfo()
			{
				var objectRefParameter = (IAdmParameterDirectoryObject)AdmParameter;
				
				object defaultValue = null;

				if (objectRefParameter.DefaultValue != null)
				{
					// The default is run through the same conversion as entered values, so it is
					// always an array of references or null.
					defaultValue = FromRawValue(objectRefParameter.DefaultValue);
				}

				SelectObjectParametersDto selectObjectParameters = null;

				var rawSelectObjectParameters = objectRefParameter.SelectObjectParameters;

				if (rawSelectObjectParameters != null)
				{
					selectObjectParameters = SelectObjectParametersDto.Create(
						rawSelectObjectParameters,
						ValueRefsAllowed,
						ServiceContext);
				}

				var predefinedObjects = new List<PredefinedDirectoryObjectDto>();

				var rawPredefinedObjects = objectRefParameter.PredefinedObjects;

				if (rawPredefinedObjects != null)
				{
					foreach (var rawPredefinedObject in rawPredefinedObjects)
					{
						var predifinedObject = PredefinedDirectoryObjectDto.Create(
							rawPredefinedObject,
							ValueRefsAllowed,
							ServiceContext);

						if (predifinedObject != null)
						{
							predefinedObjects.Add(predifinedObject);
						}
					}
				}

				return new ParameterDirectoryObjectInfoDto(
					objectRefParameter.ID,
					objectRefParameter.Name,
					objectRefParameter.DisplayName,
					defaultValue,
					objectRefParameter.Hint,
					objectRefParameter.HelpText,
					selectObjectParameters,
					objectRefParameter.AllowEmptyValue,
					predefinedObjects.ToArray());
			}

			public override object FromRawValue(object rawValue)
			{
				// A string array gives one reference per entry; empty or unparseable entries are
				// dropped, so the output can be shorter than the input.
				if (rawValue is string[] rawObjectStrings)
				{
					// this is a difference between how strongly typed parameter values and raw parameter values are represented:
					// strongly typed directory object values are always object references
					// but raw values can be DN strings or ADsPath strings
					var objectList = new List<DirectoryObjectReferenceDto>(rawObjectStrings.Length);

					foreach (var objectString in rawObjectStrings)
					{
						var objectReference = CreateDirectoryObjectReferenceFromString(objectString);

						if (objectReference != null)
						{
							objectList.Add(objectReference);
						}
					}

					return objectList.ToArray();
				}

				if (rawValue is string rawObjectString && !string.IsNullOrEmpty(rawObjectString))
				{
					var objectReference = CreateDirectoryObjectReferenceFromString(rawObjectString);

					// A single unparseable string gives an empty array rather than null, while
					// non-string input gives null.
					if (objectReference == null)
					{
						return Array.Empty<DirectoryObjectReferenceDto>();
					}

					// this is a difference between how strongly typed parameter values and raw parameter values are represented:
					// strongly typed directory object values are always object references
					// but raw values can be DN strings or ADsPath strings
					return new DirectoryObjectReferenceDto[] { objectReference };
				}

				return null;
			}

			public override object ToRawValue(object value)
			{
				if (value == null)
				{
					return Array.Empty<string>();
				}
				
				// Any non-null value must be a reference array, otherwise the cast throws.
				var objectReferenceArray = (DirectoryObjectReferenceDto[])value;

				var newRawValues = new List<string>(objectReferenceArray.Length);

				foreach (var reference in objectReferenceArray)
				{
					if (reference == null)
					{
						continue;
					}

					// Concrete objects are stored as escaped ADsPaths so path characters are not
					// read as value references; templates are stored raw so they still expand.
					switch (reference.ReferenceType)
					{
						case DirectoryObjectReferenceType.DirectoryObject:
							{
								var objectReference = (ConcreteDirectoryObjectReferenceDto)reference;
								var rawValue = objectReference.Id.ToAdsPath().ToString();
								newRawValues.Add(AdmValueReferenceUtils.Instance.Escape(rawValue));
								break;
							}
						case DirectoryObjectReferenceType.Template:
							{
								var templateReference = (TemplateDirectoryObjectReferenceDto)reference;
								newRawValues.Add(templateReference.Template);
								break;
							}
					}
				}

				return newRawValues.ToArray();
			}

			private DirectoryObjectReferenceDto CreateDirectoryObjectReferenceFromString(string objectAsString)
			{
				if (string.IsNullOrEmpty(objectAsString))
				{
					return null;
				}
				
				// VR issue:
				// the object array parameter cannot unescape VRs, so we must guess whether a string can be a VR manually
				// see AdmParameter.GetRawValue
				if (ValueRefsAllowed && ValueReferenceExpression.ContainsValueReferences(objectAsString))
				{
					return new TemplateDirectoryObjectReferenceDto(objectAsString);
				}

				try
				{
					// A string that parses as an ADsPath is used as a path; any other string is
					// treated as a distinguished name.
					if (AdsPath.TryParse(objectAsString, out var adsPath))
					{
						return new ConcreteDirectoryObjectReferenceDto(DirectoryObjectKey.Create(adsPath));
					}
					else
					{
						return new ConcreteDirectoryObjectReferenceDto(new DNDirectoryObjectKey(objectAsString));
					}
				}
				catch (Exception)
				{
					//adsi command runtime can throw 'not supported exceptions'
					//so we must try...catch
					return null;
				}
			}
		}

		private class PropertyNameParameterConverter : Converter
		{
			public PropertyNameParameterConverter(IAdmParameterPropertyName admParameter, bool valueRefsAllowed, IAdmServiceContext serviceContext)
				: base(admParameter, valueRefsAllowed, serviceContext)
			{
			}

			public override ParameterInfoDtoBase GetParameterInfo()
			{
				var propertyNameParameter = (IAdmParameterPropertyName)AdmParameter;
				object defaultValue = null;

				if (propertyNameParameter.DefaultValue != null)
				{
					defaultValue = FromRawValue(propertyNameParameter.DefaultValue);
				}

				string[] objectClassNames = null;
				string[] propertyNames = null;

				// Only one restriction list is filled, depending on the mode; for other modes both
				// stay null.
				switch (propertyNameParameter.AvailableProperties)
				{
					case ADM_AVAILABLEPROPERTIES_ENUM.ADM_AVAILABLEPROPERTIES_SPECIFICTYPES:
						objectClassNames = propertyNameParameter.ObjectTypeGuids;
						if (objectClassNames != null)
						{
							objectClassNames = ConvertObjectClassGuidsToNames(objectClassNames);
						}
						break;
					case ADM_AVAILABLEPROPERTIES_ENUM.ADM_AVAILABLEPROPERTIES_SPECIFICPROPERTIES:
						propertyNames = propertyNameParameter.SpecificProperties;
						break;
				}

				return new ParameterPropertyNameInfoDto(
					propertyNameParameter.ID,
					propertyNameParameter.Name,
					propertyNameParameter.DisplayName,
					defaultValue,
					propertyNameParameter.Hint,
					propertyNameParameter.HelpText,
					objectClassNames,
					propertyNames,
					propertyNameParameter.AllowEmptyValue);
			}

			public override object FromRawValue(object rawValue)
			{
				// VR issue:
				// even if rawValue is a VR, we just return it because
				// the property name parameter value must be a string
				if (rawValue is string rawString)
				{
					// An empty string is normalized to null, the same as a missing value.
					if (!string.IsNullOrEmpty(rawString))
					{
						return rawString;
					}

					return null;
				}

				return null;
			}

			public override object ToRawValue(object value)
			{
				if (!ValueRefsAllowed)
				{
					// VR issue:
					// property name parameter does not support VRs,
					// so we must escape any string value that can be a VR
					if (value is string text && !string.IsNullOrEmpty(text))
					{
						return AdmValueReferenceUtils.Instance.Escape(text);
					}
				}

				return value ?? string.Empty;
			}

			/// <summary>
			/// Keeps the input order and length. Entries that are not a GUID, or that are not found
			/// in the schema, stay as the original string, so names and GUIDs can be mixed.
			/// </summary>
			private string[] ConvertObjectClassGuidsToNames(string[] objectTypeGuids)
			{
				var names = new string[objectTypeGuids.Length];
				for (int i = 0; i < objectTypeGuids.Length; i++)
				{
					var guid = objectTypeGuids[i];
					if (!Guid.TryParse(guid, out Guid classGuid))
					{
						//defensive fallback
						names[i] = guid;
						continue;
					}

					try
					{
						var objectClass = ServiceContext.Schema.GetObjectClass(classGuid);
						names[i] = objectClass.Name;
					}
					catch (DirectorySchemaItemNotFoundException)
					{
						//defensive fallback
						names[i] = guid;
						continue;
					}
				}

				return names;
			}
		}
	}
}
