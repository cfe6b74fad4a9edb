/*
 * Requirements factory that serves only property-value selection. It merges the request's criteria
 * with its criteria settings and returns the result as the default criteria, with no domains set;
 * every other target yields null.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements
{
    [ServiceRegistration(typeof(IDirectoryObjectRequirementsFactory))]
    public class DefaultDirectoryObjectRequirementsFactory : DirectoryObjectRequirementsFactory
    {
        public DefaultDirectoryObjectRequirementsFactory(ICriteriaUtils criteriaUtils)
            : base(criteriaUtils)
        {
        }

        public override DirectoryObjectRequirementsDto Create(GetDirectoryObjectRequirementsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, "request");

            if (request.Target == SelectDirectoryObjectTarget.PropertyValue)
            {
                DirectoryObjectRequirementsDto results = new DirectoryObjectRequirementsDto();
                Criteria.Criteria c = MergeCriteriaWithSettings(request.Criteria, request.CriteriaSettings);
                // A null merge means no restriction, so the result is returned with
                // DefaultCriteria left unset rather than holding an empty criteria.
                if (c != null)
                    results.DefaultCriteria = c.ToDto();
                return results;
            }

            else
                return null;
        }
    }
}
