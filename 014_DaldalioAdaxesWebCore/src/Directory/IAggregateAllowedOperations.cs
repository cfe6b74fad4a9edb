/*
 * Answers, for a set of allowed object types, whether create, move, modify, rename, delete,
 * restore, extended-right and Exchange operations are permitted.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface IAggregateAllowedOperations
    {
        /// <summary>
        /// The methods come in pairs: a per-type check and a CanAny variant that asks whether the
        /// operation is possible for any object.
        /// </summary>
        bool CanObjectOfTypeBeCreated(string objectType);

        bool CanAnyObjectBeCreated();

        bool CanObjectOfTypeBeMoved(string objectType);

        bool CanAnyObjectBeMoved();

        bool CanPropertyOfObjectTypeBeModified(string objectType, string propertyName);

        bool CanAnyObjectBeModified();

        bool CanAnyObjectBeRenamed();

        bool CanExtendedRightOperationBeExecuted(Guid extendedRight);

        bool CanObjectOfTypeBeDeleted(string objectType);

        bool CanAnyObjectBeDeleted();

        bool CanObjectOfTypeBeRestored(string objectType);

        bool CanAnyObjectBeRestored();

        bool CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM operation);

        bool CanAnyExchangePropertyBeModified();
    }
}
