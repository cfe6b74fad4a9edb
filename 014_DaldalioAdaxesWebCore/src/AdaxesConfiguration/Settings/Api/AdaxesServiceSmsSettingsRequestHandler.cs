/*
 * Answers a MediatR request for SMS settings. It loads the service settings object, accesses it
 * through the SMS operations interface, and reports whether SMS sending is configured and the
 * maximum message length.
 */
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Api;

[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<SmsSettingsDto>, SmsSettingsDto>))]
public class AdaxesServiceSmsSettingsRequestHandler : IRequestHandler<GetEmptyRequest<SmsSettingsDto>, SmsSettingsDto>
{
    private readonly IDirectoryObjectProvider objectProvider;

    public AdaxesServiceSmsSettingsRequestHandler(IDirectoryObjectProvider objectProvider)
    {
        this.objectProvider = objectProvider;
    }

    public async Task<SmsSettingsDto> Handle(GetEmptyRequest<SmsSettingsDto> request, CancellationToken cancellationToken)
    {
        // Unlike the email settings handler, this one catches no exception, so a failure while
        // loading the settings fails the request.
        var settings = await this.objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ServiceSettings);
        
        var sendSmsOps = settings.As<ISendSmsOps>();

        return new SmsSettingsDto
        {
            Enabled = sendSmsOps.IsSmsSettingsConfigured(),
            MessageMaxLength = sendSmsOps.GetMessageMaxLength()
        };
    }
}
