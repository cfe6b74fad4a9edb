/*
 * Opens ADM directory objects from an ADsPath without using Activator. A namespace-root path
 * returns an AdmNamespace built from the credential alone. Any other path is opened through an
 * IAdaxesService from AdmServiceFactory, chosen by the path's server and, when given, a separate
 * ADM host. The default configuration set is read and written as a GUID string through the
 * factory's shared ConfigurationSetId.
 */
using System;
using System.Net;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Replacement for Activator. We don't want to register ADM objects in registry,
	/// so Activator cannot be used to create ADM objects.
	/// </summary>
	internal static class AdmActivator
	{
		public static string DefaultConfigurationSet
		{
			get
			{
				try
				{
					var id = AdmServiceFactory.ConfigurationSetId;
					// The "B" format gives a braced GUID, such as
					// {00000000-0000-0000-0000-000000000000}.
					return id.ToString("B");
				}
				catch (InvalidOperationException)
				{
					// If reading the id throws InvalidOperationException, the getter returns null
					// instead of failing.
					return null;
				}
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				Guid id;

				try
				{
					id = new Guid(value);
				}
				catch (Exception ex)
				{
					// Any parse failure is rethrown as DirectoryComException with this HRESULT,
					// and the original exception is kept as the inner one.
					throw new DirectoryComException(
						ExceptionHelper.FormatMessage(AdsiStrings.ErrorStringIsNotGuidTemplate,
							value), unchecked((int)0x80005008), ex);
				}
				AdmServiceFactory.ConfigurationSetId = id;
			}
		}

		public static object CreateInstance(string adsPath)
		{
			return CreateInstance(null, adsPath, null, 0);
		}

		public static object CreateInstance(string admHost, string adsPath, NetworkCredential credential, int authOptions)
		{
			var parsed = new AdsPath(adsPath);
			if (parsed.PathType == AdsPathType.NamespaceRoot)
			{
				return new AdmNamespace(credential);
			}

			IAdaxesService service;
			// With a null or empty host, the service is chosen from the path's server alone.
			if (string.IsNullOrEmpty(admHost))
			{
				service = AdmServiceFactory.GetService(parsed.Server, credential, authOptions);
			}
			else
			{
				service = AdmServiceFactory.GetService(admHost, parsed.Server, credential, authOptions);
			}

			string userNameStr = null;
			string passwordStr = null;
			// With a null credential, both user name and password are passed to OpenObject as
			// null.
			if (credential != null)
			{
				userNameStr = NetworkCredentialHelper.ExtractUserName(credential);
				passwordStr = credential.Password;
			}
			return service.OpenObject(adsPath, userNameStr, passwordStr, authOptions);
		}
	}
}
