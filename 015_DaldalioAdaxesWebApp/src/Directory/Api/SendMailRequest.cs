using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Sends an email to the object
	/// </summary>
	public class SendMailRequest : DirectoryObjectRequestBase
	{
		private readonly string subject;
		private readonly string text;

		/// <summary>
		/// Initializes a new instance of the <see cref="SendMailRequest"/> class.
		/// </summary>
		/// <param name="directoryObject">Reference to object to send email to</param>
		/// <param name="subject">Email subject</param>
		/// <param name="text">Email text</param>

		public SendMailRequest(DirectoryObjectKey directoryObject, string subject, string text)
			: base(directoryObject)
		{
			this.subject = subject;
			this.text = text;
		}

		/// <summary>
		/// Email subject
		/// </summary>
		public string Subject
		{
			get { return subject; }
		}

		/// <summary>
		/// Email text
		/// </summary>
		public string Text
		{
			get { return text; }
		}
	}
}
