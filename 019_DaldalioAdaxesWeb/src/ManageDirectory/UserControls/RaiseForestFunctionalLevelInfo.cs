using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    /// <summary>
    /// Contains information about possibility to elevate functional level
    /// of a forest, describes all necessary preconditions and lists DCs which can't be a basis for
    /// such an elevation.
    /// </summary>
    public sealed class RaiseForestFunctionalLevelInfo
    {
        /// <summary>
        /// Creates <see cref="RaiseForestFunctionalLevelInfo"/> with specified
        /// available functional levels and not appropriate DCs.
        /// </summary>
        /// <param name="availableLevels">
        /// Maps functional level values, which are greater than the domain functional level of an
        /// effected forest, to their string representations.
        /// </param>
        /// <param name="notAppropriateDCs">
        /// The DCs in the forest's domains which can't be a basis for such an elevation.
        /// </param>
        /// <param name="ntMixedModeDomains">
        /// Preconditions: these domains are running in "Windows NT mixed" domain functional level.
        /// </param>
        /// <param name="windows2003InterimDomains">
        /// Preconditions: these domains are running in "Windows Server 2003 Interim" domain functional level.
        /// </param>
        /// <exception cref="ArgumentNullException">If any argument is a <see langword="null"/> reference.</exception>
        public RaiseForestFunctionalLevelInfo(IDictionary<int, string> availableLevels, IEnumerable<string> notAppropriateDCs, IEnumerable<string> ntMixedModeDomains, IEnumerable<string> windows2003InterimDomains)
        {
            if (availableLevels == null)
            {
                throw new ArgumentNullException("availableLevels");
            }

            if (notAppropriateDCs == null)
            {
                throw new ArgumentNullException("notAppropriateDCs");
            }

            if (ntMixedModeDomains == null)
            {
                throw new ArgumentNullException("ntMixedModeDomains");
            }

            if (windows2003InterimDomains == null)
            {
                throw new ArgumentNullException("windows2003InterimDomains");
            }

            // Copies are taken so that the caller's collections can change afterwards without
            // altering this snapshot.
            this.availableLevels = new Dictionary<int, string>(availableLevels);
            this.notAppropriateDCs = new List<string>(notAppropriateDCs);
            this.ntMixedModeDomains = new List<string>(ntMixedModeDomains);
            this.windows2003InterimDomains = new List<string>(windows2003InterimDomains);
        }

        /// <summary>
        /// Determines if functional level of a forest can't be elevated up.
        /// </summary>
        /// <value>
        /// <b>true</b> iff forest is functioning at the highest possible level.
        /// </value>
        public bool IsForestAtHighestLevel
        {
            // All four collections must be empty. Any listed DC, NT mixed domain or interim domain
            // means the forest is not at its highest level, even when no higher level is offered.
            get { return availableLevels.Count == 0 && notAppropriateDCs.Count == 0 && ntMixedModeDomains.Count == 0 && windows2003InterimDomains.Count == 0; }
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
            // The internal dictionary is exposed directly and is writable. The list properties
            // below are wrapped read-only.
            get { return availableLevels; }
        }

        private List<string> notAppropriateDCs;

        /// <summary>
        /// Gets DCs which can't be a basis for the raising forest functional level.
        /// </summary>
        /// <value>
        /// Not appropriate DCs.
        /// </value>
        public ReadOnlyCollection<string> NotAppropriateDCs
        {
            // Each call wraps the internal list afresh as read-only, so the wrapper reflects the
            // list's current contents.
            get { return notAppropriateDCs.AsReadOnly(); }
        }

        private List<string> ntMixedModeDomains;

        /// <summary>
        /// Gets domains, which are running in "Windows NT mixed" domain functional level.
        /// </summary>
        /// <value>
        /// NT mixed mode domains.
        /// </value>
        public ReadOnlyCollection<string> NTMixedModeDomains
        {
            get { return ntMixedModeDomains.AsReadOnly(); }
        }

        private List<string> windows2003InterimDomains;

        /// <summary>
        /// Gets domains, which are running in "Windows Server 2003 Interim" domain functional level.
        /// </summary>
        /// <value>
        /// Windows Server 2003 Interim domains.
        /// </value>
        public ReadOnlyCollection<string> Windows2003InterimDomains
        {
            get { return windows2003InterimDomains.AsReadOnly(); }
        }
    }
}
