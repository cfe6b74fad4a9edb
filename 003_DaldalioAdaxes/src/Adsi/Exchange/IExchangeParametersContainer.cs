/*
 * Internal extension of the COM-facing parameters container with the operations used around it:
 * taking a loader, reading from and writing to a property list, tracking and clearing
 * modifications, and resolving value references. SaveToPropertyList can write only modified
 * parameters, which ties it to MarkAllParametersAsUnmodified and
 * ResetPropertiesWithoutModifications.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal interface IExchangeParametersContainer : IAdmExchangeParametersContainer
    {
        void AcceptExchangeParametersLoader( IExchangeParametersLoader loader );

        void LoadFromPropertyList(PropertyListSerializationContext   context );

        void SaveToPropertyList( PropertyListSerializationContext context, bool saveModificationsOnly );

        void ResetPropertiesWithoutModifications();

        bool IsModificationEnabled { get; set; }

        void Reset();

        void MarkAllParametersAsUnmodified();

        void ResolveValueReferences(
            ResolveValueReferenceContext    context,
            string                          targetObjectType,
            List<string>                    warnings
        );
    }
}
