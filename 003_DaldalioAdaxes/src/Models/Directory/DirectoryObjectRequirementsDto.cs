/*
 * Describes which directory objects are allowed: a default domain, the allowed domains, default
 * criteria, and per-domain criteria.
 */
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory
{
	public class DirectoryObjectRequirementsDto
	{
		public string DefaultDomain { get; set; }
		public string[] AllowedDomains { get; set; }
		public CriteriaDto DefaultCriteria { get; set; }
		public DomainCriteriaDto[] DomainCriteria { get; set; }
	}
}
