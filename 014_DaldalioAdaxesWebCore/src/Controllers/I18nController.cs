/*
 * API controller that serves GET api/i18n/languages and returns the languages reported by the
 * injected resource provider.
 */
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Localization;
using System;

namespace Daldalio.Adaxes.Web.Core.Controllers;

[Route("api/i18n")]
[ApiController]
public class I18nController : ControllerBase
{
    private readonly IResourceProvider resourceProvider;

    public I18nController(IResourceProvider resourceProvider)
    {
        // A missing provider fails when the controller is constructed, not on the first request.
        if (resourceProvider == null) throw new ArgumentNullException("resourceProvider");
        this.resourceProvider = resourceProvider;
    }

    [HttpGet("languages")]
    public LanguageInfo[] GetLanguages() => resourceProvider.GetAvailableLanguages();
}
