// A stand-in for the maker's SAML web bindings library (Daldalio.Saml.Web), which is not available:
// the HTTP-Redirect binding, the message deflated and base64-encoded in the query string. A signature
// carried in the query string (SigAlg, Signature) is not checked.
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Web;

namespace Daldalio.Saml.Web
{
	internal class Saml2RedirectBinding : Saml2Binding
	{
		public override BindResult Bind(RequestData data)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			string message;
			using (var output = new MemoryStream())
			{
				using (var deflate = new DeflateStream(output, CompressionLevel.Optimal))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(data.Message);
					deflate.Write(bytes, 0, bytes.Length);
				}
				message = Convert.ToBase64String(output.ToArray());
			}

			string destination = data.DestinationUrl.OriginalString;
			var location = new StringBuilder(destination);
			location.Append(destination.Contains('?') ? '&' : '?');
			location.Append(Uri.EscapeDataString(data.MessageName)).Append('=').Append(Uri.EscapeDataString(message));
			if (!string.IsNullOrEmpty(data.RelayState))
				location.Append('&').Append(RelayStateName).Append('=').Append(Uri.EscapeDataString(data.RelayState));

			return new BindResult(HttpStatusCode.RedirectMethod, null, null, new Uri(location.ToString()));
		}

		public override UnbindResult Unbind(HttpRequestData request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));

			if (!string.Equals(request.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase))
				return null;

			NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
			string message = query[ResponseName] ?? query[RequestName];
			if (message == null)
				return null;

			string xml;
			using (var input = new MemoryStream(Convert.FromBase64String(message)))
			using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
			using (var reader = new StreamReader(inflate, Encoding.UTF8))
			{
				try
				{
					xml = reader.ReadToEnd();
				}
				catch (InvalidDataException exc)
				{
					throw new FormatException(exc.Message, exc);
				}
			}
			return new UnbindResult(xml, query[RelayStateName]);
		}
	}
}
