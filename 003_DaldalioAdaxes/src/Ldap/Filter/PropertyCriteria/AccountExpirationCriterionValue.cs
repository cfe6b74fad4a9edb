/*
 * Describes one account expiration condition: an expiration operator, optionally with a period
 * operator and a day count. Equality compares all three fields.
 */
namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

  public class AccountExpirationCriterionValue
  {
    /// <summary>
    /// Leaves periodOperator at the enum's zero value and periodDays at 0. Equals compares these
    /// defaults too, so this value equals one built with the three-argument constructor from the
    /// same operator, the zero enum value and 0.
    /// </summary>
    public AccountExpirationCriterionValue(
      ADM_EXPIRATIONOPERATOR_ENUM expirationOperator)
    {
      this.expirationOperator = expirationOperator;
    }

    public AccountExpirationCriterionValue(
      ADM_EXPIRATIONOPERATOR_ENUM expirationOperator,
      ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator,
      int periodDays)
    {
      this.expirationOperator = expirationOperator;
      this.periodOperator = periodOperator;
      // No range check is made, so zero or negative day counts are stored as given.
      this.periodDays = periodDays;
    }

    private ADM_EXPIRATIONOPERATOR_ENUM expirationOperator;

    public ADM_EXPIRATIONOPERATOR_ENUM ExpirationOperator
    {
      get
      {
        return this.expirationOperator;
      }
    }

    private ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator;

    public ADM_PERIODCOMPARISONOPERATOR_ENUM PeriodOperator
    {
      get
      {
        return this.periodOperator;
      }
    }

    private int periodDays;

    public int PeriodDays
    {
      get
      {
        return this.periodDays;
      }
    }

    /// <summary>
    /// This is an internal overload, not an override, so object.Equals and GetHashCode still
    /// compare instances by reference in collections.
    /// </summary>
    internal bool Equals(AccountExpirationCriterionValue value)
    {
      if (value == null)
      {
        return false;
      }

      return
        this.ExpirationOperator == value.ExpirationOperator &&
        this.PeriodOperator == value.PeriodOperator &&
        this.PeriodDays == value.PeriodDays;
    }
  }
}
