/*
 * Builds one LDAP filter string from a SearchCriteriaLdapFilterStructure by appending nested (&…),
 * (|…) and leaf filters to a single StringBuilder. Callers call WriteFilter and then GetResult.
 * Object types form one OR group, and criteria are sent to a type-specific writer by their runtime
 * class. Date and time conditions are written as %adm-CurrentDateTime…% placeholder tokens rather
 * than literal times, so the output depends on the current time only once those tokens are
 * replaced elsewhere. Each opening WriteOpenAnd, WriteOpenOr or WriteOpen is paired with a
 * WriteClose in the same method, which keeps the parentheses balanced.
 */
using System;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Ldap.Filter.PropertyCriteria;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap.Filter {
  /// <summary>
  /// Creates LDAP filter for the search criteria.
  /// </summary>
  public class SearchCriteriaLdapFilterWriter {
    #region Ctor and members definitions

    /// <summary>
    /// When customObjectTypeBuilder is null, WriteObjectTypes uses its built-in mapping. When it is
    /// set, it handles every object type name, including "user".
    /// </summary>
    public SearchCriteriaLdapFilterWriter(Func<string, string> customObjectTypeBuilder) {
      ldapFilter = new StringBuilder();
      this.customObjectTypeBuilder = customObjectTypeBuilder;
    }

    /// <summary>
    /// The only output buffer. Every Write* method appends to it, and nothing clears it, so a
    /// second WriteFilter call extends the first result instead of replacing it.
    /// </summary>
    private StringBuilder ldapFilter;

    /// <summary>
    /// Allows creation custom LDAP search filter for a specified name 
    /// of an object type (adm-ObjectType attribute).
    /// </summary>
    private Func<string, string> customObjectTypeBuilder;

    #endregion

    #region Methods

    /// <summary>
    /// Example: object types ["user","group"] with two AND criteria produce (&amp;(|userFilter
    /// groupFilter)(&amp;c1 c2)). With only criteria, the outer AND holds just the criteria group.
    /// Throws ArgumentNullException for a null structure; a null ObjectTypes or CriterionItems
    /// array fails at its Length.
    /// </summary>
    public void WriteFilter(SearchCriteriaLdapFilterStructure ldapFilterStructure)  {
      if (ldapFilterStructure == null) {
        throw new ArgumentNullException("ldapFilterStructure");
      }

      var hasObjectTypes = ldapFilterStructure.ObjectTypes.Length != 0;
      var hasCriteria = ldapFilterStructure.CriterionItems.Length != 0;

      // With neither object types nor criteria, the fallback filter matches every object.
      if (!hasObjectTypes && !hasCriteria) {
        Write("(objectClass=*)");
        return;
      }

      WriteOpenAnd();
      if (hasObjectTypes) {
        WriteObjectTypes(ldapFilterStructure.ObjectTypes);
      }

      if (hasCriteria) {
        WriteCriteria(ldapFilterStructure.LogicalOperator, ldapFilterStructure.CriterionItems);
      }
      WriteClose();
    }

    /// <summary>
    /// Returns everything appended so far. Call it after WriteFilter, because before that it
    /// returns an empty string.
    /// </summary>
    public string GetResult() {
      return ldapFilter.ToString();
    }

    #endregion

    #region Write specific elements

    /// <summary>
    /// Wraps one filter per type name in a single OR group, so an object matching any listed type
    /// passes. An empty array would yield "(|)", but WriteFilter only calls this when the array is
    /// non-empty.
    /// </summary>
    private void WriteObjectTypes(string[] objectTypes) {
      WriteOpenOr();
      foreach (var objectType in objectTypes) {
        string objectTypeFilter;

        if (customObjectTypeBuilder != null) {
          objectTypeFilter = customObjectTypeBuilder(objectType);
        } else {
          // Only "user", compared case-insensitively, gets this fixed composite filter. Every
          // other name goes to FilterBuilder.CreateObjectTypeFilter.
          if (String.Equals(objectType, "user", StringComparison.OrdinalIgnoreCase)) {
            objectTypeFilter = "(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))";
          } else {
            objectTypeFilter = FilterBuilder.CreateObjectTypeFilter(objectType);
          }
        }
        Write(objectTypeFilter);
      }
      WriteClose();
    }

    /// <summary>
    /// Placeholder for the current time in timestamp format. The expiration comparisons below
    /// compare accountExpires against it.
    /// </summary>
    private const string nowTimestampValRef = "%adm-CurrentDateTime:format[timestamp]%";

    /// <summary>
    /// Joins all criterion filters with the structure's AND or OR. Any operator value other than
    /// AND becomes OR.
    /// </summary>
    private void WriteCriteria(ADM_LOGICALOPERATION_ENUM logicalOperator, PropertySearchCriterion[] criterionItems) {
      if (logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND) {
        WriteOpenAnd();
      } else {
        WriteOpenOr();
      }

      foreach (var criterion in criterionItems) {
        WriteCriterion(criterion);
      }

      WriteClose();
    }

    /// <summary>
    /// The first successful cast decides the writer, so if one criterion class derives from
    /// another, this order decides which writer handles it. Any other criterion type throws
    /// NotSupportedException.
    /// </summary>
    private void WriteCriterion(PropertySearchCriterion criterion) {
      var accountExpirationCriterion = criterion as AccountExpirationCriterion;
      if (accountExpirationCriterion != null) {
        WriteCriterion(accountExpirationCriterion);
        return;
      }
      var dateTimePropertyCriterion = criterion as DateTimePropertyCriterion;
      if (dateTimePropertyCriterion != null) {
        WriteCriterion(dateTimePropertyCriterion);
        return;
      }
      var flagsPropertyCriterion = criterion as FlagsPropertyCriterion;
      if (flagsPropertyCriterion != null) {
        WriteCriterion(flagsPropertyCriterion);
        return;
      }
      var groupTypeCriterion = criterion as GroupTypeCriterion;
      if (groupTypeCriterion != null) {
        WriteCriterion(groupTypeCriterion);
        return;
      }
      var propertyOperatorValueCriterion = criterion as PropertyOperatorValueCriterion;
      if (propertyOperatorValueCriterion != null) {
        WriteCriterion(propertyOperatorValueCriterion);
        return;
      }
      throw new NotSupportedException();
    }

    /// <summary>
    /// Writes one sub-filter per value, joined by the criterion's own logical operator. Throws if
    /// there are no values.
    /// </summary>
    private void WriteCriterion(AccountExpirationCriterion criterion) {
      if (criterion.Values.Count == 0) {
        throw new NotSupportedException(Adsi.Resources.Strings.ErrorNoValueSpecified);
      }

      // Treats accountExpires equal to long.MaxValue or 0 as "never expires". expiredFilter is the
      // negation of that, meaning an expiration value is set.
      var neverExpiresFilter =
        "(|(accountExpires=" + long.MaxValue + ")" +
          "(accountExpires=" + 0 + "))";
      var expiredFilter = FilterBuilder.CreateNegation(neverExpiresFilter);

      // isNotExpiredFilter matches accountExpires less than the current timestamp, and
      // isExpiredFilter matches values greater than it. The cases below rely on these comparisons,
      // not on the variable names.
      var isNotExpiredFilter = FilterBuilder.CreateLess("accountExpires", nowTimestampValRef);
      var isExpiredFilter = FilterBuilder.CreateGreater("accountExpires", nowTimestampValRef);

      WriteOpen(criterion.LogicalOperator);
      foreach (var value in criterion.Values) {
        switch (value.ExpirationOperator) {
          case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE:
            WriteOpenAnd();
            Write(expiredFilter);
            // For LESSTHAN, this adds accountExpires > now so that dates already past are
            // excluded. Example: PeriodDays 7 gives now < accountExpires < now+7d.
            if (value.PeriodOperator == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN) {
              Write(isExpiredFilter);
            }
            WritePeriodOperatorFilter("accountExpires", value.PeriodOperator, value.PeriodDays);
            WriteClose();
            break;
          case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED:
            WriteOpenAnd();
            Write(expiredFilter);
            // For MORETHAN, this adds accountExpires < now. With the negated days, PeriodDays 30
            // gives accountExpires < now and > now-30d.
            if (value.PeriodOperator == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN) {
              Write(isNotExpiredFilter);
            }
            // Days are negated so the window is counted back from now. For example, 30 becomes the
            // offset "-30d".
            WritePeriodOperatorFilter("accountExpires", value.PeriodOperator, -value.PeriodDays);
            WriteClose();
            break;
          case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASEXPIRED:
            WriteOpenAnd();
            Write(expiredFilter);
            Write(isNotExpiredFilter);
            WriteClose();
            break;
          case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED:
            // Not expired means either never expiring or an expiration time still in the future.
            WriteOpenOr();
            Write(neverExpiresFilter);
            Write(isExpiredFilter);
            WriteClose();
            break;
          case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES:
            Write(neverExpiresFilter);
            break;
          // Requires accountExpires to be present and not equal to either of the never-expires
          // values.
          case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES:
            WriteOpenAnd();
            Write(expiredFilter);
            Write(FilterBuilder.CreateAttributeHasValueFilter("accountExpires"));
            WriteClose();
            break;
          default:
            throw new NotSupportedException();
        }
      }
      WriteClose();
    }

    /// <summary>
    /// Throws if there are no values. Each value becomes one sub-filter joined by the criterion's
    /// logical operator.
    /// </summary>
    private void WriteCriterion(DateTimePropertyCriterion criterion) {
      if (criterion.Values.Count == 0) {
        throw new NotSupportedException(Adsi.Resources.Strings.ErrorNoValueSpecified);
      }

      WriteOpen(criterion.LogicalOperator);
      foreach (var value in criterion.Values) {
        // Properties listed in AttributeNames.TimestampAttributes use timestamp-format
        // placeholders. Every other property uses generalized-time placeholders in UTC.
        if (AttributeNames.TimestampAttributes.Contains(criterion.PropertyName)) {
          WriteDateTimeCriterionValueTimestamp(criterion.PropertyName, value);
        } else {
          WriteDateTimeCriterionValueDateTime(criterion.PropertyName, value);
        }
      }
      WriteClose();
    }

    /// <summary>
    /// propertyName is a local copy. Renaming it here changes the attribute used by every filter
    /// this method writes for the value.
    /// </summary>
    private void WriteDateTimeCriterionValueTimestamp(string propertyName, DateTimePropertyCriterionValue value) {
      StringComparer zComparer = StringComparer.OrdinalIgnoreCase;

      // A request on lastLogon is rewritten to lastLogonTimestamp. As a result, Never for
      // lastLogon takes the lastLogonTimestamp branch below.
      if (zComparer.Equals(propertyName, "lastLogon")) {
        propertyName = "lastLogonTimestamp";
      }

      const string zeroTimestamp = "0";
      // Despite its name, hasValueFilter is the equality filter propertyName=0.
      var hasValueFilter = FilterBuilder.Create(propertyName, zeroTimestamp);

      switch (value.Operator) {
        case DateTimePropertyCriterionOperator.Never:
          var hasNoValueFilter = FilterBuilder.CreateAttributeDoesNotHaveValueFilter(propertyName);

          // Writes (&(!(lastLogonTimestamp present))(lastLogon=0)).
          if (zComparer.Equals(propertyName, "lastLogonTimestamp")) {
            WriteOpenAnd();
            Write(hasNoValueFilter);
            Write(FilterBuilder.Create("lastLogon", zeroTimestamp));
            WriteClose();
          } else if (zComparer.Equals(propertyName, "lockoutTime")) {
            WriteOpenOr();
            WriteOpenAnd();
            Write(hasNoValueFilter);
            Write(FilterBuilder.CreateAttributeHasValueFilter("lastLogon"));
            WriteClose();
            Write(hasValueFilter);
            WriteClose();
          } else if (zComparer.Equals(propertyName, "badPasswordTime")) {
            Write(hasValueFilter);
          } else {
            // For any other timestamp attribute, "never" is matched as the value long.MaxValue,
            // written in invariant culture.
            Write(FilterBuilder.Create(propertyName, long.MaxValue.ToString(CultureInfo.InvariantCulture)));
          }
          break;
        case DateTimePropertyCriterionOperator.LaterInPast:
          WriteOpenAnd();
          // Bounds the value to the window between now and now minus PeriodDays. Example:
          // PeriodDays 10 gives now-10d < value < now+0d.
          WritePeriodOperatorFilter(propertyName, ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN, 0);
          WritePeriodOperatorFilter(propertyName, ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN, -value.PeriodDays);
          WriteClose();
          break;
        case DateTimePropertyCriterionOperator.EarlierInPast:
          WriteOpenAnd();
          // Excludes zero values, which the Never branch treats as "never", and then requires the
          // value to be older than now minus PeriodDays.
          Write(FilterBuilder.CreateNegation(hasValueFilter));
          WritePeriodOperatorFilter(propertyName, ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN, -value.PeriodDays);
          WriteClose();
          break;
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Same three operators as the timestamp path, but Never simply means the attribute has no
    /// value.
    /// </summary>
    private void WriteDateTimeCriterionValueDateTime(string propertyName, DateTimePropertyCriterionValue value) {
      switch (value.Operator) {
        case DateTimePropertyCriterionOperator.Never:
          Write(FilterBuilder.CreateAttributeDoesNotHaveValueFilter(propertyName));
          break;
        case DateTimePropertyCriterionOperator.LaterInPast:
          WriteOpenAnd();
          // The ",,,utc" and ",{0}d,,utc" forms request the current time in UTC generalized-time
          // format. {0}d shifts it by the given number of days; PeriodDays 5 gives "-5d".
          Write(FilterBuilder.CreateLess(propertyName, "%adm-CurrentDateTime:format[yyyyMMddHHmmss.0Z],,,utc%"));
          string greaterThanOrEqualToPeriodDays = string.Format(CultureInfo.InvariantCulture,
            "%adm-CurrentDateTime:format[yyyyMMddHHmmss.0Z],{0}d,,utc%", -(value.PeriodDays));
          Write(FilterBuilder.CreateGreater(propertyName, greaterThanOrEqualToPeriodDays));
          WriteClose();
          break;
        case DateTimePropertyCriterionOperator.EarlierInPast:
          // Matches values older than now minus PeriodDays.
          string lessThanPeriodDays = string.Format(CultureInfo.InvariantCulture,
            "%adm-CurrentDateTime:format[yyyyMMddHHmmss.0Z],{0}d,,utc%", -(value.PeriodDays));
          Write(FilterBuilder.CreateLess(propertyName, lessThanPeriodDays));
          break;
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Each value splits its Mask into bits that must be clear and bits that must be set. The
    /// per-value AND groups are joined by the criterion's operator.
    /// </summary>
    private void WriteCriterion(FlagsPropertyCriterion criterion) {
      if (criterion.Values.Count == 0) {
        throw new NotSupportedException(Adsi.Resources.Strings.ErrorNoValueSpecified);
      }

      WriteOpen(criterion.LogicalOperator);
      foreach (var value in criterion.Values) {
        // Example: Mask 0x6 and Value 0x2 give negativeMask 0x4 and positiveMask 0x2. That writes
        // (&(!(bit-and 4))(present)(bit-and 2)). If Mask is 0, the value writes an empty "(&)".
        var negativeMask = value.Mask & ~value.Value;
        var positiveMask = value.Mask & value.Value;

        WriteOpenAnd();

        if (negativeMask != 0) {
          Write(FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch(criterion.PropertyName, negativeMask)));
          // Outside systemFlags, this adds a presence test so that objects lacking the attribute
          // do not satisfy the negated bit test.
          if (!String.Equals(criterion.PropertyName, "systemFlags", StringComparison.OrdinalIgnoreCase)) {
            Write(FilterBuilder.CreateAttributeHasValueFilter(criterion.PropertyName));
          }
        }

        if (positiveMask != 0) {
          Write(FilterBuilder.CreateBitAndMatch(criterion.PropertyName, positiveMask));
        }

        WriteClose();
      }
      WriteClose();
    }

    /// <summary>
    /// Each value may constrain the group type, the scope, both, or neither. If it constrains
    /// neither, the value writes an empty "(&amp;)".
    /// </summary>
    private void WriteCriterion(GroupTypeCriterion criterion) {
      if (criterion.Values.Count == 0) {
        throw new NotSupportedException(Adsi.Resources.Strings.ErrorNoValueSpecified);
      }

      WriteOpen(criterion.LogicalOperator);
      foreach (var value in criterion.Values) {

        WriteOpenAnd();

        if (value.GroupType != null) {
          // GroupType.Security requires the int.MinValue bit of groupType. Any other non-null type
          // requires that bit to be clear.
          string typeFilter = FilterBuilder.CreateBitAndMatch("groupType", int.MinValue);
          if (value.GroupType == GroupType.Security) {
            Write(typeFilter);
          } else {
            Write(FilterBuilder.CreateNegation(typeFilter));
            Write(FilterBuilder.CreateAttributeHasValueFilter(criterion.PropertyName));
          }
        }

        if (value.GroupScope != null) {
          // Scope flags are mapped to groupType bits: Local is 4, Global is 2, Universal is 8.
          // Example: Local|Universal gives 12. A bit-OR match then accepts a group with any of the
          // selected scopes.
          int groupScopeMask = 0;
          if ((value.GroupScope & GroupScopes.Local) != 0) {
            groupScopeMask |= 0x00000004;
          }

          if ((value.GroupScope & GroupScopes.Global) != 0) {
            groupScopeMask |= 0x00000002;
          }

          if ((value.GroupScope & GroupScopes.Universal) != 0) {
            groupScopeMask |= 0x00000008;
          }

          Write(FilterBuilder.CreateBitOrMatch("groupType", groupScopeMask));
        }

        WriteClose();
      }
      WriteClose();
    }

    /// <summary>
    /// Processing runs in this order: virtual yes/no attributes first, then EMPTY and NOTEMPTY
    /// (which need no values), then one comparison filter per value.
    /// </summary>
    private void WriteCriterion(PropertyOperatorValueCriterion criterion) {
      if (TryWriteVirtualAttributeCriterion(criterion)) {
        return;
      }

      // EMPTY and NOTEMPTY ignore Values and the logical operator and write one presence filter.
      if (criterion.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY) {
        Write(FilterBuilder.CreateAttributeDoesNotHaveValueFilter(criterion.PropertyName));
        return;
      } else if (criterion.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY) {
        Write(FilterBuilder.CreateAttributeHasValueFilter(criterion.PropertyName));
        return;
      }

      if (criterion.Values.Count == 0) {
        throw new NotSupportedException(Adsi.Resources.Strings.ErrorNoValueSpecified);
      }

      WriteOpen(criterion.LogicalOperator);
      // Resolved once before the loop. An unsupported operator throws before any value filter is
      // appended, but after the opening group has been written.
      var filterBuilder = CreateCompareValueFilterBuilder(criterion.ComparisonOperator);

      foreach (var value in criterion.Values) {
        // An all-255 logonHours value is handled by its own filter. Every other value goes through
        // ConvertValueToString and the selected builder.
        if (TryWriteLogonHoursAnytimePropertyValue(criterion.PropertyName, criterion.ComparisonOperator, value)) {
          continue;
        }

        var stringValue = ConvertValueToString(value);
        Write(filterBuilder(criterion.PropertyName, stringValue));
      }
      WriteClose();
    }

    /// <summary>
    /// Written in place of a null or empty value, so an equality filter never ends up with an empty
    /// right-hand side.
    /// </summary>
    private const string emptyValueReplacement = "\\00";

    /// <summary>
    /// Each name this method checks maps to a fixed userAccountControl/pwdLastSet filter. It
    /// returns false for any other property. The checks are independent ifs, but the names are
    /// distinct, so at most one of them matches.
    /// </summary>
    private bool TryWriteVirtualAttributeCriterion(PropertyOperatorValueCriterion criterion) {
      string filterExpr = null;
      var comparer = StringComparer.OrdinalIgnoreCase;
      
      // Matches userAccountControl with bit 2 set.
      if (comparer.Equals("adm-SearchAttrAccountDisabled", criterion.PropertyName)) {
        filterExpr = FilterBuilder.CreateBitAndMatch(
          "userAccountControl", 2);
      }

      // Requires bit 65536 to be clear and pwdLastSet=0.
      if (comparer.Equals("adm-SearchAttrChangePasswordAtLogon", criterion.PropertyName)) {
        filterExpr = FilterBuilder.CombineWithAnd(
          FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch(
            "userAccountControl", 65536)),
          FilterBuilder.Create(
            "pwdLastSet", 0.ToString(CultureInfo.InvariantCulture)));
      }

      if (comparer.Equals("adm-SearchAttrPasswordNeverExpires", criterion.PropertyName)) {
        filterExpr = FilterBuilder.CreateBitAndMatch(
          "userAccountControl", 65536);
      }

      if (comparer.Equals("adm-SearchAttrPasswordNotRequired", criterion.PropertyName)) {
        filterExpr = FilterBuilder.CreateBitAndMatch(
          "userAccountControl", 32);
      }

      if (comparer.Equals("adm-SearchAttrReversiblePasswordEncryption", criterion.PropertyName)) {
        filterExpr = FilterBuilder.CreateBitAndMatch(
          "userAccountControl", 128);
      }

      if (comparer.Equals("adm-SearchAttrSmartCardRequired", criterion.PropertyName)) {
        filterExpr = FilterBuilder.CreateBitAndMatch(
          "userAccountControl", 262144);
      }

      // A false return lets WriteCriterion continue with ordinary property handling.
      if (filterExpr == null) {
        //not a virtual attribute
        return false;
      }

      if (criterion.Values.Count == 0) {
        throw new NotSupportedException(Adsi.Resources.Strings.ErrorNoValueSpecified);
      }

      if (criterion.ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL
        && criterion.ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL) {
        throw new NotSupportedException(
          string.Format(CultureInfo.CurrentCulture,
            Daldalio.Adaxes.Adsi.Resources.Strings.OperatorNotSupportedTemplate, criterion.ComparisonOperator));
      }
      // Only the first value is read. It must be a boxed bool, or the unboxing cast throws
      // InvalidCastException. NOTEQUAL flips it below, so NOTEQUAL false writes the positive
      // filter.
      var criterionYesNoValue = (bool) criterion.Values[0];

      //if op is not equial then invert filter expression
      if (criterion.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL) {
        criterionYesNoValue = !criterionYesNoValue;
      }

      if (criterionYesNoValue) {
        Write(filterExpr);
      } else {
        Write(FilterBuilder.CreateNegation(filterExpr));
      }

      return true;
    }

    /// <summary>
    /// Returns false, leaving normal handling to the caller, unless the property is logonHours, the
    /// operator is EQUAL or NOTEQUAL, and the value is a 21-byte array of 255s.
    /// </summary>
    private bool TryWriteLogonHoursAnytimePropertyValue(string propertyName,
      ADM_COMPARISONOPERATOR_ENUM comparisonOperator, object propertyValue) {
      if ( !String.Equals(propertyName, "logonHours", StringComparison.OrdinalIgnoreCase) ) {
        return false;
      }
      if (comparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL &&
        comparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL) {
        return false;
      }
      var logonHoursValue = propertyValue as byte[];
      if (logonHoursValue == null || ! IsLogonHoursAnytimeValue(logonHoursValue)) {
        return false;
      }

      // Matches either that exact value or a missing attribute. NOTEQUAL negates the whole OR.
      var logonHoursEqualTo255 = FilterBuilder.CombineWithOr(
        FilterBuilder.Create("logonHours", logonHoursValue),
        FilterBuilder.CreateAttributeDoesNotHaveValueFilter("logonHours"));
      if (comparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL) {
        logonHoursEqualTo255 = FilterBuilder.CreateNegation(logonHoursEqualTo255);
      }
      Write(logonHoursEqualTo255);

      return true;
    }

    /// <summary>
    /// True only for exactly 21 bytes with every byte equal to 255. A wrong length or any other
    /// byte value returns false.
    /// </summary>
    private static bool IsLogonHoursAnytimeValue(byte[] bytes) {
      const int logonHoursValueSize = 21;
      if (bytes.Length != logonHoursValueSize) {
        return false;
      }
      for (int i = 0; i < bytes.Length; i++) {
        if (bytes[i] != 255) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Returns a (name, value) builder for each supported operator. The NOT variants wrap the
    /// positive builder in a negation. Any other operator, including EMPTY and NOTEMPTY if they
    /// reach here, throws NotSupportedException.
    /// </summary>
    private static Func<string, string, string> CreateCompareValueFilterBuilder(
      ADM_COMPARISONOPERATOR_ENUM compareOperator) {
      switch (compareOperator) {
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
          return CreateEqualFilter;
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
          return (propertyName, propertyValue) => FilterBuilder.CreateNegation(CreateEqualFilter(propertyName, propertyValue));
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH:
          return CreateStartWithFilter;
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
          return (propertyName, propertyValue) => FilterBuilder.CreateNegation(CreateStartWithFilter(propertyName, propertyValue));
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH:
          return CreateEndWithFilter;
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
          return (propertyName, propertyValue) => FilterBuilder.CreateNegation(CreateEndWithFilter(propertyName, propertyValue));
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN:
          return CreateContainsFilter;
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
          return (propertyName, propertyValue) => FilterBuilder.CreateNegation(CreateContainsFilter(propertyName, propertyValue));
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
          return CreateLessFilter;
        case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
          return CreateGreaterFilter;

        default:
          throw new NotSupportedException(
            string.Format(CultureInfo.CurrentCulture,
            Daldalio.Adaxes.Adsi.Resources.Strings.OperatorNotSupportedTemplate, compareOperator));
      }
    }

    private static string CreateEqualFilter(string propertyName, string propertyValue) {
      return FilterBuilder.Create(propertyName, propertyValue, "=");
    }

    /// <summary>
    /// Wildcards are added after ConvertValueToString has escaped the value. Example: "Jo" becomes
    /// "Jo*" here, "*Jo" for ends-with, and "*Jo*" for contains.
    /// </summary>
    private static string CreateStartWithFilter(string propertyName, string propertyValue) {
      var value = propertyValue + "*";
      return FilterBuilder.Create(propertyName, value, "=");
    }

    private static string CreateEndWithFilter(string propertyName, string propertyValue) {
      var value = "*" + propertyValue;
      return FilterBuilder.Create(propertyName, value, "=");
    }

    private static string CreateContainsFilter(string propertyName, string propertyValue) {
      var value = "*" + propertyValue + "*";
      return FilterBuilder.Create(propertyName, value, "=");
    }

    /// <summary>
    /// The less and greater builders compare with inclusive "&lt;=" and "&gt;=".
    /// </summary>
    private static string CreateLessFilter(string propertyName, string propertyValue) {
      return FilterBuilder.Create(propertyName, propertyValue, "<=");
    }

    private static string CreateGreaterFilter(string propertyName, string propertyValue) {
      return FilterBuilder.Create(propertyName, propertyValue, ">=");
    }

    /// <summary>
    /// Type checks run in a set order. bool is checked before the generic ToString, which would
    /// otherwise produce "True", and byte[] is checked because ToString on an array yields only its
    /// type name.
    /// </summary>
    private static string ConvertValueToString(object value) {
      if (value == null) {
        return emptyValueReplacement;
      }

      if (value is bool) {
        var boolValue = (bool)value;
        // Written as the upper-case TRUE or FALSE used by LDAP boolean syntax.
        return boolValue ? "TRUE" : "FALSE";
      }

      var bytes = value as byte[];
      if (bytes != null) {
        return Transform.ToRfc2254HexString(bytes);
      }

      if (value is DateTime) {
        var dateTimeValue = (DateTime)value;
        return Transform.ToUtcTime(dateTimeValue);
      }

      // A value whose ToString is null or empty is treated like null.
      var stringValue = value.ToString();
      if (string.IsNullOrEmpty(stringValue)) {
        return emptyValueReplacement;
      }

      // Every % is doubled before escaping, in the same filter string that carries the %adm-…%
      // tokens. Example: "50%" becomes "50%%" and is then escaped.
      return Transform.EscapeLdapFilterValue(stringValue.Replace("%", "%%"));
    }

    /// <summary>
    /// Writes propertyName compared with now shifted by periodDays. LESSTHAN uses less, and any
    /// other operator uses greater.
    /// </summary>
    private void WritePeriodOperatorFilter(string propertyName, ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator, int periodDays) {
      // The sign is always explicit. Example: 7 gives "+7d" and -7 gives "-7d", so 0 becomes
      // "+0d".
      var tsOffset = periodDays < 0
        ? periodDays.ToString(CultureInfo.InvariantCulture)
        : "+" + periodDays.ToString(CultureInfo.InvariantCulture);
      var tsVal = ("%adm-CurrentDateTime:format[timestamp]," + tsOffset + "d%");

      string filterbuilder;
      if (periodOperator == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN)
        filterbuilder = FilterBuilder.CreateLess(propertyName, tsVal);
      else
        filterbuilder = FilterBuilder.CreateGreater(propertyName, tsVal);

      Write(filterbuilder);
    }

    /// <summary>
    /// Any logical operator other than AND opens an OR group.
    /// </summary>
    private void WriteOpen(ADM_LOGICALOPERATION_ENUM logicalOperator) {
      if (logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND) {
        WriteOpenAnd();
      } else {
        WriteOpenOr();
      }
    }

    private void WriteOpenAnd() {
      ldapFilter.Append("(&");
    }

    private void WriteOpenOr() {
      ldapFilter.Append("(|");
    }

    private void WriteClose() {
      ldapFilter.Append(")");
    }

    /// <summary>
    /// Appends the text unchanged. Callers pass complete, parenthesized filters.
    /// </summary>
    private void Write(string filter) {
      ldapFilter.Append(filter);
    }
    #endregion
  }
}
