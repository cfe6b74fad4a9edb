/*
 * Holds one group condition in which the type, the scope or both may be given. The constructor
 * enforces that rule, and equality compares the two nullable fields.
 */
namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System;
  using System.Globalization;
  using Daldalio.Adaxes.Adsi.Resources;

  public class GroupTypeCriterionValue
  {
    public GroupTypeCriterionValue(GroupType? groupType, GroupScopes? groupScope)
    {
      // When both are null, this throws an ArgumentException whose message is built from a
      // resource template and the two parameter names.
      if (!groupType.HasValue && !groupScope.HasValue)
      {
        throw new ArgumentException(string.Format(
          CultureInfo.CurrentCulture, Strings.ErrorNeitherArgSpecifiedTemplate,
          "groupType", "groupScope"));
      }

      if (groupScope.HasValue)
      {
        // Only reached when a scope is present. For example, (null, None) throws
        // ArgumentOutOfRangeException, while (T, None) fails here too.
        if (groupScope == GroupScopes.None)
        {
          throw new ArgumentOutOfRangeException("groupScope");
        }
      }

      this.groupType = groupType;
      this.groupScope = groupScope;
    }

    private GroupType? groupType;
    private GroupScopes? groupScope;

    public GroupType? GroupType
    {
      get
      {
        return this.groupType;
      }
    }

    public GroupScopes? GroupScope
    {
      get
      {
        return this.groupScope;
      }
    }

    internal bool Equals(GroupTypeCriterionValue value)
    {
      if (value == null)
      {
        return false;
      }

      // Lifted nullable comparison: two nulls are equal, but null and a value are not, so (T,
      // null) differs from (T, S) for any scope S.
      return this.GroupType == value.GroupType &&
             this.GroupScope == value.GroupScope;
    }
  }
}
