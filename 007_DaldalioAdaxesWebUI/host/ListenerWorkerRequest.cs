/*
 * Adapts one HttpListener request to ASP.NET's worker-request contract. The constructor works out
 * the page path once; the Get overrides read verb, headers, addresses and body straight from the
 * listener context, and the Send overrides write status, headers and body onto the listener's
 * response. HttpRuntime.ProcessRequest drives these calls, and EndOfRequest closes the response at
 * the end. The TextWriter.Null handed to the base is not where output goes, because every Send
 * override writes to the listener response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace Daldalio.Adaxes.Web.UI.Host
{
	/// <summary>
	/// One request of an HttpListener as ASP.NET sees it: its verb, headers, cookies and body in,
	/// the status, headers and body that ASP.NET writes out. A folder's request goes to its
	/// Default.aspx, as IIS does.
	/// </summary>
	public class ListenerWorkerRequest : SimpleWorkerRequest
	{
		private readonly HttpListenerContext context;
		private readonly string path;

		public ListenerWorkerRequest(HttpListenerContext context)
			: base(GetPage(context), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
		{
			this.context = context;
			// GetPage runs again here because the base constructor call cannot use fields. A
			// request for "/admin/" gives the page "admin/Default.aspx" and the path
			// "/admin/Default.aspx".
			this.path = "/" + GetPage(context);
		}

		// Mono's SimpleWorkerRequest takes all after the page's first slash for path info, so a
		// page in a folder gives its whole path here.
		public override string GetUriPath()
		{
			return path;
		}

		public override string GetFilePath()
		{
			return path;
		}

		/// <summary>
		/// Path info stays empty because the whole page path is already reported as the file path.
		/// </summary>
		public override string GetPathInfo()
		{
			return string.Empty;
		}

		public override string GetFilePathTranslated()
		{
			return HostingEnvironment.MapPath(path);
		}

		private static string GetPage(HttpListenerContext context)
		{
			string page = context.Request.Url.AbsolutePath.TrimStart('/');
			// "/" trims to "", so it becomes "Default.aspx". "/a/" becomes "a/Default.aspx".
			// "/a/b.aspx" is left as it is. Unescaping comes last, so "%20" in a folder name turns
			// into a space.
			if (page.Length == 0 || page.EndsWith("/", StringComparison.Ordinal))
			{
				page += "Default.aspx";
			}
			return Uri.UnescapeDataString(page);
		}

		public override string GetHttpVerbName()
		{
			return context.Request.HttpMethod;
		}

		public override string GetHttpVersion()
		{
			return "HTTP/" + context.Request.ProtocolVersion;
		}

		public override string GetRawUrl()
		{
			return context.Request.RawUrl;
		}

		public override string GetRemoteAddress()
		{
			return context.Request.RemoteEndPoint.Address.ToString();
		}

		public override int GetRemotePort()
		{
			return context.Request.RemoteEndPoint.Port;
		}

		public override string GetLocalAddress()
		{
			return context.Request.LocalEndPoint.Address.ToString();
		}

		public override int GetLocalPort()
		{
			return context.Request.LocalEndPoint.Port;
		}

		public override string GetServerName()
		{
			return context.Request.Url.Host;
		}

		public override string GetKnownRequestHeader(int index)
		{
			// GetKnownRequestHeaderName turns ASP.NET's header index into a name; a header the
			// request lacks reads as null.
			return context.Request.Headers[GetKnownRequestHeaderName(index)];
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			var headers = new List<string[]>();
			foreach (string name in context.Request.Headers.AllKeys)
			{
				// Known headers are already served by index, so only the others are passed here,
				// as name/value pairs.
				if (GetKnownRequestHeaderIndex(name) < 0)
				{
					headers.Add(new[] { name, context.Request.Headers[name] });
				}
			}
			return headers.ToArray();
		}

		public override byte[] GetPreloadedEntityBody()
		{
			// With no preloaded body, ASP.NET reads all of it through ReadEntityBody.
			return null;
		}

		public override bool IsEntireEntityBodyIsPreloaded()
		{
			return false;
		}

		public override int ReadEntityBody(byte[] buffer, int size)
		{
			return context.Request.InputStream.Read(buffer, 0, size);
		}

		public override void SendStatus(int statusCode, string statusDescription)
		{
			context.Response.StatusCode = statusCode;
			context.Response.StatusDescription = statusDescription;
		}

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			// The listener writes the length and transfer headers itself.
			if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
			{
				// Content-Length is set through ContentLength64, not added as a header; long.Parse
				// throws on a non-numeric value.
				context.Response.ContentLength64 = long.Parse(value);
			}
			else if (!string.Equals(name, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase) &&
				!string.Equals(name, "Keep-Alive", StringComparison.OrdinalIgnoreCase) &&
				!string.Equals(name, "Connection", StringComparison.OrdinalIgnoreCase))
			{
				context.Response.Headers.Add(name, value);
			}
		}

		public override void SendResponseFromMemory(byte[] data, int length)
		{
			context.Response.OutputStream.Write(data, 0, length);
		}

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (FileStream file = File.OpenRead(filename))
			{
				file.Seek(offset, SeekOrigin.Begin);
				// A negative length means the rest of the file: a 1000-byte file at offset 200
				// gives an 800-byte buffer. Only the bytes actually read are sent.
				byte[] buffer = new byte[length < 0 ? file.Length - offset : length];
				int read = file.Read(buffer, 0, buffer.Length);
				SendResponseFromMemory(buffer, read);
			}
		}

		public override void FlushResponse(bool finalFlush)
		{
			context.Response.OutputStream.Flush();
		}

		public override void EndOfRequest()
		{
			context.Response.Close();
		}
	}
}
