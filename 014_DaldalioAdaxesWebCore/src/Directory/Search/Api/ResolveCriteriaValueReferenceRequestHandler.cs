/*
 * Turns a criteria transfer object into criteria, resolves the value references inside it against
 * a directory object, and returns the resolved criteria as a transfer object with any warnings.
 * Without ResolveFor, the references are resolved against the authenticated user. With it, the
 * object is first loaded through the base class's GetDirectoryObjectAsync and then passed to
 * Resolve.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;
using Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria;

[ServiceRegistration(typeof(IRequestHandler<ResolveCriteriaValueReferenceRequest, CriteriaResolveResult>))]
public class ResolveCriteriaValueReferenceRequestHandler : DirectoryObjectRequestHandlerBase,
    IRequestHandler<ResolveCriteriaValueReferenceRequest, CriteriaResolveResult>
{
    private readonly IValueReferenceUtils valueReferenceUtils;

    public ResolveCriteriaValueReferenceRequestHandler(
        IDirectoryObjectRequestHandlerContext context, IValueReferenceUtils valueReferenceUtils)
        : base(context)
    {
        // Fails at construction when the resolver is missing, so Handle never runs without one.
        ExceptionHelper.ThrowIfNull(valueReferenceUtils, nameof(valueReferenceUtils));
        this.valueReferenceUtils = valueReferenceUtils;
    }

    public async Task<CriteriaResolveResult> Handle(ResolveCriteriaValueReferenceRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // The criteria are rebuilt from the transfer object first, because both resolver methods
        // take and return Criteria, not the transfer type.
        var criteria = new Criteria();
        criteria.FromDto(request.Criteria);

        Criteria resolvedCriteria;
        string[] warnings;
        if (request.ResolveFor == null)
        {
            resolvedCriteria = this.valueReferenceUtils.ResolveOnAuthUser(criteria, out warnings);
        }
        else
        {
            IDirectoryObject? resolveFor = request.ResolveFor == null ? null : await this.GetDirectoryObjectAsync(request.ResolveFor);
            resolvedCriteria = this.valueReferenceUtils.Resolve(criteria, resolveFor, out warnings);
        }

        // Warnings come from whichever resolver ran and are returned alongside the criteria
        // instead of being thrown.
        return new CriteriaResolveResult
        {
            Criteria = resolvedCriteria.ToDto(),
            Warnings = warnings
        };
    }
}
