/*
 * Accumulates licenses from SKU objects and produces an M365LicensesInfoDto. Each Add records one
 * license, its app ids and its app settings, and adds any new app to a map keyed by service name.
 * Build copies the current state and sorts it, and can run at any point.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory;

public class M365LicensesInfoDtoBuilder
{
    private readonly List<M365LicenseDto> licenses = [];

    /// <summary>
    /// Keys ignore case, so services differing only in case share one app entry; the first service
    /// seen supplies the name and the flag.
    /// </summary>
    private readonly Dictionary<string, M365AppDto> appsMap = new(StringComparer.OrdinalIgnoreCase);

    private readonly List<M365LicenseAppsSettingsDto> appsSettings = [];


    public void Add(IAdmM365SkuInfo sku, IEnumerable<IAdmM365Service> services, AddM365SkuOptions options = AddM365SkuOptions.None)
    {
        ExceptionHelper.ThrowIfNull(sku, nameof(sku));
        ExceptionHelper.ThrowIfNull(services, nameof(services));

        var license = new M365LicenseDto
        {
            Id = sku.SkuPartNumber,
            DisplayName = sku.DisplayName,
        };

        // With SkipUnitNumbers set, the counts stay null and are left out of the JSON.
        if ((options & AddM365SkuOptions.SkipUnitNumbers) == 0)
        {
            license.TotalUnits = sku.TotalUnits;
            license.ConsumedUnits = sku.ConsumedUnits;
        }

        licenses.Add(license);
        AddApps(license, services);
    }


    public void Add(IAdmM365Sku sku)
    {
        ExceptionHelper.ThrowIfNull(sku, nameof(sku));

        // Uses the custom display name when it is not null, else the default one; this overload
        // always copies the unit counts.
        var license = new M365LicenseDto
        {
            Id = sku.SkuPartNumber,
            DisplayName = sku.CustomDisplayName ?? sku.DefaultDisplayName,
            TotalUnits = sku.TotalUnits,
            ConsumedUnits = sku.ConsumedUnits,
        };

        licenses.Add(license);
        AddApps(license, sku.Services);
    }


    public M365LicensesInfoDto Build()
    {
        var licensesArray = licenses.ToArray();
        // Licenses and apps are sorted by display name with the invariant culture comparer, so the
        // order does not depend on the current culture.
        Array.Sort(licensesArray, (x, y) => StringComparer.InvariantCulture.Compare(x.DisplayName, y.DisplayName));

        var appsArray = appsMap.Values.ToArray();
        Array.Sort(appsArray, (x, y) => StringComparer.InvariantCulture.Compare(x.DisplayName, y.DisplayName));

        // Settings keep the order of the Add calls. Nothing is cleared, so calling Build again
        // includes the earlier entries.
        var appsSettingsArray = appsSettings.ToArray();

        return new M365LicensesInfoDto
        {
            Licenses = licensesArray,
            Apps = appsArray,
            AppsSettings = appsSettingsArray,
        };
    }


    /// <summary>
    /// Lists every service as visible, with Enabled as its default state. Adds one settings entry
    /// per call, even for a license id seen before.
    /// </summary>
    private void AddApps(M365LicenseDto license, IEnumerable<IAdmM365Service> services)
    {
        var appIds = new List<string>();
        var settingsArray = new List<M365AppSettingsDto>();

        foreach (IAdmM365Service service in services)
        {
            appIds.Add(service.ServiceName);

            var settings = new M365AppSettingsDto
            {
                Id = service.ServiceName,
                DefaultState = service.Enabled,
                Visible = true,
            };
            settingsArray.Add(settings);

            if (!appsMap.ContainsKey(service.ServiceName))
            {
                var app = new M365AppDto
                {
                    Id = service.ServiceName,
                    DisplayName = service.ServiceDisplayName,
                    AutoAssignable = service.AutoAssignable,
                };

                appsMap.Add(app.Id, app);
            }
        }

        license.Apps = appIds.ToArray();
        appsSettings.Add(new M365LicenseAppsSettingsDto
        {
            LicenseId = license.Id,
            Settings = settingsArray.ToArray(),
        });
    }
}
