/*
 * Pairs a response value with optional cache control; WriteHeaders sets the Cache-Control header
 * only when CacheControl is not null and leaves the response untouched otherwise.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class CachedValueDto<T>
    {
        public CacheControlHeaderValue CacheControl { get; set; }

        public T Value { get; set; }


        public void WriteHeaders(HttpResponse response)
        {
            ExceptionHelper.ThrowIfNull(response, nameof(response));

            if (CacheControl != null)
            {
                response.Headers.CacheControl = CacheControl.ToString();
            }
        }
    }
}
