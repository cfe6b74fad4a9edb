/*
 * Searches on the fixed groupType property with a list of type-and-scope conditions. Criteria
 * compare for equality through the base check and the conditions in order.
 */
namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System.Collections.Generic;

  public class GroupTypeCriterion: PropertySearchCriterion
  {
    public override string PropertyName
    {
      get
      {
        return "groupType";
      }
    }

    /// <summary>
    /// Created empty and never reassigned, so conditions are added through Values, which returns
    /// this same list.
    /// </summary>
    private List<GroupTypeCriterionValue> values = new List<GroupTypeCriterionValue>();

    public IList<GroupTypeCriterionValue> Values
    {
      get
      {
        return this.values;
      }
    }

    /// <summary>
    /// Equal only if the base check passes and the conditions match pairwise by index, so a
    /// reordered list compares unequal.
    /// </summary>
    internal override bool Equals(PropertySearchCriterion other)
    {
      if (other == null)
      {
        return false;
      }

      var obj = other as GroupTypeCriterion;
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
