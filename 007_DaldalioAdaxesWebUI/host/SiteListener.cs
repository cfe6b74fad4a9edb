using System;
using System.Net;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Host
{
	/// <summary>
	/// Lives in the site's application domain and hands each request of an HttpListener to the
	/// ASP.NET runtime.
	/// </summary>
	public class SiteListener : MarshalByRefObject
	{
		public void Listen(string prefix)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			AppDomain.CurrentDomain.DomainUnload += delegate { listener.Close(); };
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					// Closed as the domain unloads.
					return;
				}
				HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context));
			}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
