/*
 * Pushes a password reset to Office 365 for directory objects that expose IAdmO365Account2. It
 * returns without action when the object isn't such an account, has no associated tenant, belongs
 * to a tenant with password sync off, or lacks a cloud object ID. Otherwise it opens an API
 * through the factory using the tenant credential and sets the password by object ID. Every
 * exception, including the missing-credential one raised inside the try, is rewrapped as a
 * DirectoryComException with Win32 code 8245 and the reset-password message template.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class O365PasswordSynchronizer : ExternalPasswordSynchronizer
	{
		private const int ErrorDsUnwillingToPerform = 8245;

		private IO365ApiFactory o365ApiFactory;

		#region Constructor

		/// <summary>
		/// Any IO365ApiFactory can be passed in; the parameterless constructor uses the shared
		/// O365ApiFactory.Instance.
		/// </summary>
		public O365PasswordSynchronizer(IO365ApiFactory o365ApiFactory)
		{
			this.o365ApiFactory = o365ApiFactory;
		}

		public O365PasswordSynchronizer()
			: this(O365ApiFactory.Instance)
		{
		}

		#endregion

		#region ExternalPasswordSynchronizer Members

		public override void ResetPassword(string newPassword, IAdmObject targetObject, IList<string> warnings)
		{
			try
			{
				IAdmO365Account2 o365Account2 = targetObject as IAdmO365Account2;
				if (o365Account2 == null)
				{
					return;
				}

				O365Tenant tenant = O365TenantManager.Instance.GetAssociatedTenant(targetObject);
				if (tenant == null || !tenant.SynchronizePasswords)
				{
					return;
				}

				if (tenant.Credential == null)
				{
					// Because this throw sits inside the try, the catch below wraps it again, so
					// its text ends up inside the reset-password template.
					throw new DirectoryComException(
						String.Format(
							CultureInfo.CurrentCulture,
							Office365Strings.ErrorNoCredentialForTenant,
							tenant.Name),
						ComHresult.FromWin32(ErrorDsUnwillingToPerform));
				}

				AdmO365AccountProperties o365Props = AdmO365AccountProperties.ToAdmO365AccountProperties(o365Account2.GetOffice365Properties2());
				if (o365Props.ObjectIdInternal == null)
				{
					// cannot sync the password without C_ObjectID, simply don't do it
					return;
				}

				IO365Api api = this.o365ApiFactory.CreateApi(tenant.Credential);
				// The using block disposes the API even when SetUserAccountPassword throws.
				using (api)
				{
					api.SetUserAccountPassword(o365Props.ObjectIdInternal.Value, newPassword);
				}
			}
			catch (Exception ex)
			{
				throw new DirectoryComException(
					String.Format(
						CultureInfo.CurrentCulture,
						Office365Strings.ErrorResetPasswordTemplate,
						ex.Message),
					ComHresult.FromWin32(ErrorDsUnwillingToPerform));
			}
		}

		#endregion
	}
}
