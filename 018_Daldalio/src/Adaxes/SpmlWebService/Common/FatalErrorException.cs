/*
 * Exception that carries, besides the usual message and inner exception, an optional HTML
 * description set after construction; it stays null unless assigned.
 */
using System;

namespace Daldalio.Adaxes.SpmlWebService.Common
{
	public class FatalErrorException : Exception
	{
		public FatalErrorException()
		{
		}

		public FatalErrorException(string message) : base(message)
		{
		}

		public FatalErrorException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public string DescriptionHtml
		{
			get
			{
				return this.descriptionHtml;
			}
			set
			{
				this.descriptionHtml = value;
			}
		}

		private string descriptionHtml;
	}
}
