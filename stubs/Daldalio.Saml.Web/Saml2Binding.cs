// A stand-in for the maker's SAML web bindings library (Daldalio.Saml.Web), which is not available:
// the SAML 2.0 bindings that carry a message between the browser, this service provider and the identity
// provider. A binding only encodes and decodes; it checks no signature (006's Daldalio.Saml checks the
// messages it is given, and refuses those it cannot verify).
using System;

namespace Daldalio.Saml.Web
{
	public abstract class Saml2Binding
	{
		internal const string RelayStateName = "RelayState";
		internal const string ResponseName = "SAMLResponse";
		internal const string RequestName = "SAMLRequest";

		public static Saml2Binding Get(Saml2BindingType bindingType)
		{
			switch (bindingType)
			{
				case Saml2BindingType.HttpPost:
					return new Saml2PostBinding();
				case Saml2BindingType.HttpRedirect:
					return new Saml2RedirectBinding();
				default:
					throw new ArgumentOutOfRangeException(nameof(bindingType));
			}
		}

		/// <summary>What to send the browser so that it carries the message to its destination.</summary>
		public abstract BindResult Bind(RequestData data);

		/// <summary>
		/// The message (its XML) and relay state that the request carries in this binding; null when
		/// the request carries none in this binding.
		/// </summary>
		/// <exception cref="FormatException">The message is not encoded as the binding requires.</exception>
		public abstract UnbindResult Unbind(HttpRequestData request);
	}
}
