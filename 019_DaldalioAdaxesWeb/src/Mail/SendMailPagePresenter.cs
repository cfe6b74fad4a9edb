/*
 * Sends an email written on a page through the mail settings of the nearest service, then reports
 * the outcome to the view. The sender is built from the current user's directory object, and the
 * settings object is bound with the user's own credentials. On success the view shows a success
 * result and then the original page. On any failure it shows the error and stays.
 */
using System;
using System.Net.Mail;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.Mail
{
	public class SendMailPagePresenter
		: PresenterBase<ISendMailPageView>
	{
		public SendMailPagePresenter(ISendMailPageView view)
			: base(view)
		{
		}

		public void SendMail()
		{
			try
			{
				ExecutionContext context = View.ExecutionContext;

				string from = null;
				try
				{
					// If there is no directory object or no mail property, from is passed as null.
					if (context.CurrentUser.AdmObject != null)
					{
						string email = (string)((IADs)context.CurrentUser.AdmObject).Get("mail");
						string objectName = AdsiHelper.ExtractObjectName(
							((IADs)context.CurrentUser.AdmObject).ADsPath);
						from = new MailAddress(email, objectName).ToString();
					}
				}
				catch (COMException comExc)
				{
					// Only a missing mail property is tolerated. Other COM errors reach the outer
					// catch and are shown as a failure.
					if (comExc.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_FOUND)
					{
						throw;
					}
				}

				IAdmServiceSettings serviceSettings;
				try
				{
					string serviceSettingsAdsPath = context.NearestService.Backend
						.GetConfigurationContainerPath("ServiceSettings");
					serviceSettings = AdmObjectFactory.GetObject<IAdmServiceSettings>(
						serviceSettingsAdsPath, context.CurrentUser.Identity.Credential,
						ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
				}
				catch (COMException exc)
				{
					// Wraps bind failures in a message saying email is not allowed, and keeps the
					// COM error as the inner exception.
					throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException(
						Strings.ErrorNotAllowedEmail, exc);
				}

				// Empty CC and BCC fields are passed as null, not as empty strings.
				string cc = null;
				if (!string.IsNullOrEmpty(View.CC))
				{
					cc = View.CC;
				}
				string bcc = null;
				if (!string.IsNullOrEmpty(View.Bcc))
				{
					bcc = View.Bcc;
				}

				// Send email.
				serviceSettings.MailSettings.SendMail(View.To, View.Subject,
					View.Text, null, from, cc, bcc);

				OperationResult result = new OperationResult(
					Strings.EmailWasSent, OperationResultType.Success);
				View.DisplayResult(result);
			}
			catch (InvalidMailSettingsException exc)
			{
				OperationResult result = new OperationResult(exc, null);
				// Adds a link to the page for changing the service mail settings.
				result.HelpArticle = new HelpArticleInfo(
					AdaxesSiteInfo.ChangeServiceMailSettingsPageUrl,
					Strings.ChangeServiceMailSettings);
				View.DisplayResult(result);

				return;
			}
			catch (Exception exc)
			{
				OperationResult result = new OperationResult(exc, null);
				View.DisplayResult(result);

				// Returning here skips DisplayOriginalPage, so the page with the error result
				// stays shown.
				return;
			}

			View.DisplayOriginalPage();
		}
	}
}
