/*
 * Pairs a domain name with the search criteria that apply to it.
 */
namespace Daldalio.Adaxes.Models.Directory.Criteria
{
    public class DomainCriteriaDto
    {
        public string Domain { get; set; }
        public CriteriaDto Criteria { get; set; }
    }
}
