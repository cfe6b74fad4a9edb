/*
 * Answers a MediatR request for email settings by loading the service settings object from the
 * directory and reporting, as the Enabled flag, whether mail settings are configured.
 */
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.ServiceConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Serialization;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Api;

[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<EmailSettingsDto>, EmailSettingsDto>))]
public class AdaxesServiceEmailSettingsRequestHandler : IRequestHandler<GetEmptyRequest<EmailSettingsDto>, EmailSettingsDto>
{
    private readonly IDirectoryObjectProvider objectProvider;

    public AdaxesServiceEmailSettingsRequestHandler(IDirectoryObjectProvider objectProvider)
    {
        this.objectProvider = objectProvider;
    }

    public async Task<EmailSettingsDto> Handle(GetEmptyRequest<EmailSettingsDto> request, CancellationToken cancellationToken)
    {
        bool enabled;
        try
        {
            // The settings are fetched on each request; the handler caches nothing.
            var settings = await this.objectProvider.GetWellKnownObjectAsync<IAdaxesServiceSettings>(WellKnownDirectoryObject.ServiceSettings);

            enabled = settings.AreMailSettingsConfigured;
        }
        catch (Exception)
        {
            // Any exception while loading or reading the settings sets Enabled to true, so a
            // failed lookup reports email as available instead of failing the request.
            enabled = true;
        }

        return new EmailSettingsDto
        {
            Enabled = enabled
        };
    }
}
