// A stand-in for the maker's SAML web bindings library (Daldalio.Saml.Web), which is not available:
// a message to send, its relay state and where it goes.
using System;

namespace Daldalio.Saml.Web
{
	public class RequestData
	{
		/// <param name="message">The message's XML.</param>
		/// <param name="relayState">The relay state to send with it; may be null.</param>
		/// <param name="destinationUrl">Where the message goes.</param>
		/// <param name="messageName">The binding's name of the message: SAMLRequest or SAMLResponse.</param>
		public RequestData(string message, string relayState, string destinationUrl, string messageName)
		{
			if (string.IsNullOrEmpty(message))
				throw new ArgumentNullException(nameof(message));
			if (string.IsNullOrEmpty(destinationUrl))
				throw new ArgumentNullException(nameof(destinationUrl));
			if (string.IsNullOrEmpty(messageName))
				throw new ArgumentNullException(nameof(messageName));

			Message = message;
			RelayState = relayState;
			DestinationUrl = new Uri(destinationUrl);
			MessageName = messageName;
		}

		public string Message { get; }

		public string RelayState { get; }

		public Uri DestinationUrl { get; }

		public string MessageName { get; }
	}
}
