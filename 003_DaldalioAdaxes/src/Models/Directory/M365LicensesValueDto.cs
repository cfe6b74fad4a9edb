/*
 * Builds the value of a licenses property: the SKU part numbers of assigned licenses and the names
 * of the assigned services within them.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class M365LicensesValueDto
{
    public string[] Licenses { get; set; }


    public string[] Apps { get; set; }


    public static M365LicensesValueDto Create(IAdmM365License[] admLicenses)
    {
        ExceptionHelper.ThrowIfNull(admLicenses, nameof(admLicenses));

        var assignedLicenses = new List<string>();
        // The set ignores case, so an app assigned through two licenses appears once; its output
        // order is not sorted.
        var assignedApps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (IAdmM365License license in admLicenses)
        {
            if (license.Assigned)
            {
                // Licenses are kept in a list, so a repeated SKU stays repeated.
                assignedLicenses.Add(license.Sku.SkuPartNumber);

                // A null Services list is skipped; services under unassigned licenses are never
                // reached.
                if (license.Services != null)
                {
                    foreach (IAdmM365ServiceAssignment service in license.Services)
                    {
                        if (service.Assigned)
                        {
                            assignedApps.Add(service.Service.ServiceName);
                        }
                    }
                }
            }
        }

        return new M365LicensesValueDto
        {
            Licenses = assignedLicenses.ToArray(),
            Apps = assignedApps.ToArray(),
        };
    }
}
