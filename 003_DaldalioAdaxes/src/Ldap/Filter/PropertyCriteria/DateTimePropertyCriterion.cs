/*
 * Pairs a caller-chosen property name with an ordered list of operator-and-day-count values.
 * Criteria compare by name, logical operator and those values in order.
 */
namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System.Collections.Generic;
  using Daldalio.Adaxes.Utils;

  public class DateTimePropertyCriterion: PropertySearchCriterion
  {
    private string propertyName;
    private List<DateTimePropertyCriterionValue> values;

    public DateTimePropertyCriterion(string propertyName)
    {
      // The name is checked before it is stored.
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
      this.propertyName = propertyName;
      this.values = new List<DateTimePropertyCriterionValue>();
    }

    public DateTimePropertyCriterion(
      string propertyName,
      ICollection<DateTimePropertyCriterionValue> values)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
      this.propertyName = propertyName;
      // Copies the given collection into a new list, so later changes to the caller's collection
      // don't reach this criterion. A null collection makes the List constructor throw
      // ArgumentNullException.
      this.values = new List<DateTimePropertyCriterionValue>(values);
    }

    public override string PropertyName
    {
      get
      {
        return propertyName;
      }
    }

    /// <summary>
    /// The base comparison (name ignoring case, same logical operator) must hold and the values
    /// must match pairwise by index. For example, [(A, 30), (B, 7)] and [(B, 7), (A, 30)] compare
    /// unequal.
    /// </summary>
    internal override bool Equals(PropertySearchCriterion other)
    {
      if (other == null)
      {
        return false;
      }

      var obj = other as DateTimePropertyCriterion;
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

    /// <summary>
    /// Returns the live list, so items added here join the criterion and its equality check.
    /// </summary>
    public IList<DateTimePropertyCriterionValue> Values
    {
      get
      {
        return values;
      }
    }
  }
}
