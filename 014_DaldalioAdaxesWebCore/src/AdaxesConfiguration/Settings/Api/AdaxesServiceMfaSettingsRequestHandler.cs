/*
 * Answers a MediatR request for MFA settings synchronously, returning a completed task with two
 * flags taken from the reset-MFA queries.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Api;

[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<MfaSettingsDto>, MfaSettingsDto>))]
public class AdaxesServiceMfaSettingsRequestHandler : IRequestHandler<GetEmptyRequest<MfaSettingsDto>, MfaSettingsDto>
{
    private readonly IResetMfaQueries resetMfaQueries;

    public AdaxesServiceMfaSettingsRequestHandler(IResetMfaQueries resetMfaQueries)
    {
        this.resetMfaQueries = resetMfaQueries;
    }

    public Task<MfaSettingsDto> Handle(GetEmptyRequest<MfaSettingsDto> request, CancellationToken cancellationToken)
    {
        // The second flag is true when the used authentication apps query returns at least one
        // entry: an empty array gives false, one or more entries give true.
        return Task.FromResult(new MfaSettingsDto
        {
            ResetForM365Applicable = this.resetMfaQueries.IsMfaResetForM365Applicable(),
            AuthAppsResetApplicable = this.resetMfaQueries.GetAdaxesUsedAuthApps().Length > 0
        });
    }
}
