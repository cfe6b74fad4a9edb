/*
 * Holds the service's SMTP settings in memory. The constructor loads them once from
 * MailSettings.Load(), the setters change only private fields, and Save writes them back after
 * checking that the caller is a configuration administrator. Authentication is kept as a single
 * AdmSmtpAuth that UserName and Password edit as basic authentication. TestSettings and the
 * Validate methods build a temporary MailSettings from the unsaved fields, so edits can be tried
 * before Save, while SendMail creates a mailer without passing them.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

using MailMessage = Daldalio.Adaxes.Utils.MailMessage;


namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Service mail settings for Adaxes Service.
	/// </summary>
	[ComVisible(true)]
	public class AdmServiceMailSettings : Daldalio.Adaxes.Remoting.AdmMarshalByRefObject, Daldalio.Adaxes.Interop.Adsi.Management.IAdmServiceMailSettings
	{

		#region private Fields
		/// <summary>
		/// The unchecked cast lets this hex literal, whose high bit is set, be stored in an int as
		/// a negative value; both access checks below throw it.
		/// </summary>
		private const int AccessDeniedErrorCode = unchecked((int)0x80070005);

		/// <summary>
		/// Used only by the access check that guards Save.
		/// </summary>
		private Daldalio.Adaxes.Adsi.IAdmObject serviceSettings;
		private string host;
		private int port;
		private string from;
		private bool enableSsl;
		private AdmSmtpAuth smtpAuth;
		#endregion

		#region Construction

		internal AdmServiceMailSettings(Daldalio.Adaxes.Adsi.IAdmObject serviceSettings)
		{
			if (serviceSettings == null)
			{
				throw new ArgumentNullException("serviceSettings");
			}

			this.serviceSettings = serviceSettings;

			var ms = MailSettings.Load();
			host = ms.Host;
			port = ms.Port;
			enableSsl = ms.EnableSsl;
			from = ms.From;
			smtpAuth = ms.SmtpAuth;
		}
		#endregion

		#region Impelement IAdmServiceMailSettings

		/// <exclude>IAdmServiceMailSettings</exclude>
		public bool EnableSsl
		{
			get { return enableSsl; }
			set { enableSsl = value; }
		}
		/// <exclude>IAdmServiceMailSettings</exclude>
		public string Host
		{
			get { return host; }
			set { host = value; }
		}
		/// <exclude>IAdmServiceMailSettings</exclude>
		public int Port
		{
			get { return port; }
			set { port = value; }
		}

		/// <exclude>IAdmServiceMailSettings</exclude>
		public string UserName
		{

			get
			{
				// A user name is returned only when the held auth is basic; with no auth or
				// another auth type, the result is null.
				if (smtpAuth != null && smtpAuth.AuthType == SmtpAuthType.Basic)
				{
					return ((IAdmSmtpBasicAuth)smtpAuth).UserName;
				}
				return null;
			}
			set
			{
				// Setting null or empty drops all authentication, including any password. A name
				// on existing basic auth is updated in place; otherwise a new basic auth holding
				// only the name replaces whatever auth was held.
				if (string.IsNullOrEmpty(value))
				{
					smtpAuth = null;
				}
				else if (smtpAuth != null && smtpAuth.AuthType == SmtpAuthType.Basic)
				{
					((IAdmSmtpBasicAuth)smtpAuth).UserName = value;
				}
				else
				{
					smtpAuth = new AdmSmtpBasicAuth
					{
						UserName = value
					};
				}
			}
		}

		/// <summary>
		///	For get call return null, for set call save password in auth
		/// </summary>
		public string Password
		{
			get
			{
				// The password is never returned, so every read gives null.
				return null;
			}
			set
			{
				// If no basic auth is held, a new one carrying only the password replaces the
				// current auth. Setting Password before UserName therefore leaves a nameless basic
				// auth, and the later UserName call then updates it in place and keeps the
				// password.
				if (smtpAuth != null && smtpAuth.AuthType == SmtpAuthType.Basic)
				{
					((IAdmSmtpBasicAuth)smtpAuth).Password = value;
				}
				else
				{
					smtpAuth = new AdmSmtpBasicAuth
					{
						Password = value
					};
				}

			}
		}

		/// <summary>
		/// Currently is not used
		/// </summary>
		public bool DefaultCredentials
		{ get; set; }

		/// <exclude>IAdmServiceMailSettings</exclude>
		public string From
		{
			get { return from; }
			set { from = value; }
		}

		#region IAdmServiceMailSettings members

		public IAdmSmtpAuth SmtpAuth
		{
			get
			{
				if (smtpAuth == null)
				{
					return null;
				}
				return smtpAuth.GetForClient();
			}

			set
			{
				// The held auth is replaced only when none is held or HasChanges reports true for
				// the incoming value. The cast requires that value to be an AdmSmtpAuth; any other
				// type throws InvalidCastException.
				if (smtpAuth == null ||
					smtpAuth.HasChanges(value)
					)
				{
					smtpAuth = (AdmSmtpAuth)value;
				}
			}
		}

		#endregion

		/// <exclude>IAdmServiceMailSettings</exclude>
		public void Save()
		{
			// The access check runs before anything is built or written, so a denied caller leaves
			// the stored settings untouched.
			EnsureTrusteeIsAdmin();

			MailSettings ms = new MailSettings
			{
				Host = host,
				Port = port,
				EnableSsl = enableSsl,
				From = from,
				SmtpAuth = smtpAuth
			};
			ms.Save();
		}

		/// <exclude>IAdmServiceMailSettings</exclude>
		public void SendMail(string toArg, string subjectArg, string textBodyArg, string htmlBodyArg, string fromAddressArg, string ccArg, string bccArg)
		{
			// The factory is called with no settings argument, so values edited in this instance
			// do not affect this mailer.
			IMailer mailer = MailerFactory.Instance.Create();
			Utils.MailMessage mailMessage = new MailMessage
			{
				To = toArg,
				Subject = subjectArg,
				TextBody = textBodyArg,
				HtmlBody = htmlBodyArg,
				From = fromAddressArg,
				Cc = ccArg,
				Bcc = bccArg
			};
			mailer.Send(mailMessage);
		}

		/// <exclude>IAdmServiceMailSettings</exclude>
		public void TestSettings(string recipient)
		{
			// An empty host falls back to localhost for this test only; the field itself keeps its
			// value.
			string host = this.host;
			if (String.IsNullOrEmpty(host))
			{
				host = "localhost";
			}
			MailSettings mailSettings = new MailSettings
			{
				Host = host,
				Port = port,
				EnableSsl = enableSsl,
				From = from,
				SmtpAuth = smtpAuth
			};
			IMailer mailer = MailerFactory.Instance.Create(mailSettings);
			mailer.Send(recipient, MailStrings.TestMessageSubject,
				MailStrings.TestMessageBody, null, null);
		}

		///<exclude>IAdmServiceMailSettings</exclude>
		public void ValidateSmtpServer(string hostArg, int portArg)
		{
			if (string.IsNullOrEmpty(hostArg))
			{
				throw new ArgumentNullException("hostArg");
			}

			// The supplied host and port are checked with the current SSL flag and auth; From is
			// left unset.
			var settings = new MailSettings
			{
				Host = hostArg,
				Port = portArg,
				EnableSsl = enableSsl,
				SmtpAuth = smtpAuth
			};

			AdmServiceMailSettingsValidator.ValidateSmtpServer(settings);
		}

		///<exclude>IAdmServiceMailSettings</exclude>
		public void ValidateAuthentication(IAdmSmtpAuth smtpAuthArg)
		{
			if (smtpAuthArg == null)
			{
				throw new ArgumentNullException("smtpAuthArg");
			}

			var settings = new MailSettings
			{
				Host = Host,
				Port = Port,
				EnableSsl = enableSsl,
				SmtpAuth = (AdmSmtpAuth)smtpAuthArg
			};

			AdmServiceMailSettingsValidator.ValidateAuthentication(settings);
		}

		///<exclude>IAdmServiceMailSettings</exclude>
		public void ValidateFromMail(string fromMailArg)
		{
			if (string.IsNullOrEmpty(fromMailArg))
			{
				throw new ArgumentNullException("fromMailArg");
			}

			var settings = new MailSettings
			{
				Host = Host,
				Port = Port,
				EnableSsl = enableSsl,
				SmtpAuth = smtpAuth,
				From = fromMailArg
			};

			AdmServiceMailSettingsValidator.ValidateFromMail(settings);
		}

		#endregion

		#region private Methods


		private void EnsureTrusteeIsAdmin()
		{
			// There are two denial cases: a pipelined object with no client context, and a client
			// context whose access token does not belong to a configuration-set administrator. A
			// non-pipelined object with no context passes.
			if (serviceSettings.ObjectInfo.ClientContext == null && serviceSettings.Pipelined)
			{
				throw new Adsi.ComExceptionBuilder(AccessDeniedErrorCode, null).CreateException();
			}

			if (serviceSettings.ObjectInfo.ClientContext != null && !AdmConfigurationSetAdmistratorManager.IsAdministrator(serviceSettings.ObjectInfo.ClientContext.AccessToken))
			{
				throw new Adsi.ComExceptionBuilder(AccessDeniedErrorCode, null).CreateException();
			}
		}

		#endregion
	}
}
