/*
 * Packages a culture's full name and two-letter language code with its client resources; for
 * culture "de-AT", CultureName is "de-AT" and LanguageName is "de". The culture must not be null.
 */
using System.Globalization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Localization.Dto;

public class ClientLocaleInfoDto
{
    public string CultureName { get; }

    public string LanguageName { get; }

    public ClientLocaleResourcesDto Resources { get; }

    public ClientLocaleInfoDto(CultureInfo cultureInfo, ClientLocaleResourcesDto resources)
    {
        ExceptionHelper.ThrowIfNull(cultureInfo, nameof(cultureInfo));

        this.CultureName = cultureInfo.Name;
        this.LanguageName = cultureInfo.TwoLetterISOLanguageName;
        this.Resources = resources;
    }
}
