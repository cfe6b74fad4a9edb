/*
 * Converts search criteria between LDAP filter strings and the DTOs used by the web layer, and
 * builds text descriptions of a filter. Reading goes from filter string to reader structure, then
 * to criterion objects, then to DTOs. Writing goes from DTOs to criterion objects and then to the
 * filter writer. The description path uses the same DTO-to-criterion conversion. Both directions
 * dispatch on the runtime type of each criterion, and operators move between the DTO enums and the
 * interop enums by numeric casts. Because of those casts, each pair of enums must keep matching
 * numeric values.
 */
using Autofac;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Ldap.Filter.PropertyCriteria;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using Daldalio.Adaxes.Utils;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Utils.FilterDescription;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search
{
	[ServiceRegistration(typeof(IPropertySearchCriterionConvert))]
  public class PropertySearchCriterionConvert : IPropertySearchCriterionConvert
  {
    private IDirectoryPropertyValueConverter valueConverter;
    private IDirectorySchema directorySchema;
    private INtdsServiceSchema schema;
    /// <summary>
    /// Value types for search-only attribute names that the schema lookup in
    /// ToDto(PropertyOperatorValueCriterion) is not asked about. Names match ignoring case, and
    /// every entry here is Boolean.
    /// </summary>
    private readonly Dictionary<string, DirectoryPropertyType> virtualAttrsValueType = new Dictionary<string, DirectoryPropertyType>(StringComparer.OrdinalIgnoreCase) {{
      "adm-SearchAttrAccountDisabled", DirectoryPropertyType.Boolean
    }, {
      "adm-SearchAttrSmartCardRequired", DirectoryPropertyType.Boolean
    }, {
      "adm-SearchAttrPasswordNotRequired", DirectoryPropertyType.Boolean
    }, {
      "adm-SearchAttrPasswordNeverExpires", DirectoryPropertyType.Boolean
    }, {
      "adm-SearchAttrChangePasswordAtLogon", DirectoryPropertyType.Boolean
    }, {
      "adm-SearchAttrReversiblePasswordEncryption", DirectoryPropertyType.Boolean
    }};

    private ILocalizationContextInitializer localizationContextInitializer;

    public PropertySearchCriterionConvert(IDirectoryPropertyValueConverter valueConverter, IDirectorySchema directorySchema, INtdsServiceSchema schema, ILocalizationContextInitializer localizationContextInitializer)
    {
      ExceptionHelper.ThrowIfNull(valueConverter, nameof(valueConverter));
      ExceptionHelper.ThrowIfNull(directorySchema, nameof(directorySchema));
      ExceptionHelper.ThrowIfNull(schema, nameof(schema));
      ExceptionHelper.ThrowIfNull(localizationContextInitializer, nameof(localizationContextInitializer));
      this.valueConverter = valueConverter;
      this.directorySchema = directorySchema;
      this.schema = schema;
      this.localizationContextInitializer = localizationContextInitializer;
    }


    /// <summary>
    /// Returns null for a null or empty filter. It also returns null when the reader gives no
    /// structure or a structure without object types. Otherwise each criterion item is converted in
    /// order, so DTO index i matches reader item i.
    /// </summary>
    public SearchCriteriaFilterDto ConvertFromLdapFilter(string ldapFilter)
    {
      if (string.IsNullOrEmpty(ldapFilter))
      {
        return null;
      }
      SearchCriteriaLdapFilterStructure ldapFilterStructure = SearchCriteriaLdapFilterReader.ReadFilter(ldapFilter, schema);
      if (ldapFilterStructure?.ObjectTypes == null)
      {
        return null;
      }
      int itemCount = ldapFilterStructure.CriterionItems.Length;
      var criterionItems = new PropertySearchCriterionDto[itemCount];
      for (int i = 0; i < itemCount; i++)
      {
        criterionItems[i] = ToDto(ldapFilterStructure.CriterionItems[i]);
      }
      // The logical operator is cast by number from the reader's enum to LogicalOperatorType.
      return new SearchCriteriaFilterDto(criterionItems, (LogicalOperatorType)ldapFilterStructure.LogicalOperator, ldapFilterStructure.ObjectTypes);
    }

    /// <summary>
    /// A null DTO throws. customObjectTypeBuilder is handed to the writer unchanged and defaults to
    /// null.
    /// </summary>
    public string ConvertToLdapFilter(SearchCriteriaFilterDto filterDto, Func<string, string> customObjectTypeBuilder = null)
    {
      if (filterDto == null)
      {
        throw new ArgumentNullException(nameof(filterDto));
      }
      SearchCriteriaLdapFilterStructure ldapFilterStructure = FromDto(filterDto);
      var filterWriter = new SearchCriteriaLdapFilterWriter(customObjectTypeBuilder);
      filterWriter.WriteFilter(ldapFilterStructure);
      return filterWriter.GetResult();
    }

    public string[] GetCriteriaFilterDescriptions(SearchCriteriaFilterDto filterDto)
    {
      ExceptionHelper.ThrowIfNull(filterDto, nameof(filterDto));
      // The DTO is turned back into the same structure that ConvertToLdapFilter writes, so
      // descriptions and generated filters come from identical criteria.
      var ldapFilterStructure = FromDto(filterDto);

      string[] valueOrSubfilterDesc;
      // The description is built while the custom localization context is active. The using block
      // disposes that context before the result is returned.
      using (localizationContextInitializer.SetCustomContext())
        valueOrSubfilterDesc = SearchCriteriaLdapFilterDescriptionBuilder.BuildFilterDescription(
          ldapFilterStructure,
          new CriteriaFilterDescriptionContext(
            directorySchema,
            schema),
          true);

      return valueOrSubfilterDesc;
    }

    /// <summary>
    /// Type checks run in a fixed order and the first match wins. A criterion class that derives
    /// from one checked later must stay above it. Any type not listed throws NotSupportedException.
    /// </summary>
    private PropertySearchCriterionDto ToDto(PropertySearchCriterion criterion)
    {
      var accountExpirationCriterion = criterion as AccountExpirationCriterion;
      if (accountExpirationCriterion != null)
      {
        return ToDto(accountExpirationCriterion);
      }

      var dateTimePropertyCriterion = criterion as DateTimePropertyCriterion;
      if (dateTimePropertyCriterion != null)
      {
        return ToDto(dateTimePropertyCriterion);
      }

      var flagsPropertyCriterion = criterion as FlagsPropertyCriterion;
      if (flagsPropertyCriterion != null)
      {
        return ToDto(flagsPropertyCriterion);
      }

      var groupTypeCriterion = criterion as GroupTypeCriterion;
      if (groupTypeCriterion != null)
      {
        return ToDto(groupTypeCriterion);
      }

      var propertyOperatorValueCriterion = criterion as PropertyOperatorValueCriterion;
      if (propertyOperatorValueCriterion != null)
      {
        return ToDto(propertyOperatorValueCriterion);
      }

      throw new NotSupportedException();
    }

    /// <summary>
    /// Each value copies the expiration operator, the period operator (both as numeric enum casts)
    /// and the day count. The property name is taken from the criterion itself.
    /// </summary>
    private static PropertySearchCriterionDto ToDto(AccountExpirationCriterion criterion)
    {
      var values = new List<AccountExpirationCriterionValueDto>();
      foreach (AccountExpirationCriterionValue value in criterion.Values)
      {
        values.Add(new AccountExpirationCriterionValueDto(
          (ExpirationOperatorType)value.ExpirationOperator,
          (PeriodComparisonOperatorType)value.PeriodOperator,
          value.PeriodDays));
      }
      return new AccountExpirationCriterionDto(
        criterion.PropertyName,
        (LogicalOperatorType)criterion.LogicalOperator,
        values.ToArray());
    }

    private static PropertySearchCriterionDto ToDto(DateTimePropertyCriterion criterion)
    {
      // The list is pre-sized from Values.Count, because exactly one DTO is added for each value.
      var values = new List<DateTimePropertyCriterionValueDto>(criterion.Values.Count);
      foreach (DateTimePropertyCriterionValue value in criterion.Values)
      {
        values.Add(new DateTimePropertyCriterionValueDto(
          value.Operator,
          value.PeriodDays));
      }
      return new DateTimePropertyCriterionDto(
        criterion.PropertyName,
        (LogicalOperatorType)criterion.LogicalOperator,
        values.ToArray());
    }

    private static PropertySearchCriterionDto ToDto(FlagsPropertyCriterion criterion)
    {
      // Mask and value are copied as they are, one DTO for each flags value.
      var values = new List<FlagsPropertyCriterionValueDto>(criterion.Values.Count);
      foreach (FlagsPropertyCriterionValue value in criterion.Values)
      {
        values.Add(new FlagsPropertyCriterionValueDto(
          value.Mask,
          value.Value));
      }
      return new FlagsPropertyCriterionDto(
        criterion.PropertyName,
        (LogicalOperatorType)criterion.LogicalOperator,
        values.ToArray());
    }

    private static PropertySearchCriterionDto ToDto(GroupTypeCriterion criterion)
    {
      // Group type and scope are copied as they are for each value.
      var values = new List<GroupTypeCriterionValueDto>(criterion.Values.Count);
      foreach (GroupTypeCriterionValue value in criterion.Values)
      {
        values.Add(new GroupTypeCriterionValueDto(
          value.GroupType,
          value.GroupScope));
      }
      return new GroupTypeCriterionDto(
        criterion.PropertyName,
        (LogicalOperatorType)criterion.LogicalOperator,
        values.ToArray());
    }

    /// <summary>
    /// The value type comes from the virtual attribute table first and from the schema only
    /// otherwise. For example, "adm-SearchAttrAccountDisabled" yields Boolean without a schema
    /// call. Values are converted only when there is at least one; with none, the DTO receives null
    /// rather than an empty array.
    /// </summary>
    private PropertySearchCriterionDto ToDto(PropertyOperatorValueCriterion criterion)
    {
      if (!virtualAttrsValueType.TryGetValue(criterion.PropertyName, out DirectoryPropertyType valueType))
        valueType = directorySchema.GetPropertyType(criterion.PropertyName);

      object[] criterionValues = null;
      if (criterion.Values.Count > 0)
      {
        criterionValues = valueConverter.ToDto(criterion.PropertyName, criterion.Values.ToArray());
      }
      return new PropertyOperatorValueCriterionDto(
        criterion.PropertyName,
        (LogicalOperatorType)criterion.LogicalOperator,
        criterionValues,
        valueType,
        (ComparisonOperatorType)criterion.ComparisonOperator);
    }

    /// <summary>
    /// Mirrors ToDto(PropertySearchCriterion). Date-time and flags DTOs are matched through the
    /// generic base ValuesPropertySearchCriterionDto&lt;T&gt;, so any DTO carrying those value
    /// types is accepted. The account expiration check runs first. Unknown DTO types throw
    /// NotSupportedException.
    /// </summary>
    private PropertySearchCriterion FromDto(PropertySearchCriterionDto criterionDto)
    {
      var accountExpirationCriterion = criterionDto as AccountExpirationCriterionDto;
      if (accountExpirationCriterion != null)
      {
        return FromDto(accountExpirationCriterion);
      }
      
      var dateTimePropertyCriterion = criterionDto as ValuesPropertySearchCriterionDto<DateTimePropertyCriterionValueDto>;
      if (dateTimePropertyCriterion != null)
      {
        return FromDto(dateTimePropertyCriterion);
      }

      var flagsPropertyCriterion = criterionDto as ValuesPropertySearchCriterionDto<FlagsPropertyCriterionValueDto>;
      if (flagsPropertyCriterion != null)
      {
        return FromDto(flagsPropertyCriterion);
      }

      var groupTypeCriterion = criterionDto as GroupTypeCriterionDto;
      if (groupTypeCriterion != null)
      {
        return FromDto(groupTypeCriterion);
      }

      var propertyOperatorValueCriterion = criterionDto as PropertyOperatorValueCriterionDto;
      if (propertyOperatorValueCriterion != null)
      {
        return FromDto(propertyOperatorValueCriterion);
      }

      throw new NotSupportedException();
    }

    /// <summary>
    /// Rebuilds the criterion through its parameterless constructor and then adds one value for
    /// each value DTO, casting both operators back to the interop enums.
    /// </summary>
    private static PropertySearchCriterion FromDto(AccountExpirationCriterionDto criterionDto)
    {
      var criterion = new AccountExpirationCriterion();
      criterion.LogicalOperator = (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM)criterionDto.LogicalOperator;
      foreach (AccountExpirationCriterionValueDto valueDto in criterionDto.Values)
      {
        criterion.Values.Add(new AccountExpirationCriterionValue(
          (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_EXPIRATIONOPERATOR_ENUM)valueDto.ExpirationOperator,
          (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_PERIODCOMPARISONOPERATOR_ENUM)valueDto.PeriodOperator,
          valueDto.PeriodDays));
      }
      return criterion;
    }

    private static PropertySearchCriterion FromDto(ValuesPropertySearchCriterionDto<DateTimePropertyCriterionValueDto> criterionDto)
    {
      // The property name goes into the constructor, and the logical operator is set before values
      // are added.
      var criterion = new DateTimePropertyCriterion(criterionDto.PropertyName);
      criterion.LogicalOperator = (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM)criterionDto.LogicalOperator;
      foreach (DateTimePropertyCriterionValueDto valueDto in criterionDto.Values)
      {
        criterion.Values.Add(new DateTimePropertyCriterionValue(
          valueDto.Operator,
          valueDto.PeriodDays));
      }
      return criterion;
    }

    private static PropertySearchCriterion FromDto(ValuesPropertySearchCriterionDto<FlagsPropertyCriterionValueDto> criterionDto)
    {
      // Mask and value pairs are added in DTO order.
      var criterion = new FlagsPropertyCriterion(criterionDto.PropertyName);
      criterion.LogicalOperator = (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM)criterionDto.LogicalOperator;
      foreach (FlagsPropertyCriterionValueDto valueDto in criterionDto.Values)
      {
        criterion.Values.Add(new FlagsPropertyCriterionValue(
          valueDto.Mask,
          valueDto.Value));
      }
      return criterion;
    }

    private static PropertySearchCriterion FromDto(GroupTypeCriterionDto criterionDto)
    {
      // Like the account expiration case, this is built with the parameterless constructor, and
      // group type and scope are copied per value.
      var criterion = new GroupTypeCriterion();
      criterion.LogicalOperator = (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM)criterionDto.LogicalOperator;
      foreach (GroupTypeCriterionValueDto valueDto in criterionDto.Values)
      {
        criterion.Values.Add(new GroupTypeCriterionValue(
          valueDto.GroupType,
          valueDto.GroupScope));
      }
      return criterion;
    }

    /// <summary>
    /// Each DTO value is converted back through the value converter. It uses the DTO's ValueType,
    /// cast by number to DirectoryValueType, and null for the converter's third argument. The
    /// comparison operator is set last, with a numeric cast as well.
    /// </summary>
    private PropertySearchCriterion FromDto(PropertyOperatorValueCriterionDto criterionDto)
    {
      var criterion = new PropertyOperatorValueCriterion(criterionDto.PropertyName);
      criterion.LogicalOperator = (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM)criterionDto.LogicalOperator;
      foreach (Object value in criterionDto.Values)
      {
        var adsiValue = valueConverter.FromDto(
          value,
          (Daldalio.Adaxes.Models.DirectoryValueType)criterionDto.ValueType,
          null);
        criterion.Values.Add(adsiValue);
      }
      criterion.ComparisonOperator = (Daldalio.Adaxes.Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM)criterionDto.ComparisonOperator;
      return criterion;
    }

    /// <summary>
    /// Converts every criterion DTO in order into the array index of the same number. Object types
    /// pass through unchanged into the structure used by both the writer and the description
    /// builder.
    /// </summary>
    private SearchCriteriaLdapFilterStructure FromDto(SearchCriteriaFilterDto filterDto)
    {
      var criterionItems = new PropertySearchCriterion[filterDto.CriterionItems.Length];
      for (int i = 0; i < filterDto.CriterionItems.Length; i++)
      {
        criterionItems[i] = FromDto(filterDto.CriterionItems[i]);
      }
      return new SearchCriteriaLdapFilterStructure(
        criterionItems,
        (Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM)filterDto.LogicalOperator,
        filterDto.ObjectTypes);
    }
	}
}
