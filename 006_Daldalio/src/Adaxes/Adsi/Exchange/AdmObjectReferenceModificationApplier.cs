#region Using directives

using System;
using System.Collections.Generic;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// Computes the final list of object references of a multi-valued Exchange parameter (moderators,
/// delegates, senders, ...) from its current references and a list of add and delete edits. The
/// current and the edited references are resolved first, so a reference given by name, DN, GUID or
/// SID matches the same object's current reference.
/// </summary>
internal class AdmObjectReferenceModificationApplier : MultiValuedParameterModificationApplier<AdmObjectReference>
{
    private readonly Func<AdmObjectReference[]?> _currentValuesProvider;
    private readonly IAdmObjectReferenceResolver? _objectReferenceResolver;

    public AdmObjectReferenceModificationApplier(
        Func<AdmObjectReference[]?> currentValuesProvider, IAdmObjectReferenceResolver? objectReferenceResolver)
    {
        this._currentValuesProvider = currentValuesProvider ?? throw new ArgumentNullException(nameof(currentValuesProvider));
        this._objectReferenceResolver = objectReferenceResolver;
    }

    public override AdmObjectReference[] ApplyModifications(
        MultiValuedParameterModificationCollection<AdmObjectReference>? modifications)
    {
        if (modifications != null && this._objectReferenceResolver != null)
        {
            var references = new List<AdmObjectReference>(modifications.Count);
            foreach (MultiValuedParameterModification<AdmObjectReference> modification in modifications)
            {
                if (modification.Value != null)
                {
                    references.Add(modification.Value);
                }
            }
            this._objectReferenceResolver.ResolveObjectReferences(references);
        }

        return base.ApplyModifications(modifications);
    }

    protected override HashSet<AdmObjectReference> GetCurrentValues()
    {
        var toReturn = new HashSet<AdmObjectReference>();

        AdmObjectReference[]? currentValues = this._currentValuesProvider();
        if (currentValues == null)
        {
            return toReturn;
        }

        this._objectReferenceResolver?.ResolveObjectReferences(currentValues);
        foreach (AdmObjectReference reference in currentValues)
        {
            if (reference != null)
            {
                toReturn.Add(reference);
            }
        }

        return toReturn;
    }
}
