using System;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Utils
{
	/// <summary>
	/// Helper which allows to send file contents to the client.
	/// </summary>
	internal class FileSender
	{
		#region Fields

		private IHttpContext context;

		#endregion


		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSender"/> class.
		/// </summary>
		/// <param name="context">The context associated with the current request.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="context"/> is null.
		/// </exception>
		public FileSender(IHttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			this.context = context;
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Sends the file content to the client.
		/// </summary>
		/// <param name="fileInfo">
		/// The <see cref="FileInfo"/> that contains information
		/// about the file which should be sent.
		/// </param>
		public void Send(FileInfo fileInfo)
		{
			IHttpResponse response = context.Response;

			// Headers are cleared before the Content-Disposition header is added, so a header set
			// earlier in the request cannot be sent alongside it.
			response.ClearHeaders();
			response.ContentType = fileInfo.ContentType;

			IHttpRequest request = context.Request;

			// Browser detection is a substring match on the browser name, so any name containing
			// "IE" takes this branch before the Firefox check.
			if (request.Browser.Browser.IndexOf("IE", StringComparison.OrdinalIgnoreCase) > -1)
			{
				// IE expects URL-encoded file names.
				response.AddHeader("Content-Disposition",
					"attachment; filename=\"" + System.Web.HttpUtility.UrlPathEncode(fileInfo.FileName) + "\"");
			}
			else if (request.Browser.Browser.IndexOf("FireFox", StringComparison.OrdinalIgnoreCase) > -1)
			{
				// Firefox uses base64 encoding to encoding file names.
				var encodedFileName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(fileInfo.FileName));
				// The file name is wrapped as an RFC 2047 encoded word: UTF-8 bytes in base64
				// between "=?utf-8?B?" and "?=".
				response.AddHeader("Content-Disposition", "attachment; filename=\"=?utf-8?B?" + encodedFileName + "?=\"");
			}
			else
			{
				// The name goes out unencoded, so a quote or a non-ASCII character in it reaches
				// the header as it is.
				response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileInfo.FileName + "\"");
			}

			// Content already buffered is dropped so that only the file bytes follow the headers.
			response.ClearContent();
			response.BinaryWrite(fileInfo.Content);
			// Ending the response stops further page processing, so no code after Send runs for
			// this request.
			response.End();
		}

		#endregion
	}
}
