/*
 * How in-policy requests are handled: accept all, request all, or custom.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public enum ExchangeInPolicyRequestProcessMode
    {
        AllAccept,
        AllRequest,
        Custom
    }
}
