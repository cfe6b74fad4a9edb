using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    /// <summary>
    /// Contains information about possibility to elevate functional level
    /// of any domain in the forest and lists DCs which can't be a basis for such an elevation.
    /// </summary>
    public sealed class RaiseDomainFunctionalLevelInfo
    {
        /// <summary>
        /// Creates <see cref="RaiseDomainFunctionalLevelInfo"/> with specified
        /// available functional levels and not appropriate DCs.
        /// </summary>
        /// <param name="availableLevels">
        /// Maps functional level values, which are greater than the functional level of an
        /// effected domain, to their string representations.
        /// </param>
        /// <param name="notAppropriateDCs">The DCs which can't be a basis for such an elevation.</param>
        /// <exception cref="ArgumentNullException">If any argument is a <see langword="null"/> reference.</exception>
        public RaiseDomainFunctionalLevelInfo(IDictionary<int, string> availableLevels, IEnumerable<string> notAppropriateDCs)
        {
            if (availableLevels == null)
            {
                throw new ArgumentNullException("availableLevels");
            }

            if (notAppropriateDCs == null)
            {
                throw new ArgumentNullException("notAppropriateDCs");
            }

            // These are copied, so later changes to the caller's dictionary or sequence do not
            // reach this object.
            this.availableLevels = new Dictionary<int, string>(availableLevels);
            this.notAppropriateDCs = new List<string>(notAppropriateDCs);
        }

        /// <summary>
        /// Determines if functional level of a domain can't be elevated up.
        /// </summary>
        /// <value>
        /// <b>true</b> iff domain is functioning at the highest possible level.
        /// </value>
        public bool IsDomainAtHighestLevel
        {
            // Both collections must be empty. A domain with no higher level listed but with
            // unsuitable DCs is not reported as being at its highest level.
            get { return availableLevels.Count == 0 && notAppropriateDCs.Count == 0; }
        }

        private Dictionary<int, string> availableLevels;

        /// <summary>
        /// Gets available functional level values, which are greater than the functional level of an
        /// effected domain, and their string representations.
        /// </summary>
        /// <value>
        /// Available functional levels mapped to their string representations.
        /// </value>
        public IDictionary<int, string> AvailableLevels
        {
            // This returns the internal dictionary itself rather than a read-only view, so callers
            // can change it, unlike the DC list.
            get { return availableLevels; }
        }

        private List<string> notAppropriateDCs;

        /// <summary>
        /// Gets DCs which can't be a basis for the raising domain functional level.
        /// </summary>
        /// <value>
        /// Not appropriate DCs.
        /// </value>
        public ReadOnlyCollection<string> NotAppropriateDCs
        {
            // A new read-only wrapper over the internal list is created on every call. Callers see
            // later changes to the list, but they cannot add or remove items.
            get { return notAppropriateDCs.AsReadOnly(); }
        }
    }
}
