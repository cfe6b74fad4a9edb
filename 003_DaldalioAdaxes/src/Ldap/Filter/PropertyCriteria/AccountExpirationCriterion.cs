/*
 * Searches on the fixed accountExpires property with a list of expiration conditions. Two such
 * criteria can be compared for equality.
 */
namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System.Collections.Generic;
  using Daldalio.Adaxes.Interop.Adsi;

  public class AccountExpirationCriterion: PropertySearchCriterion
  {
    public override string PropertyName
    {
      get
      {
        return "accountExpires";
      }
    }

    /// <summary>
    /// Created empty and never reassigned, so callers add conditions through Values, which hands
    /// out this same list.
    /// </summary>
    private List<AccountExpirationCriterionValue> values = new List<AccountExpirationCriterionValue>();

    public IList<AccountExpirationCriterionValue> Values
    {
      get
      {
        return this.values;
      }
    }

    /// <summary>
    /// Equal only when the base check passes (property name ignoring case, same logical operator)
    /// and the value lists match item by item in the same order. The same conditions in a different
    /// order compare unequal.
    /// </summary>
    internal override bool Equals(PropertySearchCriterion other)
    {
      if (other == null)
      {
        return false;
      }

      var obj = other as AccountExpirationCriterion;
      if (obj == null)
      {
        return false;
      }

      if (!base.Equals(other))
      {
        return false;
      }

      if (this.Values.Count != obj.Values.Count)
      {
        return false;
      }

      for (int i = 0; i < this.Values.Count; i++)
      {
        if (!this.Values[i].Equals(obj.Values[i]))
        {
          return false;
        }
      }

      return true;
    }
  }
}
