/*
 * Holds the client context id of the current call in an AsyncLocal, so it flows into async
 * continuations. AdmServerMessageSink sets it for each message and clears it afterwards.
 */
using System.Threading;
using Daldalio.Adaxes.Resources;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Remoting
{
	internal class ClientContextIdHolder
	{
		private static readonly AsyncLocal<ClientContextId> value = new AsyncLocal<ClientContextId>();

		public static ClientContextId Get(bool throwIfNotSet)
		{
			ClientContextId contextId = value.Value;

			if (contextId == null && throwIfNotSet)
				throw new RemotingException(Strings.ErrorClientContextCookieIsNotSet);

			return contextId;
		}

		public static void Set(ClientContextId contextId)
		{
			value.Value = contextId;
		}
	}
}
