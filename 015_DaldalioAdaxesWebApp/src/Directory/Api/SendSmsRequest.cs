using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Sends an SMS message to the object
	/// </summary>
	public class SendSmsRequest : DirectoryObjectRequestBase
	{
		private readonly string text;

		/// <summary>
		/// Initializes a new instance of the <see cref="SendSmsRequest"/> class.
		/// </summary>
		/// <param name="directoryObject">Reference to object to send SMS to</param>
		/// <param name="text">Sms text</param>
		public SendSmsRequest(DirectoryObjectKey directoryObject, string text)
			: base(directoryObject)
		{
			this.text = text;
		}

		/// <summary>
		/// Sms text
		/// </summary>
		[Required]
		public string Text
		{
			get { return text; }
		}
	}
}
