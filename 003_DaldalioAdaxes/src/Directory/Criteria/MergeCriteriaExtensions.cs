/*
 * Combines two Criteria, or two compound items, with logical AND or OR. MergeCriteriaInfo splits
 * each Criteria into per-object-type items plus an optional all-types item. The merge then pairs
 * items type by type; when one side lacks a type, it falls back to that side's all-types item.
 * Compound items are combined into a new group that flattens same-operator children where allowed.
 * Two lone simple conditions on the same property and operator are fused into one condition whose
 * value list holds both sides' values. Results are built from clones, except when And is told not
 * to clone a side it returns unchanged.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Directory.Criteria
{
  internal static class MergeCriteriaExtensions
  {
    /// <summary>
    /// A null or unrestricted criteria adds nothing to an AND, so the other side is returned. If
    /// both sides are unrestricted, null is returned. forceCloneIfNotMerged decides whether that
    /// side comes back as a copy or as the same instance.
    /// </summary>
    internal static Criteria And(this Criteria x, Criteria y, bool forceCloneIfNotMerged = true)
    {
      bool xIsNotRestricted = x?.HasNoRestriction() ?? true;
      bool yIsNotRestricted = y?.HasNoRestriction() ?? true;

      if (xIsNotRestricted && yIsNotRestricted)
      {
        return null;
      }
      if (xIsNotRestricted)
      {
        return forceCloneIfNotMerged ? y.Clone() : y;
      }
      if (yIsNotRestricted)
      {
        return forceCloneIfNotMerged ? x.Clone() : x;
      }

      var xInfo = new MergeCriteriaInfo(x);
      var yInfo = new MergeCriteriaInfo(y);

      // Determine type items.
      var typeItems = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);
      // A type on both sides gets the AND of both items. A type on one side is ANDed with the
      // other side's all-types item, or dropped if that side has none. Example: x {user: A, all:
      // B} and y {group: C} gives group: B AND C. User is dropped because y has no all-types item.
      if (xInfo.TypeItems.Count > 0 || yInfo.TypeItems.Count > 0)
      {
        var xyTypes = new HashSet<string>(xInfo.TypeItems.Count + yInfo.TypeItems.Count, StringComparer.OrdinalIgnoreCase);
        xyTypes.UnionWith(xInfo.TypeItems.Keys);
        xyTypes.UnionWith(yInfo.TypeItems.Keys);
        foreach (var objectType in xyTypes)
        {
          xInfo.TypeItems.TryGetValue(objectType, out var xItem);
          yInfo.TypeItems.TryGetValue(objectType, out var yItem);
          if (xItem != null && yItem != null)
          {
            // And item.
            typeItems.Add(objectType, And(xItem, yItem));
          }
          else if (xItem != null)
          {
            // And with other.
            if (yInfo.OtherItem != null)
            {
              typeItems.Add(objectType, And(xItem, yInfo.OtherItem));
            }
          }
          else
          {
            // And with other.
            if (xInfo.OtherItem != null)
            {
              typeItems.Add(objectType, And(xInfo.OtherItem, yItem));
            }
          }
        }
      }

      // Determine other item.
      if (xInfo.OtherItem != null && yInfo.OtherItem != null)
      {
        // The all-types item survives only when both sides have one. It is stored under the
        // empty-string key.
        typeItems.Add(string.Empty, And(xInfo.OtherItem, yInfo.OtherItem));
      }

      // Build result
      if (typeItems.Count == 0)
      {
        // No type survived the intersection, so a void criteria is returned in place of an empty
        // map.
        return Criteria.CreateVoid();
      }
      var result = new Criteria(typeItems);
      // Post filters from both sides are kept. Two filters become a composite, and one filter is
      // carried over as is.
      if (x.PostFilter != null || y.PostFilter != null)
      {
        if (x.PostFilter != null && y.PostFilter != null)
        {
          result.PostFilter = new CompositeCriteriaPostFilter(x.PostFilter, y.PostFilter);
        }
        else
        {
          result.PostFilter = x.PostFilter ?? y.PostFilter;
        }
      }
      return result;
    }

    /// <summary>
    /// Splits a Criteria by object type. If several names count as all-types, the last one read
    /// becomes OtherItem.
    /// </summary>
    private class MergeCriteriaInfo
    {
      public MergeCriteriaInfo(Criteria criteria)
      {
        var objectTypes = criteria.ObjectTypes;
        this.TypeItems = new Dictionary<string, CompoundCriteriaItem>(objectTypes.Length, StringComparer.OrdinalIgnoreCase);

        foreach (string objectType in objectTypes)
        {
          if (Criteria.IsAllTypesName(objectType))
          {
            this.OtherItem = criteria[objectType];
          }
          else
          {
            this.TypeItems.Add(objectType, criteria[objectType]);
          }
        }
      }

      public Dictionary<string, CompoundCriteriaItem> TypeItems { get; }
      public CompoundCriteriaItem OtherItem { get; }
    }

    internal static CompoundCriteriaItem And(this CompoundCriteriaItem x, CompoundCriteriaItem y)
    {
      // An empty compound item restricts nothing, so the AND is simply a copy of the other side.
      if (x.Items.Count == 0)
      {
        return (CompoundCriteriaItem)y.Clone();
      }
      if (y.Items.Count == 0)
      {
        return (CompoundCriteriaItem)x.Clone();
      }

      var result = new CompoundCriteriaItem
      {
        LogicalOperator = LogicalOperator.And
      };

      // Two single simple conditions are first tried as one fused condition, which avoids a nested
      // group.
      if (x.Items.Count == 1 && x.Items[0].ItemType == CriteriaItemType.Simple
        && y.Items.Count == 1 && y.Items[0].ItemType == CriteriaItemType.Simple
        && TryMergeSimpleItems((SimpleCriteriaItem)x.Items[0], (SimpleCriteriaItem)y.Items[0], LogicalOperator.And, out var mergedSimple))
      {
        result.Add(mergedSimple);
        return result;
      }

      // A single item is unwrapped. A multi-item x is flattened only if it is an AND and y is an
      // AND or single; otherwise x is added as one child group. For example, (a AND b) with (c AND
      // d) gives AND(a,b,c,d). (a OR b) with c gives AND((a OR b), c).
      if (x.Items.Count == 1)
      {
        result.Add(x.Items[0].Clone());
      }
      else
      {
        if (x.LogicalOperator == LogicalOperator.And && (y.LogicalOperator == LogicalOperator.And || y.Items.Count == 1))
        {
          foreach (var xItem in x.Items)
          {
            result.Add(xItem.Clone());
          }
        }
        else
        {
          result.Add(x.Clone());
        }
      }

      // Same rule for y, checked against x's operator and count.
      if (y.Items.Count == 1)
      {
        result.Add(y.Items[0].Clone());
      }
      else
      {
        if (y.LogicalOperator == LogicalOperator.And && (x.LogicalOperator == LogicalOperator.And || x.Items.Count == 1))
        {
          foreach (var yItem in y.Items)
          {
            result.Add(yItem.Clone());
          }
        }
        else
        {
          result.Add(y.Clone());
        }
      }
      return result;
    }

    /// <summary>
    /// If either side is unrestricted, the union is unrestricted, so null is returned.
    /// </summary>
    internal static Criteria Or(this Criteria x, Criteria y)
    {
      bool xIsNotRestricted = x?.HasNoRestriction() ?? true;
      bool yIsNotRestricted = y?.HasNoRestriction() ?? true;

      if (xIsNotRestricted || yIsNotRestricted)
      {
        return null;
      }

      // Post filters cannot be combined under OR, so either side having one throws
      // ArgumentException.
      if (x.PostFilter != null || y.PostFilter != null)
      {
        throw new ArgumentException(string.Format(Strings.ErrorPropertyMustBeEmptyTemplate, nameof(Criteria.PostFilter)));
      }

      var xInfo = new MergeCriteriaInfo(x);
      var yInfo = new MergeCriteriaInfo(y);

      var result = new Criteria();
      // Each x type is ORed with y's item for that type, or with y's all-types item. It is copied
      // alone if y has neither.
      foreach (var kvp in xInfo.TypeItems)
      {
        if (!yInfo.TypeItems.TryGetValue(kvp.Key, out var yItem))
        {
          yItem = yInfo.OtherItem;
        }
        CompoundCriteriaItem item;
        if (yItem == null)
        {
          item = (CompoundCriteriaItem)kvp.Value.Clone();
        }
        else
        {
          item = Or(kvp.Value, yItem);
        }
        result.AddType(kvp.Key, item);
      }
      // Types found only in y are ORed with x's all-types item when one exists.
      foreach (var kvp in yInfo.TypeItems)
      {
        if (!xInfo.TypeItems.ContainsKey(kvp.Key))
        {
          CompoundCriteriaItem item;
          if (xInfo.OtherItem == null)
          {
            item = (CompoundCriteriaItem)kvp.Value.Clone();
          }
          else
          {
            item = Or(kvp.Value, xInfo.OtherItem);
          }
          result.AddType(kvp.Key, item);
        }
      }
      // The all-types items are merged, or the one present is copied. The result is stored under
      // the "*" key.
      if (xInfo.OtherItem != null || yInfo.OtherItem != null)
      {
        CompoundCriteriaItem item;
        if (xInfo.OtherItem == null)
        {
          item = (CompoundCriteriaItem)yInfo.OtherItem.Clone();
        }
        else if (yInfo.OtherItem == null)
        {
          item = (CompoundCriteriaItem)xInfo.OtherItem.Clone();
        }
        else
        {
          item = Or(xInfo.OtherItem, yInfo.OtherItem);
        }
        result.AddType("*", item);
      }
      return result;
    }

    internal static CompoundCriteriaItem Or(this CompoundCriteriaItem x, CompoundCriteriaItem y)
    {
      // An empty item restricts nothing, so OR with it stays unrestricted: the empty item itself
      // is copied.
      if (x.Items.Count == 0)
      {
        return (CompoundCriteriaItem)x.Clone();
      }
      if (y.Items.Count == 0)
      {
        return (CompoundCriteriaItem)y.Clone();
      }

      var result = new CompoundCriteriaItem
      {
        LogicalOperator = LogicalOperator.Or
      };

      if (x.Items.Count == 1 && x.Items[0].ItemType == CriteriaItemType.Simple
        && y.Items.Count == 1 && y.Items[0].ItemType == CriteriaItemType.Simple
        && TryMergeSimpleItems((SimpleCriteriaItem)x.Items[0], (SimpleCriteriaItem)y.Items[0], LogicalOperator.Or, out var mergedSimple))
      {
        result.Add(mergedSimple);
        return result;
      }

      // Mirrors the AND layout: a single item is unwrapped, and a multi-item OR group is flattened
      // only when the other side is OR or single.
      if (x.Items.Count == 1)
      {
        result.Add(x.Items[0].Clone());
      }
      else
      {
        if (x.LogicalOperator == LogicalOperator.Or && (y.LogicalOperator == LogicalOperator.Or || y.Items.Count == 1))
        {
          foreach (var xItem in x.Items)
          {
            result.Add(xItem.Clone());
          }
        }
        else
        {
          result.Add(x.Clone());
        }
      }

      if (y.Items.Count == 1)
      {
        result.Add(y.Items[0].Clone());
      }
      else
      {
        if (y.LogicalOperator == LogicalOperator.Or && (x.LogicalOperator == LogicalOperator.Or || x.Items.Count == 1))
        {
          foreach (var yItem in y.Items)
          {
            result.Add(yItem.Clone());
          }
        }
        else
        {
          result.Add(y.Clone());
        }
      }

      return result;
    }

    /// <summary>
    /// Fusing needs all of these: the same property (case-insensitive), a property that may be
    /// merged, the same operator, and that operator listed for the given logical operator. For
    /// example, name eq "a" OR name eq "b" becomes name eq ["a","b"] joined by OR.
    /// </summary>
    private static bool TryMergeSimpleItems(SimpleCriteriaItem x, SimpleCriteriaItem y, LogicalOperator logicalOperator, out SimpleCriteriaItem result)
    {
      result = null;

      // Check properties
      if (!StringComparer.OrdinalIgnoreCase.Equals(x.Property, y.Property))
      {
        return false;
      }
      if (!CanSimpleCriteriaWithPropertyBeMerged(x.Property))
      {
        return false;
      }

      // Check operators
      if (!CriteriaOperators.Comparer.Equals(x.Operator, y.Operator))
      {
        return false;
      }
      if (logicalOperator == LogicalOperator.Or && !mergeOrValueOperators.Contains(x.Operator))
      {
        return false;
      }
      if (logicalOperator == LogicalOperator.And && !mergeAndValueOperators.Contains(x.Operator))
      {
        return false;
      }


      // Check value lists logical operators
      if (x.Values.Count > 1 && x.ValueLogicalOperator != logicalOperator)
      {
        return false;
      }
      if (y.Values.Count > 1 && y.ValueLogicalOperator != logicalOperator)
      {
        return false;
      }

      // Values from x are added before values from y, and the list is joined by the requested
      // logical operator.
      result = new SimpleCriteriaItem { Property = x.Property, Operator = x.Operator, ValueLogicalOperator = logicalOperator };
      result.AddValues(x.Values);
      result.AddValues(y.Values);
      return true;
    }

    /// <summary>
    /// Operators whose values may be OR-joined inside one condition.
    /// </summary>
    private static readonly HashSet<string> mergeOrValueOperators = new HashSet<string>(CriteriaOperators.Comparer)
    {
      "eq",
      "startsWith",
      "contains",
      "endsWith",
    };

    /// <summary>
    /// Operators whose values may be AND-joined inside one condition.
    /// </summary>
    private static readonly HashSet<string> mergeAndValueOperators = new HashSet<string>(CriteriaOperators.Comparer)
    {
      "ne",
      "notStartsWith",
      "contains",
      "notContains",
      "notEndsWith",
    };

    private static bool CanSimpleCriteriaWithPropertyBeMerged(string propertyName)
    {
      // Only virtual properties with Boolean syntax are excluded. Any other virtual property, or a
      // name that is not virtual, may be merged.
      if (CriteriaSchema.TryGetVirtualProperty(propertyName, out var virtualProperty))
      {
        if (virtualProperty.Syntax == SyntaxType.Boolean)
        {
          return false;
        }
        return true;
      }
      else
      {
        return true;
      }
    }
  }
}
