using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
#if TRACE
using System.Diagnostics;
#endif

namespace Daldalio.Adaxes.Web.Common
{
	public abstract class AccountNameResolver
	{
		private static AccountNameResolver instance = new DefaultAccountNameResolver();

		public static AccountNameResolver Instance
		{
			get { return instance; }
			internal set { instance = value; }
		}

		public abstract AdsPath ResolveAccountName(string accountName, NetworkCredential credential, IHttpContext context);

		private class DefaultAccountNameResolver : AccountNameResolver
		{
			public override AdsPath ResolveAccountName(string accountName, NetworkCredential credential, IHttpContext context)
			{
				if (credential == null)
				{
					return ResolveAccountNameViaObjectNameTranslator(accountName, null);
				}

				string userName = NetworkCredentialHelper.ExtractUserName(credential);
				if (!System.StringComparer.OrdinalIgnoreCase.Equals(userName, accountName))
				{
					return ResolveAccountNameViaObjectNameTranslator(accountName, credential);
				}
				
				try
				{
					var service = (IAdmService3)AdaxesServiceFactory.Instance.GetNearestService(context, credential);
					var usernameOps = (IAdmUsernameOps3)service.GetUsernameOps();
					IAdmUserInfo user = usernameOps.ResolveUsername(userName, credential.Password);
					return new AdsPath(user.AdsPath);
				}
				catch (System.Exception)
				{
					return ResolveAccountNameViaObjectNameTranslator(accountName, credential);
				}
			}

			private static AdsPath ResolveAccountNameViaObjectNameTranslator(string accountName, NetworkCredential credential)
			{
#if TRACE
				Trace.TraceInformation("Begin ObjectNameTranslator.TranslateAccountNameToPath");
#endif

				try
				{
					return ObjectNameTranslator.TranslateAccountNameToPath(accountName, credential, null);
				}
				finally
				{
#if TRACE
					Trace.TraceInformation("End ObjectNameTranslator.TranslateAccountNameToPath");
#endif
				}
			}
		}
	}
}
