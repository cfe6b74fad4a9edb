/*
 * Holds the HTTP header names used across the web core as string constants, so every caller uses
 * the same spelling; all but the last two carry the Adm- prefix, and the last two are the standard
 * CORS and Accept-Language headers.
 */
namespace Daldalio.Adaxes.Web.Core.Http;

public static class HttpHeaders
{
    /// <summary>
    /// The value is the prefixed custom header, not the standard Authorization header.
    /// </summary>
    public const string Authorization                     = "Adm-Authorization";
    public const string AdmService                        = "Adm-Service";
    public const string AdmWebUIConfiguration             = "Adm-WebUI-Configuration";
    public const string AdmWebServerVersionHash           = "Adm-WebServerVersionHash";
    public const string AdmWait                           = "Adm-Wait";
    public const string AdmBruteForceProtectionTemporaryTicket = "Adm-Brute-Force-Protection-Temporary-Ticket";
    public const string AdmSignature                      = "Adm-Signature";
    public const string AdmSignedHeaders                  = "Adm-Signed-Headers";
    public const string AdmExchangeMailParametersKey      = "Adm-Exchange-Mail-Parameters-Key";
    public const string AdmTimeZone                       = "Adm-Time-Zone";
    public const string AccessControlAllowOrigin          = "Access-Control-Allow-Origin";
    public const string AcceptLanguage                    = "Accept-Language";
}
