/*
 * Holds one immutable condition made of an operator and a day count, with no range check on the
 * count, plus the field-by-field test that criteria use to compare their value lists.
 */
namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  public class DateTimePropertyCriterionValue
  {
    private DateTimePropertyCriterionOperator @operator;
    private int periodDays;

    public DateTimePropertyCriterionValue(
      DateTimePropertyCriterionOperator @operator,
      int periodDays)
    {
      this.@operator = @operator;
      this.periodDays = periodDays;
    }

    public DateTimePropertyCriterionOperator Operator
    {
      get
      {
        return this.@operator;
      }
    }

    public int PeriodDays
    {
      get
      {
        return this.periodDays;
      }
    }

    /// <summary>
    /// This internal overload leaves object.Equals and GetHashCode at reference semantics.
    /// </summary>
    internal bool Equals(DateTimePropertyCriterionValue value)
    {
      if (value == null)
      {
        return false;
      }

      return this.Operator == value.Operator &&
        this.PeriodDays == value.PeriodDays;
    }
  }
}
