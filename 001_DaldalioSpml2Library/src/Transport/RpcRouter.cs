/*
 * Hands each HTTP request body to one RPC dispatcher and writes the dispatcher's reply into the
 * response. The dispatcher is fixed when the lazily created singleton is built: a type named in
 * the SPML settings is built by the object factory, otherwise a SOAP dispatcher is used, and every
 * request then shares it.
 */
using Daldalio.Spml2Library.Configuration;
using System;
using System.Configuration;
using System.Web;
using Daldalio.Spml2Library.Resources;
using System.Xml.Schema;
using System.Globalization;


namespace Daldalio.Spml2Library.Transport
{
	/// <summary>
	/// Implements an RPC protocol.
	/// </summary>
	public sealed class RpcRouter
	{
		/// <summary>
		/// Creates an instance of the router and its dispatcher.
		/// </summary>
		private RpcRouter()
		{
			// If the provider, dispatcher or type setting is missing, the code falls back to the
			// SOAP dispatcher.
			if (SpmlSettingsSection.ReadOnlyInstance.Provider != null
				&& SpmlSettingsSection.ReadOnlyInstance.Provider.Dispatcher != null
				&& SpmlSettingsSection.ReadOnlyInstance.Provider.Dispatcher.Type != null)
			{
				InitObjectElement elem = SpmlSettingsSection.ReadOnlyInstance.Provider.Dispatcher;
				try
				{
					this.dispatcher = (IRpcDispatcher)ConfigurableObjectFactory.CreateObject(elem);
				}
				catch (InvalidCastException e)
				{
					// A configured type that does not implement IRpcDispatcher fails the cast and
					// becomes a configuration error naming both types.
					string message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeNotImplInterface, elem.Type.AssemblyQualifiedName, typeof(IRpcDispatcher).AssemblyQualifiedName);
					throw new ConfigurationErrorsException(message, e);
				}
			}
			else
			{
				SpmlViaSoapDispatcher dispatcher = new SpmlViaSoapDispatcher();
				this.dispatcher = dispatcher;
			}
		}


		private static readonly object instanceSyncRoot = new object();

		/// <summary>Returns an instance of the router.</summary>
		public static RpcRouter Instance
		{
			get
			{
				if (instance == null)
				{
					lock (instanceSyncRoot)
					{
						// Checking again under the lock means two threads that both passed the
						// first check still create only one router.
						if (instance == null)
							instance = new RpcRouter();
					}
				}
				return instance;
			}
		}


		private static RpcRouter instance;
		private IRpcDispatcher dispatcher;

		/// <summary>
		/// Processes the HTTP request using the underlying dispatcher.
		/// </summary>
		public void ProcessRequest(HttpContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// Buffering and content type are set before the dispatcher writes any output.
			context.Response.BufferOutput = true;
			context.Response.ContentType = this.dispatcher.ContentType;

			this.dispatcher.DispatchRequest(context.Request.InputStream, context.Response.OutputStream);

			context.Response.Flush();
		}
	}
}
