namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System;
  using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
  using Daldalio.Adaxes.Ldap.Filter;
  using Daldalio.Adaxes.Utils;

  /// <summary>
  /// An abstract base class for the classes that represent conditions on
  /// specific property values.
  /// </summary>
  public abstract class PropertySearchCriterion
  {
    /// <summary>
    /// Tells how this condition joins the others. Derived Equals methods compare it through the
    /// base method.
    /// </summary>
    private ADM_LOGICALOPERATION_ENUM logicalOperator;

    /// <summary>
    /// Gets the name of a property the condition is on.
    /// </summary>
    /// <value>
    /// Name of a property to set a condition.
    /// </value>
    public abstract string PropertyName
    {
      get;
    }

    /// <summary>
    /// Gets or sets value of the LogicalOperator property.
    /// </summary>
    public ADM_LOGICALOPERATION_ENUM LogicalOperator
    {
      get
      {
        return logicalOperator;
      }
      set
      {
        logicalOperator = value;
      }
    }

    /// <summary>
    /// Checks only what every criterion has: the property name, ignoring case as directory
    /// attribute names do, and the logical operator. Derived classes add their type and value
    /// checks.
    /// </summary>
    internal virtual bool Equals(PropertySearchCriterion other)
    {
      if (other == null)
      {
        return false;
      }

      return
        StringComparer.OrdinalIgnoreCase.Equals(this.PropertyName, other.PropertyName) &&
        this.LogicalOperator == other.LogicalOperator;
    }
  }
}
