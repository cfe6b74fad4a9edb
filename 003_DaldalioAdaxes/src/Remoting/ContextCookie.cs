/*
 * Keeps two string markers in the remoting call context. The server marker is a URI set on the
 * server side. The client marker is one id per process, generated once; the client's side stores
 * it in outgoing logical call contexts, and on the server it is copied from an incoming context
 * into the current thread's logical context. Server and GetClient(true) throw a RemotingException
 * when their marker is missing.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Remoting
{
	internal static class ContextCookie
	{
		#region Public

		public static string Server
		{
			get
			{
				// GetData also returns values stored with LogicalSetData, so the value from
				// SetForServer is visible here.
				object cookie = CallContext.GetData(ServerCookieName);
				if (cookie == null)
				{
					throw new RemotingException(RemotingStrings.ErrorServerContextCookieIsNotSet);
				}

				return (string)cookie;
			}
		}

		/// <summary>
		/// With throwIfNotExist false, a missing cookie resolves to this process's own client id.
		/// Calls with no incoming client cookie are therefore attributed to the local process.
		/// </summary>
		public static string GetClient(bool throwIfNotExist)
		{
			object cookie = CallContext.GetData(ClientCookieName);
			if (cookie == null)
			{
				if(throwIfNotExist)
				{
					throw new RemotingException(RemotingStrings.ErrorClientContextCookieIsNotSet);
				}

				return clientCookie;
			}

			return (string)cookie;
		}

		#endregion Public

		#region Internal

		/// <summary>
		/// Reads straight from a given message context, not from the current thread's context.
		/// </summary>
		internal static string GetClient(LogicalCallContext lcc)
		{
			object cookie = lcc.GetData(ClientCookieName);
			if (cookie == null)
			{
				throw new RemotingException(RemotingStrings.ErrorClientContextCookieIsNotSet);
			}

			return cookie as string;
		}

		internal static void SetForClient(LogicalCallContext lcc)
		{
			// Stamps a logical call context with this process's id.
			lcc.SetData(ClientCookieName, clientCookie);
		}

		/// <summary>
		/// Copies the incoming client id into the current thread's logical context so that later
		/// GetClient calls on this thread can find it. A missing id throws.
		/// </summary>
		internal static void SetClientForServer(LogicalCallContext lcc)
		{
			object cookie = lcc.GetData(ClientCookieName);
			if (cookie == null)
			{
				throw new RemotingException(RemotingStrings.ErrorClientContextCookieIsNotSet);
			}
			CallContext.LogicalSetData(ClientCookieName, cookie);
		}

		internal static void SetForServer(string uri)
		{
			// Stored in the logical context, so it flows with the call and can be read by
			// ServerObjRef.GetObjectData.
			CallContext.LogicalSetData(ServerCookieName, uri);
		}

		#endregion Internal

		#region Private

		private const string ClientCookieName = "AdmClientCookie";
		private const string ServerCookieName = "AdmServerCookie";

		/// <summary>
		/// Created once per AppDomain when the class is first used, and shared by every call after
		/// that.
		/// </summary>
		private static readonly string clientCookie = new ClientContextId().ToString();

		#endregion Private
	}
}
