/*
 * Gives the web layer two mail operations on the wrapped service settings object: sending a
 * message through its mail settings, and checking whether a mail host is set. Both catch every
 * exception, so failures come back as values rather than throws.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;

using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	internal class AdmServiceSettingsWrapper : AdmTopWrapper, IAdmServiceSettingsWrapper
	{
		public AdmServiceSettingsWrapper(IAdmTop admTop, AdmTopWrapperContext context)
			: base(admTop, context)
		{
		}

		public OperationResult SendMail(string fromAddress, string toAddress, string subject, string text)
		{
			try
			{
				((IAdmServiceSettings) AdmTop).MailSettings
					.SendMail(toAddress, subject, text, "", fromAddress, "", "");

				return new OperationResult(OperationResultType.Success);
			}
			catch (System.Exception ex)
			{
				return new OperationResult(ex);
			}
		}

		public bool IsMailSettingsConfigured
		{
			get
			{
				try
				{
					// A null or empty host counts as not configured, and any error while reading
					// the settings also gives false.
					return !string.IsNullOrEmpty(((IAdmServiceSettings) AdmTop).MailSettings.Host);
				}
				catch (System.Exception)
				{
					return false;
				}
			}
		}
	}
}
