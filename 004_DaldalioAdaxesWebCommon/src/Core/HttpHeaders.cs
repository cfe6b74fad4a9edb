/*
 * Names of the custom "Adm-" headers that the web API exchanges with clients.
 */
namespace Daldalio.Adaxes.Web.Common.Core
{
  public static class HttpHeaders
  {
    public const string Authorization = "Adm-Authorization";
    public const string AdmService = "Adm-Service";
    public const string AdmWait = "Adm-Wait";
    public const string AdmBruteForceProtectionTemporaryTicket = "Adm-Brute-Force-Protection-Temporary-Ticket";
    /// <summary>
    /// DigitalSignatureVerificator reads this header and Adm-Signed-Headers by literal name, so
    /// these strings must stay the same.
    /// </summary>
    public const string AdmSignature = "Adm-Signature";
    public const string AdmSignedHeaders = "Adm-Signed-Headers";
    public const string AdmExchangeMailParametersKey = "Adm-Exchange-Mail-Parameters-Key";
    public const string AdmTimeZone = "Adm-Time-Zone";
  }
}
