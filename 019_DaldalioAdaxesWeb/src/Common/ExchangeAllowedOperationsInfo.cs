/*
 * Holds the set of Exchange operations that are allowed, with no duplicate entries. An instance
 * can start empty, be copied from any sequence, or be filled with every value the enum defines
 * through the static factory. Callers check individual operations against the set or ask whether
 * any is allowed.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common
{
    public class ExchangeAllowedOperationsInfo
    {
        private HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations;

        public ExchangeAllowedOperationsInfo()
        {
            allowedOperations = new HashSet<ADM_EXCHANGEOPS_ENUM>();
        }

        public ExchangeAllowedOperationsInfo(IEnumerable<ADM_EXCHANGEOPS_ENUM> allowedExchangeOperations)
        {
            if (allowedExchangeOperations == null)
            {
                throw new ArgumentNullException("allowedExchangeOperations");
            }

            // Copies into a new set, so duplicates collapse and later changes to the source do not
            // reach this instance.
            allowedOperations = new HashSet<ADM_EXCHANGEOPS_ENUM>(allowedExchangeOperations);
        }

        /// <summary>
        /// Takes the given set as is, without copying; only the factory below uses it.
        /// </summary>
        private ExchangeAllowedOperationsInfo(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
            this.allowedOperations = allowedOperations;
        }

        /// <summary>
        /// Returns the live set, so callers that add or remove entries change what this instance
        /// reports.
        /// </summary>
        public HashSet<ADM_EXCHANGEOPS_ENUM> AllowedOperations
        {
            get { return allowedOperations; }
        }

        public static ExchangeAllowedOperationsInfo CreateInstanceWithAllOperations()
        {
            // Each value the enum defines is listed. Names that share one number become a single
            // set entry.
            Array allOperations = Enum.GetValues(typeof(ADM_EXCHANGEOPS_ENUM));
            HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations = new HashSet<ADM_EXCHANGEOPS_ENUM>();

            foreach (ADM_EXCHANGEOPS_ENUM operation in allOperations)
            {
                allowedOperations.Add(operation);
            }

            return new ExchangeAllowedOperationsInfo(allowedOperations);
        }

        /// <summary>
        /// True if any operation is allowed; an empty set gives false.
        /// </summary>
        public bool IsAnyPropertyModificationAllowed()
        {
            // Returns on the first element without visiting the rest, so this amounts to a
            // non-empty check.
            foreach (ADM_EXCHANGEOPS_ENUM allowedOperation in allowedOperations)
            {
                return true;
            }

            return false;
        }
    }
}
