/*
 * Holds a form view customization plus preset property values for new objects, and converts it to
 * and from its DTO. Preset values live in one of two backing arrays: key/string pairs, or
 * PredefinedField entries carrying typed ADSI values, each exposed to XML serialization through
 * its own Internal property. ToDto reads the typed array when it has entries, else the key/string
 * array, converting each value by the attribute's schema syntax and dropping values that fail.
 * FromDto writes only the typed array and clears the key/string one.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using AdsPropertyValue    = Daldalio.Adaxes.Adsi.AdsPropertyValue;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

public class FormCustomization : ViewCustomization {

	/// <summary>
	/// Key/string form of the preset values, read by ToDto only when predefinedFields2 is null or
	/// empty.
	/// </summary>
	private KeyStringItem[]? predefinedFields;

	/// <summary>
	/// This member is assigned to PredefinedFields2 Xml member, that is responsible for storing PredefinedField data.
	/// Note that this data is usually only present during deserialization.
	/// </summary>
	private PredefinedField[]? predefinedFields2;

	/// <summary>
	/// These are the preset new object property values. The key is an object property name and value is a string with human presentation of the preset value of the given property.
	/// </summary>
	public KeyStringItem[] PredefinedFields {
		get => GetPredefinedFields();
		set => SetPredefinedFields(value);
	}

	/// <summary>
	/// These are the preset new object property values.
	/// </summary>
	[XmlIgnore]
	public PredefinedField[] PredefinedFields2 {
		// Returns a new array each time, so callers changing the result do not alter the stored
		// presets.
		get => predefinedFields2 != null ? predefinedFields2.ToArray() : [];
		// A null assignment becomes an empty array and null entries are filtered out.
		set {
			if (value == null)
				predefinedFields2 = [];
			else predefinedFields2 = value.Where(static item => item != null).ToArray();
		}
	}

	/// <summary>
	/// This property is used only for serialization.
	/// </summary>
	[XmlArray("predefinedFields", Namespace = "http://daldalio.com/adaxes")]
	[XmlArrayItem("add", Type = typeof(KeyStringItem))]
	public KeyStringItem[] PredefinedFieldsInternal {
		// Exposes the raw field, possibly null, without the filtering or empty-array fallback of
		// PredefinedFields.
		get => predefinedFields!;
		set => predefinedFields = value;
	}

	/// <summary>
	/// This property is used only for serialization.
	/// </summary>
	[XmlArray("predefinedFields2", Namespace = "http://daldalio.com/adaxes")]
	[XmlArrayItem("add", Type = typeof(PredefinedField))]
	public PredefinedField[]? PredefinedFields2Internal {
		get => predefinedFields2;
		set => predefinedFields2 = value;
	}

	public FormCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options) {
		List<PredefinedFieldDto>? predefinedFieldsDtos;
		// The typed array wins whenever it has entries, even if the key/string array is also set.
		if (!predefinedFields2.IsNullOrEmpty()) {
			predefinedFieldsDtos = new List<PredefinedFieldDto>(predefinedFields2!.Length);
			foreach (var predefinedField in predefinedFields2) {
				// A property missing from the schema falls back to Syntax.Unknown for conversion.
				var attributeType = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(predefinedField.PropertyName);
				var valueDtosCapacity = predefinedField.Values.Length;
				var valueDtos = new List<DirectoryValueDto>(valueDtosCapacity);
				for (var i = 0; i < valueDtosCapacity; i++) {
					var valueDto = CreatePredefinedFieldDtoValue(attributeType?.Syntax ?? Syntax.Unknown, predefinedField.Values[i]);
					if (valueDto != null)
						valueDtos.Add(valueDto);
				}
				// A field whose values all failed conversion is dropped; with two values where one
				// fails, the DTO keeps the field with one value.
				if (valueDtos.Count > 0)
					predefinedFieldsDtos.Add(new PredefinedFieldDto {
						PropertyName = predefinedField.PropertyName,
						Values       = valueDtos.ToArray()
					});
			}
		} else if (!predefinedFields.IsNullOrEmpty()) {
			predefinedFieldsDtos = new List<PredefinedFieldDto>(predefinedFields!.Length);
			for (var i = 0; i < predefinedFields.Length; i++) {
				var kvp = predefinedFields[i];
				var propertyName = kvp.Key;
				var attributeType = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(propertyName);
				// Key/string entries fall back to Syntax.String and always yield single-value
				// fields.
				var valueDto = CreatePredefinedFieldDtoValue(attributeType?.Syntax ?? Syntax.String, kvp.Value);
				if (valueDto != null)
					predefinedFieldsDtos.Add(new PredefinedFieldDto {
						PropertyName = propertyName,
						Values       = [valueDto]
					});
			}
		} else
			predefinedFieldsDtos = null;
		// With no presets in either array the DTO gets an empty array, never null.
		return new FormCustomizationDto {
			OverrideDefaults = OverrideDefaults,
			CustomizedView   = OverrideDefaults ? CustomizedView.ToDto(options) : null,
			PredefinedFields = predefinedFieldsDtos?.ToArray() ?? []
		};
	}

	public void FromDto(FormCustomizationDto dto) {
		OverrideDefaults = dto.OverrideDefaults;
		if (dto.CustomizedView != null) {
			// When defaults are not overridden, the stored view sections are cleared instead of
			// loaded; a null view in the DTO leaves the view untouched.
			if (dto.OverrideDefaults)
				CustomizedView.FromDto(dto.CustomizedView);
			else
				CustomizedView.Sections.Clear();
		}
		if (dto.PredefinedFields != null) {
			var predefinedFieldsCount = dto.PredefinedFields.Length;
			var predefinedFieldArray = new PredefinedField[predefinedFieldsCount];
			for (var i = 0; i < predefinedFieldsCount; i++) {
				var predefinedFieldDto = dto.PredefinedFields[i];
				var attributeType = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(predefinedFieldDto.PropertyName);
				predefinedFieldArray[i] = new PredefinedField {
					PropertyName = predefinedFieldDto.PropertyName,
					Values       = CreateAdsPropertyValues(attributeType?.Syntax ?? Syntax.Unknown, predefinedFieldDto.Values!)
				};
			}
			// Clearing the key/string array keeps ToDto and serialization from reading stale
			// presets in the other form.
			predefinedFields2 = predefinedFieldArray;
			predefinedFields  = null;
		}
	}

	private static IADsPropertyValue[] CreateAdsPropertyValues(Syntax propertySyntax, IReadOnlyList<DirectoryValueDto> values) {
		var valueCount      = values.Count;
		var adsPropertyValues = new IADsPropertyValue[valueCount];
		for (var i = 0; i < valueCount; i++) {
			var valueDto = values[i];
			object propertyValue;
			// Strings holding value references are stored verbatim, since they cannot be converted
			// to the attribute's type until resolved.
			if (valueDto.Value is string referenceExpressionText && ValueReferenceExpression.ContainsValueReferences(referenceExpressionText))
				propertyValue = referenceExpressionText;
			else
				propertyValue = DirectoryPropertyValueConverter.FromDto(valueDto, propertySyntax.Type, null);
			// The ADSI type is inferred from the converted value, not from the schema syntax.
			adsPropertyValues[i] = new AdsPropertyValue(propertyValue, AdsType.GetAdsType(propertyValue).Type);
		}
		return adsPropertyValues;
	}
	private static DirectoryValueDto? CreatePredefinedFieldDtoValue(Syntax syntax, IADsPropertyValue adsPropValue) {
		try {
			// Any failure in this method yields null, and ToDto skips that value.
			var propValue = AdsPropertyValue.ExtractValue(adsPropValue, false);
			if (propValue is string referenceText && ValueReferenceExpression.ContainsValueReferences(referenceText))
				return new DirectoryValueDto {
					Value = referenceText,
					Type  = DirectoryValueType.String
				};
			try {
				return DirectoryPropertyValueConverter.ToDto(propValue, syntax.Type);
			} catch (InvalidCastException) {
				propValue = syntax.FromAny(propValue, LocalizationContext.Current);
				return DirectoryPropertyValueConverter.ToDto(propValue, syntax.Type);
			}
		} catch (Exception) {
			return null;
		}
	}
	private static DirectoryValueDto? CreatePredefinedFieldDtoValue(Syntax syntax, string valueAsString) {
		// Reference strings bypass parsing and are exported as plain strings.
		if (ValueReferenceExpression.ContainsValueReferences(valueAsString))
			return new DirectoryValueDto {
				Type  = DirectoryValueType.String,
				Value = valueAsString
			};
		try {
			// The string is parsed by the syntax first; a parse or conversion failure returns
			// null.
			return DirectoryPropertyValueConverter.ToDto(syntax.FromAny(valueAsString, LocalizationContext.Current), syntax.Type);
		} catch (Exception) {
			return null;
		}
	}

	private KeyStringItem[] GetPredefinedFields() {
		// Returns the stored array itself, not a copy, unlike PredefinedFields2.
		if (predefinedFields != null)
			return predefinedFields;
		return [];
	}
	private void SetPredefinedFields(KeyStringItem[]? value) {
		// Unlike PredefinedFields2, null is kept as null, which ToDto treats the same as empty.
		if (value == null) {
			predefinedFields = null;
			return;
		}
		predefinedFields = value.Where(static item => item != null).ToArray();
	}
}
