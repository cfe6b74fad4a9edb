// A stand-in for the maker's SAML web bindings library (Daldalio.Saml.Web), which is not available:
// the message a request carried, decoded to its XML, and the relay state that came with it.
namespace Daldalio.Saml.Web
{
	public class UnbindResult
	{
		public UnbindResult(string data, string relayState)
		{
			Data = data;
			RelayState = relayState;
		}

		/// <summary>The message's XML, not checked.</summary>
		public string Data { get; }

		/// <summary>The relay state; null when the request carried none.</summary>
		public string RelayState { get; }
	}
}
