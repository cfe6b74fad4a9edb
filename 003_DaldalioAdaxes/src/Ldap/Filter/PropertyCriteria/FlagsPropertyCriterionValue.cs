namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System;

  /// <summary>
  /// Represents a set of flags bits: their mask. It defines a part of search criteria that gives
  /// information about used by search criteria bits of a flag property.
  /// </summary>
  /// <remarks>
  /// Use this class to specify a condition in search criteria (for example,
  /// <see cref="Ldap.Filter.PropertyCriteria.FlagsPropertyCriterion"/>) that bits of a specific flag
  /// has value 0 or 1. For example, if you want to show in a search result only enabled users, use
  /// a criterion value with mask = 0x00000002 and value = 0.
  /// </remarks>
  public class FlagsPropertyCriterionValue
  {
    private int mask;
    private int value;

    /// <summary>
    /// A zero mask would select no bits, so it is rejected. Value is kept as given, including bits
    /// outside the mask.
    /// </summary>
    public FlagsPropertyCriterionValue(int mask, int value)
    {
      if (mask == 0)
      {
        throw new ArgumentOutOfRangeException("mask");
      }

      this.mask = mask;
      this.value = value;
    }

    /// <summary>
    /// Gets a value that is combination of flags to search for.
    /// </summary>
    /// <value>
    /// A value that is combination of flags to search for.
    /// </value>
    public int Mask
    {
      get
      {
        return this.mask;
      }
    }

    /// <summary>
    /// Gets a value which gives information about the corresponding flag bits in
    /// Mask property.
    /// </summary>
    /// <value>
    /// A value that gives information about the corresponding flag bits in Mask property.
    /// </value>
    public int Value
    {
      get
      {
        return this.value;
      }
    }

    internal bool Equals(FlagsPropertyCriterionValue criterionValue)
    {
      if (criterionValue == null)
      {
        return false;
      }

      // Raw fields are compared, so mask 2 with value 3 differs from mask 2 with value 2 even
      // though both expect the same masked bit.
      return this.Mask == criterionValue.Mask &&
        this.Value == criterionValue.Value;
    }
  }
}
