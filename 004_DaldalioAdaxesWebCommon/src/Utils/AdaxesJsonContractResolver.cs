/*
 * Gives Newtonsoft JSON serialization camel-case property names and adds nothing to the base
 * resolver.
 */
using Newtonsoft.Json.Serialization;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class AdaxesJsonContractResolver: CamelCasePropertyNamesContractResolver
    {
    }
}
