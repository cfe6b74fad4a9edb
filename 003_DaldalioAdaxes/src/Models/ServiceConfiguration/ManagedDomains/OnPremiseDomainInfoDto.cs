using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// On-premises domain info; the two Name properties are read-only and computed on each read.
    /// </summary>
    public class OnPremiseDomainInfoDto : ManagedDomainInfoDto
    {
        public const string TypeName = "OnPremise";

        public string? NetbiosName { get; set; }

        /// <summary>
        /// Active Directory functional level (Windows Server version).
        /// </summary>
        public DomainFunctionalLevel DomainLevel { get; set; }

        /// <summary>
        /// Active Directory functional level (Windows Server version) in textual representation.
        /// </summary>
        public string DomainLevelName
        {
            // Computed from DomainLevel, so it is serialized but has no setter and is ignored on
            // input.
            get
            {
                return FunctionalLevelFormatter.Format(DomainLevel);
            }
        }

        /// <summary>
        /// Active Directory forest functional level (Windows Server version).
        /// </summary>
        public ForestFunctionalLevel ForestLevel { get; set; }

        /// <summary>
        /// Active Directory forest functional level (Windows Server version) in textual representation.
        /// </summary>
        public string ForestLevelName
        {
            // Computed from ForestLevel; always consistent with it since nothing is stored.
            get
            {
                return FunctionalLevelFormatter.Format(ForestLevel);
            }
        }

        /// <summary>
        /// Active Directory forest name.
        /// </summary>
        public string? ForestName { get; set; }
    }
}
