/*
 * Turns Graph HTTP requests and responses into readable text for trace records. The request
 * operation prints the method, URI and headers, plus the body for POST and PUT. The response
 * result prints the status code, headers and body. Both use the shared helpers, which hide the
 * Authorization header value and read a body as text only when its media type is textual or JSON.
 * Neither type builds its text until ToString is called.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    internal class HttpRequestTraceRecord : TraceRecord
    {
        public HttpRequestTraceRecord(HttpRequestMessage request)
            : base(new HttpRequestTraceOperation(request))
        {
        }

        public void SetResult(HttpResponseMessage response)
        {
            SetResultCore(new HttpResponseTraceOperationResult(response));
        }

        /// <summary>
        /// Writes "Headers:" and then one "    Name: values" line per header. Only the collection
        /// passed in is listed, and for a request or response message that collection holds no
        /// content headers such as Content-Type.
        /// </summary>
        private static void AppendHeaders(StringBuilder strBuilder, HttpHeaders headers)
        {
            strBuilder.Append("Headers: ");
            strBuilder.AppendLine();
            foreach (var header in headers)
            {
                strBuilder.AppendFormat(CultureInfo.InvariantCulture,
                    "    {0}: ",
                    header.Key);

                // The header name is compared case-insensitively, so a token under "authorization"
                // is masked as well.
                if (string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase))
                {
                    strBuilder.Append("***");
                }
                else
                {
                    AppendValues(strBuilder, header.Value);
                }

                strBuilder.AppendLine();
            }
        }

        /// <summary>
        /// Joins the values with ", ", so ["a", "b"] becomes "a, b". A null sequence writes
        /// nothing.
        /// </summary>
        private static void AppendValues(StringBuilder strBuilder, System.Collections.Generic.IEnumerable<string> values)
        {
            if (values == null)
                return;

            var first = true;
            foreach (var value in values)
            {
                if (!first)
                {
                    strBuilder.Append(", ");
                }
                else
                {
                    first = false;
                }

                strBuilder.Append(value);
            }
        }

        private static void AppendContent(StringBuilder strBuilder, HttpContent content)
        {
            String stringContent;
            var contentType = content.Headers.ContentType;
            if (contentType == null)
            {
                stringContent = content.ToString();
            }
            else if (contentType.MediaType.StartsWith("text/", StringComparison.OrdinalIgnoreCase)
                || contentType.MediaType.EndsWith("/json", StringComparison.OrdinalIgnoreCase))
            {
                // Blocks the calling thread until the whole body has been read.
                stringContent = content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            else
            {
                stringContent = content.Headers.ContentType?.ToString() ?? content.ToString();
            }

            strBuilder.AppendFormat(CultureInfo.InvariantCulture,
                "Content: {0}",
                stringContent);
            strBuilder.AppendLine();
        }

        internal class HttpRequestTraceOperation
        {
            readonly HttpRequestMessage request;

            public HttpRequestTraceOperation(HttpRequestMessage request)
            {
                this.request = request;
            }

            public override string ToString()
            {
                var strBuilder = new StringBuilder();
                strBuilder.AppendFormat(CultureInfo.InvariantCulture,
                    "{0}: {1}",
                    request.Method,
                    request.RequestUri);
                strBuilder.AppendLine();

                AppendHeaders(strBuilder, request.Headers);

                // Only POST and PUT bodies are traced, so a PATCH body, for example, is not shown.
                if ((request.Method == HttpMethod.Post ||
                    request.Method == HttpMethod.Put) && request.Content != null)
                {
                    AppendContent(strBuilder, request.Content);
                }

                return strBuilder.ToString();
            }
        }

        class HttpResponseTraceOperationResult
        {
            readonly HttpResponseMessage response;

            public HttpResponseTraceOperationResult(HttpResponseMessage response)
            {
                this.response = response;
            }

            public override string ToString()
            {
                var strBuilder = new StringBuilder();
                strBuilder.AppendFormat(CultureInfo.InvariantCulture,
                    "StatusCode: {0}", response.StatusCode);
                strBuilder.AppendLine();

                AppendHeaders(strBuilder, response.Headers);
                AppendContent(strBuilder, response.Content);

                return strBuilder.ToString();
            }
        }
    }
}
