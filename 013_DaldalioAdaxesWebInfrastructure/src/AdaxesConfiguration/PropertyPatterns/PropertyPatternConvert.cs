/*
 * Converts a property-pattern item read through ADSI into a DTO for IPropertyPatternConvert.
 * CreatePropertyPatternItem reads the default value through GetDefaultValue, derives generation
 * flags and maps each constraint through CreateConstraintInfo. It then picks either the username
 * DTO, with per-domain selection options, or the default DTO. Values that depend on the property,
 * such as defaults and allowed ranges, go through the injected IDirectoryPropertyValueConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.PropertyPatterns
{
	[ServiceRegistration(typeof(IPropertyPatternConvert))]
	public class PropertyPatternConvert : IPropertyPatternConvert
	{
		private readonly IDirectoryPropertyValueConverter valueConverter;

		public PropertyPatternConvert(IDirectoryPropertyValueConverter valueConverter)
		{
			this.valueConverter = valueConverter ?? throw new ArgumentNullException(nameof(valueConverter));
		}

		public PropertyPatternItemBaseDto ConvertItemFromAdsi(IAdmPropertyPatternItemInfo item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));
			return CreatePropertyPatternItem(item);
		}

		/// <summary>
		/// Generation flags are kept only when a default value exists: an item asking to generate
		/// on create and edit but with no default ends with None.
		/// </summary>
		private PropertyPatternItemBaseDto CreatePropertyPatternItem(IAdmPropertyPatternItemInfo item)
		{
			var defaultValue = GetDefaultValue(item);
			PropertyPatternDefaultValueGenerationOptions options = PropertyPatternDefaultValueGenerationOptions.None;
			if (defaultValue != null)
			{
				if (item.GenerateDefaultValueDuringCreating)
					options |= PropertyPatternDefaultValueGenerationOptions.GenerateOnCreate;
				if (item.GenerateDefaultValueDuringEditing)
					options |= PropertyPatternDefaultValueGenerationOptions.GenerateOnEdit;
			}
			var constraints = new List<PropertyPatternConstraintInfo>();
			// Constraint types that CreateConstraintInfo does not map come back null and are left
			// out. Constraints may therefore hold fewer entries than the item has, and is an empty
			// array when none map.
			foreach (IAdmPropertyPatternConstraintInfo con in item.GetConstraints())
			{
				var constraint = CreateConstraintInfo(item.PropertyName, con);
				if (constraint != null) constraints.Add(constraint);
			}

			// Only username items carry domain options; every other item becomes a
			// DefaultPropertyPatternItemDto with the same shared fields.
			if (item is IAdmUsernamePropertyPatternItemInfo username)
			{
				UsernameDomainSelectionOptionsDto[] domainOptions = null;
				// domainOptions stays null unless IsNullOrEmpty returns false; otherwise it has
				// one entry per source option, in the same order.
				if (!username.DomainOptions.IsNullOrEmpty())
				{
					domainOptions = new UsernameDomainSelectionOptionsDto[username.DomainOptions.Length];
					for (int i = 0; i < username.DomainOptions.Length; i++)
					{
						string domain = username.DomainOptions[i].Key;
						// When an option's value is not IAdmUsernameDomainSelectionOptions, the
						// entry falls back to AlwaysUseDefault with null specific and default
						// domains.
						var domainOption = username.DomainOptions[i].Value as IAdmUsernameDomainSelectionOptions;
						domainOptions[i] = new UsernameDomainSelectionOptionsDto
						{
							Domain = domain,
							Mode = domainOption != null ? domainOption.Mode : UsernameDomainSelectionMode.AlwaysUseDefault,
							SpecificDomains = domainOption?.SpecificDomains,
							DefaultDomain = domainOption?.DefaultDomain
						};
					}
				}

				return new UsernamePropertyPatternItemDto
				{
					PropertyName = item.PropertyName,
					IsPropertyRequired = item.IsPropertyRequired,
					DefaultValue = defaultValue,
					DefaultValueGenerationOptions = options,
					Constraints = constraints.ToArray(),
					Hint = item.Hint,
					PropertyInfoMode = (PropertyPatternInfoMode)item.PropertyInfoMode,
					CustomHelpText = item.CustomHelpText,
					DomainOptions = domainOptions
				};
			}

			return new DefaultPropertyPatternItemDto
			{
				PropertyName = item.PropertyName,
				IsPropertyRequired = item.IsPropertyRequired,
				DefaultValue = defaultValue,
				DefaultValueGenerationOptions = options,
				Constraints = constraints.ToArray(),
				Hint = item.Hint,
				PropertyInfoMode = (PropertyPatternInfoMode)item.PropertyInfoMode,
				CustomHelpText = item.CustomHelpText,
			};
		}

		/// <summary>
		/// A COMException while reading the default counts as no default. Strings pass through
		/// unchanged except on the userParameters property; non-string values and userParameters
		/// strings go through the value converter. So a string default on displayName is returned
		/// as is, while the same string on userParameters is converted.
		/// </summary>
		private object GetDefaultValue(IAdmPropertyPatternItemInfo itemInfo)
		{
			object defaultValue = null;
			try
			{
				defaultValue = itemInfo.DefaultValue;
			}
			catch (COMException)
			{
				// Will ignore invalid values of "userParameters" property (i.e. which has status "Needs Repair").
			}
			return 
				defaultValue is null ? null :
				defaultValue is string defaultStringValue && !StringComparer.OrdinalIgnoreCase.Equals(itemInfo.PropertyName, "userParameters")
				?
					defaultStringValue : 
					ConvertDefaultValueFromAdsi(itemInfo.PropertyName, defaultValue, valueConverter);
		}

		private static object ConvertDefaultValueFromAdsi(string propertyName, object defaultValue, IDirectoryPropertyValueConverter propertyValueConverter)
		{
			return propertyValueConverter.ToDto(propertyName, defaultValue);
		}

		/// <summary>
		/// Maps a constraint to its DTO by its Type, casting to the matching interface; the cast
		/// throws if the object does not implement the interface its Type names.
		/// </summary>
		private PropertyPatternConstraintInfo CreateConstraintInfo(string propertyName, IAdmPropertyPatternConstraintInfo constraintInfo)
		{
			switch (constraintInfo.Type)
			{
			case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP:
				{
					var regexpConstraint = (IAdmRegexpConstraintInfo)constraintInfo;
					return new RegexpConstraintInfo(
						regexpConstraint.Description, regexpConstraint.DescriptionXml, regexpConstraint.Type, regexpConstraint.Category,
						regexpConstraint.CustomErrorMessage, regexpConstraint.RegularExpression);
				}
			case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH:
				{
					var valueLengthConstraint = (IAdmValueLengthConstraintInfo)constraintInfo;
					return new ValueLengthConstraintInfo(
						valueLengthConstraint.Description, valueLengthConstraint.DescriptionXml, valueLengthConstraint.Type, valueLengthConstraint.Category,
						valueLengthConstraint.MaxLength, valueLengthConstraint.MinLength);
				}
			case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE:
				{
					var valueRangeConstraint = (IAdmValueRangeConstraintInfo)constraintInfo;
					// Null Values become an empty array, giving a range constraint with no values.
					var values = (object[])valueRangeConstraint.Values ?? Array.Empty<object>();
					for (int i = 0; i < values.Length; i++)
					{
						// Each value is converted in place for this property before
						// DirectoryValueDto.Create wraps it.
						values[i] = valueConverter.ToDto(propertyName, values[i]);
					}
					return new ValueRangeConstraintInfo(
						valueRangeConstraint.Description, valueRangeConstraint.DescriptionXml, valueRangeConstraint.Type, valueRangeConstraint.Category,
						Array.ConvertAll(values, DirectoryValueDto.Create),
						valueRangeConstraint.AreValuesDenied);
				}
			case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE:
				{
					var constraint = (IAdmStringValueConstraintInfo)constraintInfo;
					return new StringValueConstraintInfo(
						constraint.Description, constraint.DescriptionXml, constraint.Type, constraint.Category,
						constraint.StartWith, constraint.NotStartWith, constraint.EndWith, constraint.NotEndWith,
						constraint.Contain, constraint.NotContain);
				}
			// Unmapped types return null, which the caller drops.
			default:
				return null;
			}
		}
	}
}
