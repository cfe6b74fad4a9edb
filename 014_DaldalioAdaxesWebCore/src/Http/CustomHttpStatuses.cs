/*
 * Named HTTP status codes; 429 is the standard Too Many Requests status.
 */
namespace Daldalio.Adaxes.Web.Core.Http
{
    public static class CustomHttpStatuses
    {
        public const int TooManyRequests = 429;
    }
}
