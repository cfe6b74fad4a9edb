namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Daldalio.Adaxes.Interop.Adsi;
  using Daldalio.Adaxes.Utils;

  /// <summary>
  /// Plain value condition: a comparison operator applied to a list of values of one attribute.
  /// </summary>
  public class PropertyOperatorValueCriterion : PropertySearchCriterion
  {
    private string propertyName;

    /// <summary>
    /// Indicates the way in which the comparison will be done.
    /// </summary>
    private ADM_COMPARISONOPERATOR_ENUM comparisonOperator;

    /// <summary>
    /// Values of property to search for.
    /// </summary>
    private List<object> values;

    /// <summary>
    /// Initializes a new instance of the <b>PropertyOperatorValueCriterion</b> class with
    /// specified property name and value.
    /// </summary>
    public PropertyOperatorValueCriterion(string propertyName, object value)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
      this.propertyName = propertyName;
      this.values = new List<object>();

      // A null value is turned into an "empty" test with no values, not into a comparison with
      // null.
      if (value == null)
      {
        comparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY;
      }
      else
      {
        comparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL;
        values.Add(value);
      }
    }

    /// <summary>
    /// Initializes a new instance of the <b>PropertyOperatorValueCriterion</b> class with
    /// specified property name.
    /// </summary>
    public PropertyOperatorValueCriterion(string propertyName)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
      this.propertyName = propertyName;
      // Leaves the operator at its enum default and the list empty; callers set ComparisonOperator
      // and fill Values afterwards.
      this.values = new List<object>();
    }

    /// <summary>
    /// Initializes a new instance of the <b>PropertyOperatorValueCriterion</b> class with
    /// specified property name, comparison operator and array of values to search for.
    /// </summary>
    public PropertyOperatorValueCriterion(
      string propertyName,
      ADM_COMPARISONOPERATOR_ENUM comparisonOperator,
      object[] values)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
      this.propertyName = propertyName;
      this.comparisonOperator = comparisonOperator;
      // Copies the array, so later changes to it do not reach this criterion. The operator is
      // taken as given and is not checked against the number of values.
      this.values = new List<object>(values);
    }

    /// <summary>
    /// Gets a name of a property to search for.
    /// </summary>
    /// <value>
    /// A string representing a name of a property.
    /// </value>
    public override string PropertyName
    {
      get
      {
        return this.propertyName;
      }
    }

    internal override bool Equals(PropertySearchCriterion other)
    {
      if (other == null)
      {
        return false;
      }

      PropertyOperatorValueCriterion obj = other as PropertyOperatorValueCriterion;
      if (obj == null)
      {
        return false;
      }

      if (!base.Equals(other))
      {
        return false;
      }

      if (this.ComparisonOperator != obj.ComparisonOperator)
      {
        return false;
      }

      if (this.Values.Count != obj.Values.Count)
      {
        return false;
      }

      for (int i = 0; i < this.Values.Count; i++)
      {
        object left = this.Values[i];
        object right = obj.Values[i];

        // Values are compared by position. Two nulls in the same slot match; a null against a
        // non-null does not.
        if (left == null && right == null)
        {
          continue;
        }

        if (left == null || right == null)
        {
          return false;
        }

        // Arrays are compared by their contents, so two byte arrays with the same bytes are equal.
        // Plain Equals would compare references only.
        IStructuralEquatable structEqualityObj = left as IStructuralEquatable;
        if (structEqualityObj != null)
        {
          if (!structEqualityObj.Equals(right, StructuralComparisons.StructuralEqualityComparer))
          {
            return false;
          }
        }
        else
        {
          if (!left.Equals(right))
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Gets or sets value of the ComparisonOperator property.
    /// </summary>
    public ADM_COMPARISONOPERATOR_ENUM ComparisonOperator
    {
      get
      {
        return comparisonOperator;
      }
      set
      {
        comparisonOperator = value;
      }
    }

    /// <summary>
    /// Gets a collection of values of property to search for.
    /// </summary>
    /// <value>
    /// A collection of property values.
    /// </value>
    public IList<object> Values
    {
      get
      {
        return this.values;
      }
    }
  }
}
