using System.Text.Json;
using Newtonsoft.Json.Linq;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// One mailbox feature: whether it is enabled (null: left as it is), the error met while
    /// loading its parameters, and the parameters themselves.
    /// </summary>
    public class ExchangeMailboxFeatureDto
    {
        public bool? Enabled { get; set; }

        public string ParamsError { get; set; }

        /// <summary>
        /// The feature's parameters; a request body gives them untyped, and the reader asks for
        /// the type it expects with <see cref="GetParamsAs{T}"/>.
        /// </summary>
        public object Params { get; set; }

        public T GetParamsAs<T>() where T : ExchangeMailboxFeatureParamsDto
        {
            switch (Params)
            {
                case T value:
                    return value;
                case JsonElement element:
                    return element.Deserialize<T>();
                case JToken token:
                    return token.ToObject<T>();
                default:
                    return null;
            }
        }
    }
}
