/*
 * Builds object requirements from the base Exchange requirements, then lets objects with an email
 * address qualify in every operating managed domain by adding that criterion to each domain's
 * criteria.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
    internal class DirectoryObjectRequirementsExchangeForwardTo : DirectoryObjectRequirementsExchange
    {
        public DirectoryObjectRequirementsExchangeForwardTo(AdmDirectoryObjectRequirementsArgs args)
            : base(args)
        {
        }       

        public override AdmDirectoryObjectRequirements Create()
        {
            AdmDirectoryObjectRequirements admDirectoryObjectRequirements = base.Create();

            // The base allowed-domain list is emptied before any per-domain criteria are set.
            admDirectoryObjectRequirements.AllowedDomains.Clear();

            Criteria forwardingCriteria = ExchangeCriteriaBuilder.ObjectsWithEmail();

            foreach (ManagedDomain domain in ManagedDomainServices.AllManagedDomains)
            {
                if (domain.Status.IsOperating)
                {
                    Criteria previousCriteria;
                    // Existing criteria are widened with OR: if a domain already has criterion C,
                    // it becomes C or objects-with-email; otherwise the email criterion alone is
                    // stored.
                    if (admDirectoryObjectRequirements.DomainCriteria.TryGetValue(domain.Name, out previousCriteria))
                    {
                        admDirectoryObjectRequirements.DomainCriteria[domain.Name] = previousCriteria.Or(forwardingCriteria);
                    }
                    else
                    {
                        admDirectoryObjectRequirements.DomainCriteria[domain.Name] = forwardingCriteria;
                    }
                }
            }


            return admDirectoryObjectRequirements;
        }


    }
}
