// A stand-in for the maker's SAML web bindings library (Daldalio.Saml.Web), which is not available:
// the parts of an HTTP request that the bindings read.
using System;
using System.Collections.Generic;

namespace Daldalio.Saml.Web
{
	public class HttpRequestData
	{
		public HttpRequestData(
			string httpMethod,
			Uri url,
			string applicationPath,
			IEnumerable<KeyValuePair<string, string>> formData)
		{
			if (string.IsNullOrEmpty(httpMethod))
				throw new ArgumentNullException(nameof(httpMethod));

			HttpMethod = httpMethod;
			Url = url ?? throw new ArgumentNullException(nameof(url));
			ApplicationPath = applicationPath;
			var form = new Dictionary<string, string>(StringComparer.Ordinal);
			if (formData != null)
			{
				foreach (KeyValuePair<string, string> pair in formData)
					form[pair.Key] = pair.Value;
			}
			Form = form;
		}

		public string HttpMethod { get; }

		public Uri Url { get; }

		public string ApplicationPath { get; }

		public IReadOnlyDictionary<string, string> Form { get; }
	}
}
