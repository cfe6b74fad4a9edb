/*
 * Pairs a caller-chosen property name with an ordered list of mask-and-value conditions;
 * FlagsPropertyCriterionValue refuses a zero mask. Criteria compare by name, logical operator and
 * conditions in order.
 */
namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System;
  using System.Collections.Generic;
  using Daldalio.Adaxes.Utils;

  public class FlagsPropertyCriterion: PropertySearchCriterion
  {
    private string propertyName;
    private List<FlagsPropertyCriterionValue> values;

    public FlagsPropertyCriterion(string propertyName)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
      this.propertyName = propertyName;
      this.values = new List<FlagsPropertyCriterionValue>();
    }

    public FlagsPropertyCriterion(
      string propertyName,
      ICollection<FlagsPropertyCriterionValue> values)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
      this.propertyName = propertyName;
      // Copies the caller's collection, so later edits to it don't reach this criterion. A null
      // collection makes the List constructor throw ArgumentNullException.
      this.values = new List<FlagsPropertyCriterionValue>(values);
    }

    public override string PropertyName
    {
      get
      {
        return propertyName;
      }
    }

    /// <summary>
    /// Returns the live list, so added conditions take part in equality.
    /// </summary>
    public IList<FlagsPropertyCriterionValue> Values
    {
      get
      {
        return values;
      }
    }

    /// <summary>
    /// Besides the base check (name ignoring case, same logical operator), each condition must
    /// match at the same index on both Mask and Value. For example, (mask 0x2, value 0) and (mask
    /// 0x2, value 2) differ, and so do two lists holding the same conditions in another order.
    /// </summary>
    internal override bool Equals(PropertySearchCriterion other)
    {
      if (other == null)
      {
        return false;
      }

      FlagsPropertyCriterion obj = other as FlagsPropertyCriterion;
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
