/*
 * Turns a collection of modifications for a multi-valued parameter into its final array of values.
 * ApplyModifications either takes the modification values as the whole result, or starts from the
 * subclass's GetCurrentValues set and passes each modification to the overridable
 * ApplyModification.
 */
#region Using directives

using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Cache;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange;

internal abstract class MultiValuedParameterModificationApplier<T>
    where T : ICloneable
{
    public virtual T[] ApplyModifications(MultiValuedParameterModificationCollection<T>? modifications)
    {
        if (modifications == null)
        {
            return Array.Empty<T>();
        }

        T[] toReturn;
        // In override mode the values are copied in order without removing duplicates, and the
        // current values are never read.
        if (modifications.OverrideOldValues)
        {
            toReturn = new T[modifications.Count];
            for (int i = 0; i < modifications.Count; i++)
            {
                toReturn[i] = modifications[i].Value;
            }
        }
        else
        {
            // All deletes run before any other operation. Example: from {a, b}, the list [append
            // a, delete a, append c] gives {b} after the delete, then {b, a, c}. T's equality
            // decides what counts as a duplicate, and the output order is not guaranteed.
            HashSet<T> currentValues = GetCurrentValues();

            foreach (MultiValuedParameterModification<T> modification in modifications)
            {
                if (modification.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    ApplyModification(currentValues, modification);
                }
            }

            foreach (MultiValuedParameterModification<T> modification in modifications)
            {
                if (modification.Operation != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    ApplyModification(currentValues, modification);
                }
            }

            toReturn = new T[currentValues.Count];
            currentValues.CopyTo(toReturn);
        }

        return toReturn;
    }

    protected virtual void ApplyModification(
        HashSet<T> values, MultiValuedParameterModification<T> modification)
    {
        // Operations other than append and delete are ignored unless a subclass overrides this.
        if (modification.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
        {
            values.Add(modification.Value);
        }
        else if (modification.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
        {
            values.Remove(modification.Value);
        }
    }

    protected abstract HashSet<T> GetCurrentValues();
}
