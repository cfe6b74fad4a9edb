using System;
using System.IO;
using System.Web.Hosting;

namespace Daldalio.Adaxes.Web.UI.Host
{
	/// <summary>
	/// Serves the site folder (first argument, default the site folder beside this project's output)
	/// at the given URL prefix (second argument, default http://127.0.0.1:8097/).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string sitePath = Path.GetFullPath(args.Length > 0 ? args[0] : "007_DaldalioAdaxesWebUI/site");
			string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:8097/";
			if (!File.Exists(Path.Combine(sitePath, "web.config")))
			{
				Console.Error.WriteLine("No web.config in " + sitePath);
				return 1;
			}

			Console.WriteLine("Serving " + sitePath + " at " + prefix);
			while (true)
			{
				var site = (SiteListener)ApplicationHost.CreateApplicationHost(typeof(SiteListener), "/", sitePath);
				try
				{
					site.Listen(prefix);
				}
				catch (AppDomainUnloadedException)
				{
					// ASP.NET unloads the site's domain when its files change; the next one takes over.
				}
			}
		}
	}
}
