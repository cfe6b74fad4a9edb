/*
 * Registers itself as the MediatR handler that turns a GetDirectoryObjectRequirementsRequest into
 * a DirectoryObjectRequirementsDto. It passes all of its dependencies straight to the base
 * handler. Only the unlock-account case is changed: the base builds those requirements first, and
 * then this handler adds a default criteria limited to the user type.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.Directory.ObjectRequirements.Api
{
  [ServiceRegistration(typeof(MediatR.IRequestHandler<GetDirectoryObjectRequirementsRequest, DirectoryObjectRequirementsDto>))]
  public class ConfiguratorGetDirectoryObjectRequirementsRequestHandler : GetDirectoryObjectRequirementsRequestHandler
  {
    public ConfiguratorGetDirectoryObjectRequirementsRequestHandler(
      IDirectoryObjectRequestHandlerContext context,
      IAdaxesService adaxesService,
      ICriteriaUtils criteriaUtils,
      IManagedDomainsUtils managedDomains,
      IDirectoryObjectKeyResolver objKeyResolver,
      IConfigurationUtils configUtils,
      ITopLevelDirectoryObjectProvider topLevelObjectsProvider,
      IDirectoryObjectReferenceResolver objRefsResolver) : base(context, adaxesService, criteriaUtils, managedDomains, objKeyResolver, configUtils, topLevelObjectsProvider, objRefsResolver)
    {
    }

    protected override void BuildRequirementsForUnlockAccountAction(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
    {
      base.BuildRequirementsForUnlockAccountAction(builder, request);
      // Called after the base step, so the user-type default is applied on top of whatever the
      // base already put into the builder.
      builder.SetDefaultCriteria(new Criteria().AddType("user"));
    }
  }
}
