/*
 * Passes requests that have a routed endpoint to the next pipeline component, and redirects to the
 * REST API overview URL when there is no endpoint or when a later component throws
 * NotAppropriateEndpointException. It also contains the helpers that build the index HTML page.
 * Two templates under wwwroot are each read once and shared by all instances. A template's
 * placeholders are filled with the base URL, configuration name and localized noscript texts. The
 * legacy template is chosen for old Internet Explorer user agents, or when the os query value
 * names macOS 11 or lower.
 */
using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.App.Utils;

using System.Text;
using System.Text.RegularExpressions;

namespace Daldalio.Adaxes.Web.App;

public class IndexMiddleware
{
    /// <summary>
    /// Relative paths, so the template files are looked up against the process's current directory
    /// when first read.
    /// </summary>
    private const string indexFileName = @"wwwroot\index.html";
    private const string indexLegacyPssFileName = @"wwwroot\psswinlogon\index.html";

    //parameter for replace base url tag
    private const string baseUrlPlaceHolder = "#BASE_URL#";
    //parameter for replace config name
    private const string configNamePlaceHolder = "#CONFIG_NAME#";
    //parameters for noscript tag translation 
    private const string noScriptTitlePlaceHolder = "#NO_SCRIPT_TITLE#";
    private const string noScriptSubtitlePlaceHolder = "#NO_SCRIPT_SUBTITLE#";
    private const string noScriptTryAgainPlaceHolder = "#NO_SCRIPT_TRY_AGAIN#";

    private const string osVersionParam = "os";

    /// <summary>
    /// Lazy with its default thread-safety mode reads each file at most once per process, on the
    /// first access to Value; if the read throws, the same exception is rethrown on every later
    /// access.
    /// </summary>
    private static readonly Lazy<string> indexTemplate = new(ReadIndexTemplate);
    private static readonly Lazy<string> indexLegacyPssTemplate = new(ReadIndexLegacyPssTemplate);
    private readonly RequestDelegate next;
    private readonly Func<IWebUIConfigurationProvider> configProviderGetter;
    private readonly Daldalio.Adaxes.Web.Common.IAdaxesServiceProvider serviceProvider;
    private readonly ILogger logger;
    private readonly IResourceProvider resourceProvider;

    public IndexMiddleware(
        RequestDelegate next,
        Func<IWebUIConfigurationProvider> configProviderGetter,
        Daldalio.Adaxes.Web.Common.IAdaxesServiceProvider serviceProvider,
        ILogger logger,
        IResourceProvider resourceProvider)
    {
        this.next = next;
        this.configProviderGetter = configProviderGetter;
        this.serviceProvider = serviceProvider;
        this.logger = logger;
        this.resourceProvider = resourceProvider;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        // GetEndpoint returns null when routing matched nothing, so a missing endpoint and an
        // endpoint without a delegate are both redirected.
        if (context.GetEndpoint()?.RequestDelegate is null)
        {
            context.Response.Redirect(AdaxesEnvironment.RestApiOverviewUrl);
            return;
        }

        try
        {
            // Only NotAppropriateEndpointException becomes a redirect; any other exception
            // propagates up the pipeline.
            await next(context);
        }
        catch (NotAppropriateEndpointException)
        {
            context.Response.Redirect(AdaxesEnvironment.RestApiOverviewUrl);
        }
    }

    private string GetConfigurationName(HttpContext context)
    {
        // Example: "/HelpDesk/" is trimmed to "HelpDesk", splits into one segment and returns it;
        // "/a/b" gives two segments and returns null; "//" trims to "", a single empty segment, so
        // it returns "".
        if (String.IsNullOrEmpty(context.Request.Path.Value)
            || context.Request.Path.Equals("/"))
        {
            return "CommonSignIn";
        }

        var path = context.Request.Path.Value.Trim('/').Split('/');

        if (path.Length != 1)
        {
            return null;
        }

        return path[0];
    }

    private Task WriteIndex(bool iFrameEmbeddingAllowed, string configName, HttpContext context)
    {
        if (!iFrameEmbeddingAllowed)
        {
            // Without this header, pages from other origins may frame the index page.
            context.Response.Headers.XFrameOptions = "SAMEORIGIN";
        }
        // Casting StringValues to string gives one value, or several joined with commas.
        var userAgent = (string)context.Request.Headers.UserAgent;
        var isLegacyInternetExplorer = IsLegacyInternetExplorer(userAgent);
        
        // A missing os parameter gives null, which IsLegacyMacOs treats as not legacy.
        var version = (string)context.Request.Query[osVersionParam];
        var isLegacyMacOs = IsLegacyMacOs(version);

        var noScriptTitle = resourceProvider.GetString("Common.NoScriptTitle_Srv");
        var noScriptSubtitle = resourceProvider.GetString("Common.NoScriptSubtitle_Srv");
        var noScriptTryAgain = resourceProvider.GetString("Common.NoScriptTryAgain_Srv");

        var template = (isLegacyInternetExplorer || isLegacyMacOs) ? indexLegacyPssTemplate : indexTemplate;

        // Each Replace substitutes every occurrence. For an app hosted at "/adaxes" the base URL
        // becomes "/adaxes/", and at the site root it becomes "/". A null configName removes its
        // placeholder.
        var response = template.Value
            .Replace(baseUrlPlaceHolder, context.Request.PathBase + "/")
            .Replace(configNamePlaceHolder, configName)
            .Replace(noScriptTitlePlaceHolder, noScriptTitle)
            .Replace(noScriptSubtitlePlaceHolder, noScriptSubtitle)
            .Replace(noScriptTryAgainPlaceHolder, noScriptTryAgain);

        var bytes = Encoding.UTF8.GetBytes(response);

        context.Response.StatusCode = StatusCodes.Status200OK;
        context.Response.ContentType = "text/html; charset=utf-8";
        // The length is the UTF-8 byte count, not the string length, because non-ASCII characters
        // take several bytes.
        context.Response.ContentLength = bytes.Length;

        // WriteAsync returns a ValueTask, which AsTask converts to match the Task return type.
        return context.Response.BodyWriter.WriteAsync(bytes).AsTask();
    }

    private bool IsLegacyInternetExplorer(string userAgent)
    {
        // Matches only agents carrying an "MSIE" token followed by whitespace and digits, e.g.
        // "MSIE 9.0".
        var regex = new Regex(@"MSIE\s(\d+)");
        var msieMatch = regex.Match(userAgent);

        return msieMatch.Success;
    }

    private bool IsLegacyMacOs(string version)
    {
        if (version is null)
        {
            return false;
        }

        // Unanchored and case-sensitive. "mac10" parses to 10, and 10 is at most 11, so it counts
        // as legacy. "mac12" does not. "Mac10" and "macos" do not match. A digit run too large for
        // int fails TryParse and gives false.
        var regex = new Regex(@"mac(\d+)");
        var macMatch = regex.Match(version);

        return macMatch.Success
            && int.TryParse(macMatch.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture, out var majorVersion)
            && (majorVersion <= 11);
    }

    private static string ReadIndexTemplate()
    {
        using (var sr = new StreamReader(indexFileName, Encoding.UTF8))
        {
            return sr.ReadToEnd();
        }
    }

    private static string ReadIndexLegacyPssTemplate()
    {
        using (var sr = new StreamReader(indexLegacyPssFileName, Encoding.UTF8))
        {
            return sr.ReadToEnd();
        }
    }
}
