/*
 * Gets a readable message from a Graph OData error, using the inner JSON "Message" property when
 * the text is a JSON object.
 */
using System.Text.Json;
using Microsoft.Graph.Beta.Models.ODataErrors;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    internal static class ODataErrorExtensions
    {
        internal static string ParseErrorMessage(this ODataError error)
        {
            // The inner error message is used when it is not empty. Otherwise the exception's own
            // message is used.
            string message = !string.IsNullOrEmpty(error.Error?.Message)
                ? error.Error.Message
                : error.Message;

            if (!string.IsNullOrEmpty(message))
            {
                try
                {
                    // Parse failures are swallowed, so plain text, or JSON with no case-sensitive
                    // "Message" property, is returned unchanged.
                    using var document = JsonDocument.Parse(message);
                    if (document.RootElement.TryGetProperty("Message", out var messageProperty))
                    {
                        return messageProperty.GetString();
                    }
                }
                catch
                {
                    // ignored
                }
            }

            return message;
        }
    }
}
