/*
 * Takes the AppSettings value once, at construction, and stops the host application whenever the
 * options monitor reports a change. Because current is assigned only here, Current keeps returning
 * the value captured at startup for the life of the process.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Common.ApplicationSettings;

[ServiceRegistration(typeof(IAppSettingsProvider), ServiceRegistrationScope.SingleInstance)]
public class AppSettingsProvider : IAppSettingsProvider
{
    private AppSettings current;

    public AppSettingsProvider(
        IOptionsMonitor<AppSettings> settings,
        IHostApplicationLifetime appLifetime
    )
    {
        this.current = settings.CurrentValue;

        settings.OnChange((_, _) =>
        {
            appLifetime.StopApplication();
        });
    }

    public AppSettings Current => current;
}
