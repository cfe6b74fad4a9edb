namespace Daldalio.Adaxes.Web.Common
{
	using System;
	using System.Net;
	using System.Runtime.InteropServices;
	using Daldalio.Adaxes;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Resources;

	/// <summary>
	/// Provides a centralized way to construct and configure interop COM objects defined by Adaxes Adsi interfaces.
	/// </summary>
	public static class AdmObjectFactory
	{
		/// <summary>
		/// COM error returned when the ADSI provider cannot be created; only this code is turned
		/// into a fatal error with a setup description, all others are rethrown unchanged.
		/// </summary>
		private const int ProviderUnavailableErrorCode = unchecked((int)0x80005000);

		private static IAdmNamespace adaxesNamespace;

		/// <summary>
		/// Gets the <see cref="IAdmNamespace"/> object.
		/// </summary>
		/// <value>The Adaxes namespace object</value>
		public static IAdmNamespace AdaxesNamespace
		{
			get
			{
				// Lazy creation without a lock: concurrent first calls may each create a namespace
				// object, and the last assignment wins.
				if (adaxesNamespace == null)
				{
					try
					{
						adaxesNamespace = new AdmNamespace();
					}
					catch(COMException ex)
					{
						if (ex.ErrorCode == ProviderUnavailableErrorCode)
						{
							string description = Strings.ErrorAdsiProviderUnavailable;
							var fatalError = new FatalErrorException(description);
							// The 8-byte pointer check selects the description by the bitness of
							// the current process.
							if (IntPtr.Size != 8)
							{
								fatalError.DescriptionHtml = Strings.ErrorAdsiProviderUnavailableDescription32;
							}
							else
							{
								fatalError.DescriptionHtml = Strings.ErrorAdsiProviderUnavailableDescription64;
							}

							throw fatalError;
						}

						// Rethrow keeps the original stack trace for any other COM failure.
						throw;
					}
				}

				return adaxesNamespace;
			}

			// Internal setter lets callers in the assembly replace the cached namespace; setting
			// null forces a new one on the next get.
			internal set
			{
				adaxesNamespace = value;
			}
		}

		/// <summary>
		/// Instantiates a COM object with specified type, bound with secure authentication as the
		/// request's user.
		/// </summary>
		public static T GetObject<T>(AdsPath path, IHttpContext context)
		{
			return GetObject<T>(path, context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
		}

		/// <summary>
		/// Instantiates a COM object with specified type, bound with secure authentication as the
		/// request's user.
		/// </summary>
		public static T GetObject<T>(string path, IHttpContext context)
		{
			return GetObject<T>(path, context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
		}

		/// <summary>
		/// Instantiates a COM object with specified type.
		/// </summary>
		/// <typeparam name="T">The type of COM object defined by Adaxes ADSI interface</typeparam>
		/// <param name="path">The ADSI path to the object</param>
		/// <param name="context">The context of the request</param>
		/// <param name="flags">Bound ADSI flags</param>
		/// <returns>A COM object with specified type</returns>
		public static T GetObject<T>(AdsPath path, IHttpContext context, ADS_AUTHENTICATION_ENUM flags)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// When context contains not authenticated user, then ignore user's settings, open connection without credentials
			NetworkCredential credential;
			// An anonymous request never passes the caller's flags or credentials; it always binds
			// with no authentication.
			if (!context.CurrentUser.IsAuthenticated)
			{
				flags = ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION;
				credential = null;
			}
			else
			{
				credential = context.CurrentUser.Credential;
			}

			// Paths in the "Adaxes" namespace go through the nearest service; any other namespace
			// is opened directly through its ADSI provider.
			if (path.Namespace == "Adaxes")
			{
				IAdmService admService = AdaxesServiceFactory.Instance.GetNearestService(context);
				return GetObject<T>(path, credential, flags, admService);
			}
			else
			{
				// The provider object is obtained as "<Namespace>:", for example "LDAP:" for a
				// path in the LDAP namespace.
				IADsOpenDSObject dsObject = (IADsOpenDSObject)UnsafeNativeMethods.AdsGetObject(path.Namespace + ":");
				try
				{
					if (credential == null)
					{
						return (T)dsObject.OpenDSObject(path.ToString(), null, null, (int)flags);
					}
					else
					{
						string userName = Daldalio.Adaxes.Utils.NetworkCredentialHelper.ExtractUserName(credential);
						return (T)dsObject.OpenDSObject(path.ToString(), userName, credential.Password, (int)flags);
					}
				}
				finally
				{
					// Only the provider object is released here; the opened object is returned to
					// the caller, who owns it.
					Marshal.ReleaseComObject(dsObject);
				}
			}
		}

		/// <summary>
		/// Instantiates a Adaxes API object with specified type.
		/// </summary>
		/// <typeparam name="T">The specified type of object</typeparam>
		/// <param name="path">The ADSI path to the object</param>
		/// <param name="credential">The credential of the user (who is authenticating)</param>
		/// <param name="flags">Bound ADSI flags</param>
		/// <param name="adaxesService">The Adaxes service which should open the object</param>
		/// <returns>An object with specified type</returns>
		public static T GetObject<T>(AdsPath path, NetworkCredential credential, ADS_AUTHENTICATION_ENUM flags, IAdmService adaxesService)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			if (adaxesService == null)
			{
				throw new ArgumentNullException("adaxesService");
			}

			// A null credential binds with null user name and password, letting the service use
			// the process identity.
			if (credential == null)
			{
				return (T)adaxesService.OpenObject(path.ToString(), null, null, (int)flags);
			}
			else
			{
				string userName = Daldalio.Adaxes.Utils.NetworkCredentialHelper.ExtractUserName(credential);
				return (T)adaxesService.OpenObject(path.ToString(), userName, credential.Password, (int)flags);
			}
		}

		/// <summary>
		/// Instantiates a COM object with specified type.
		/// </summary>
		/// <typeparam name="T">The type of COM object defined by Adaxes ADSI interface</typeparam>
		/// <param name="path">The string of ADSI path</param>
		/// <param name="context">The context of the request</param>
		/// <param name="flags">Bound ADSI flags</param>
		/// <returns>A COM object with specified type</returns>
		public static T GetObject<T>(string path, IHttpContext context, ADS_AUTHENTICATION_ENUM flags)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Wraps the string in an AdsPath and applies the same anonymous-user rules as the
			// AdsPath overload.
			return AdmObjectFactory.GetObject<T>(new AdsPath(path), context, flags);
		}
	}
}
