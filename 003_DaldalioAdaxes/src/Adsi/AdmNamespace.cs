using System;
using System.Net;
using System.Text;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// ADsPath moniker: Adaxes:
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("4713872E-42A7-4AA4-B4F2-E8246131AABE")]
	[System.Runtime.InteropServices.ProgId("AdaxesNamespace")]
	public class AdmNamespace : IADs, IADsContainer, IADsOpenDSObject, IAdmNamespace
	{
		internal const string ProviderName = "Adaxes provider";

		private const string adsName = "Adaxes:";
		private const string adsClass = "Namespace";
		private const string adsGuid = "{A3D152E9-2431-4102-817A-18AE59BC5A2E}";
		private const string adsParent = "ADs:";
		private const string adsSchema = "Adaxes://schema/Namespace";
		private const string namespaceProgId = "AdaxesNamespace";
		// ERROR_DS_UNAVAILABLE
		private const int ErrorDsUnavailable = 8207;
		// ERROR_DS_UNWILLING_TO_PERFORM
		private const int ErrorDsUnwillingToPerform = 8245;
		// E_ADS_BAD_PARAMETER
		private const int EAdsBadParameter = unchecked((int)0x80005008);
		private const int LdapDefaultPort = 389;
		/// <summary>
		/// The filter starts as an empty array, so the getter never returns null.
		/// </summary>
		private string[] filter = new string[0];
		private NetworkCredential credential;

		/// <summary>
		/// Null means the property was not set, which is distinct from an explicit false.
		/// </summary>
		private bool? cleanupOnShutdown;
		private bool? resetSecureStorage;

		#region Constructors

		public AdmNamespace()
		{
			ProviderInitializer.Initialize();
		}

		/// <summary>
		/// The stored credential is used only for the secure-storage reset and for binding to the
		/// backend root DSE. The GetService methods build their own credentials from their
		/// arguments.
		/// </summary>
		public AdmNamespace(NetworkCredential credential)
		{
			this.credential = credential;
			ProviderInitializer.Initialize();
		}

		#endregion

		#region IADs Members

		#region Properties

		/// <summary>
		/// Name property.
		/// </summary>
		public string Name
		{
			get
			{
				return adsName;
			}
		}
	
		/// <summary>
		/// Class property.
		/// </summary>
		public string Class
		{
			get
			{
				return adsClass;
			}
		}
	
		/// <summary>
		/// GUID property.
		/// </summary>
		public string GUID
		{
			get
			{
				return adsGuid;
			}
		}
	
		/// <summary>
		/// ADs Path property.
		/// </summary>
		public string ADsPath
		{
			get
			{
				return adsName;
			}
		}
	
		/// <summary>
		/// Parent property.
		/// </summary>
		public string Parent
		{
			get
			{
				return adsParent;
			}
		}
	
		/// <summary>
		/// Schema property.
		/// </summary>
		public string Schema
		{
			get
			{
				return adsSchema;
			}
		}

		#endregion
		
		/// <summary>
		/// Not supported.
		/// </summary>
		public void GetInfo()
		{
			throw new NotImplementedException();
		}
	
		/// <summary>
		/// Saves changed attributes to Adaxes server.
		/// </summary>
		public void SetInfo()
		{
			// Only properties set through Put or PutEx are applied. Cleanup runs first, so if it
			// throws, the reset is not attempted. Pending values are never cleared, so calling
			// this again applies them again.
			if (cleanupOnShutdown != null)
				SetCleanupOnShutdown();
			if (resetSecureStorage != null)
				SetResetSecureStorage(resetSecureStorage.Value);
		}
	
		/// <summary>
		/// Retrieves the values of one or more specified properties of 
		/// a directory object and stores them in the object's property 
		/// cache.
		/// </summary>
		/// <param name="nameArg">Property name.</param>
		/// <returns>The property values.</returns>
		/// <remarks>
		/// Supported properties:
		/// adm-AdaxesServiceStatus.
		/// </remarks>
		public object Get(string nameArg)
		{
			// GetEx always returns an array. A single value is unwrapped, so callers get the
			// status as a plain int rather than a one-element array.
			object[] prop = (object[])GetEx(nameArg);
			if (prop.Length == 1)
				return prop[0];
			return prop;
		}
	
		/// <summary>
		/// Sets the ADSI cache value for the specified property, but does 
		/// not write the value in ADSI cache to the directory. The property 
		/// cache stores the properties of the object.
		/// </summary>
		/// <param name="nameArg">Property name.</param>
		/// <param name="propertyArg">A value to assign to the property.</param>
		/// <remarks>
		/// Supported properties:
		/// adm-CleanUpOnShutdown,
		/// adm-ResetSecureStorage.
		/// </remarks>
		public void Put(string nameArg, object propertyArg)
		{
			// A null value is sent as ADS_PROPERTY_CLEAR. PutEx then rejects it, because it
			// requires an object array.
			if (propertyArg == null)
			{
				PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, nameArg, null);
			}
			else
			{
				// A scalar is wrapped into a one-element array so that it passes the array check
				// in PutEx.
				object[] value = propertyArg as object[] ?? new object[] { propertyArg };
				PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, nameArg, value);
			}
		}
	
		/// <summary>
		/// Retrieves the values of one or more specified extended attributes 
		/// and stores them in the object's property cache. 
		/// </summary>
		/// <param name="nameArg">Property name.</param>
		/// <returns>The property values.</returns>
		/// <remarks>
		/// <para>Supported properties:
		/// adm-AdaxesServiceStatus.</para>
		/// <para>Read-only properties:
		/// adm-AdaxesServiceStatus.</para>
		/// </remarks>
		public Object GetEx(string nameArg)
		{
			// Attribute requests are case-insensitive
			if (nameArg == null)
				throw new ArgumentNullException("nameArg");
			// Property names are compared ordinally without regard to case.
			if (StringComparer.OrdinalIgnoreCase.Equals(nameArg, "adm-AdaxesServiceStatus"))
			{
				IAdaxesService service = GetLocalAdaxesService();
				// The status is returned as an int inside an array so that COM callers receive a
				// plain variant value.
				return new object[] { (int)service.Status };
			}
			else
				throw new NotSupportedException();
		}
	
		/// <summary>
		/// Sets one or more specified extended attributes in the ADs 
		/// cache, but does not write these values to the directory. 
		/// </summary>
		/// <param name="controlCodeArg">A value of the ADS_PROPERTY_OPERATION_ENUM enumeration.</param>
		/// <param name="nameArg">Name of the property to change.</param>
		/// <param name="propertyArg">Specifies the new properties.</param>
		/// <remarks>
		/// <para>Supported properties:
		/// adm-CleanUpOnShutdown,
		/// adm-ResetSecureStorage.</para>
		/// </remarks>
		public void PutEx(ADS_PROPERTY_OPERATION_ENUM controlCodeArg, string nameArg, object propertyArg)
		{
			// Checks run in a fixed order: name, then array type, then a single boolean, then the
			// operation. So an unsupported name is reported before a bad value.
			ExceptionHelper.ThrowIfNullOrEmpty(nameArg, "nameArg");

			bool isCleanUpOnShutdown = StringComparer.OrdinalIgnoreCase.Equals(nameArg, "adm-CleanUpOnShutdown");
			bool isResetSecureStorage = StringComparer.OrdinalIgnoreCase.Equals(nameArg, "adm-ResetSecureStorage");
			if (!isCleanUpOnShutdown && !isResetSecureStorage)
				throw new NotSupportedException();

			object[] value = propertyArg as object[];
			if (value == null)
				throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();
			// The array must hold exactly one bool. For example, { 1 } or { true, false } is
			// rejected with E_ADS_BAD_PARAMETER.
			if (value.Length != 1 || value[0].GetType() != typeof(bool))
				throw new ComExceptionBuilder(EAdsBadParameter, null).CreateException();
			// Only ADS_PROPERTY_UPDATE is accepted. Clear, append and delete all fail here.
			if (controlCodeArg != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
				throw new NotSupportedException();

			// The value is only cached here. Nothing reaches the service until SetInfo.
			if (isCleanUpOnShutdown)
				cleanupOnShutdown = (bool)value[0];
			if (isResetSecureStorage)
				resetSecureStorage = (bool)value[0];
		}
	
		/// <summary>
		/// Not supported.
		/// </summary>
		public void GetInfoEx(object propsArg, int reservedArg)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IADsContainer Members

		/// <summary>
		/// Number of child objects in a collection. Not supported.
		/// </summary>
		public int Count
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		/// <seealso cref="IADsContainer.Filter" />
		public object Filter
		{
			get
			{
				return filter;
			}
			set
			{
				// Every item must be a string. The field is replaced only after the whole array
				// converts, so a bad item leaves the previous filter in place.
				object[] array = value as object[];
				if (array == null)
					throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();
				string[] convertedFilter = new string[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					string filterItem = array[i] as string;
					if (filterItem == null)
						throw new DirectoryComException(
							ExceptionHelper.FormatMessage(Resources.AdsiStrings.ErrorArrayItemMustBeTypeTemplate,
								typeof(string).FullName),
							EAdsBadParameter);
					convertedFilter[i] = filterItem;
				}
				filter = convertedFilter;
			}
		}

		/// <summary>Not supported.</summary>
		public object Hints
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <seealso cref="IADsContainer.GetObject" />
		public object GetObject(string className, string relativeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(relativeName, "relativeName");

			//Even if the className is specified, the returned object will be
			//Adaxes Service. The className specified is ignored completely
			string[] components = relativeName.Split('.');
			string baseDn = DN.Concat("dc", components);
			AdsPath path = new AdsPath("Adaxes", relativeName, baseDn);
			return AdmActivator.CreateInstance(path.ToString());
		}
	
		/// <summary>Not supported.</summary>
		public object Create(string className, string relativeName)
		{
			throw new NotImplementedException();
		}
	
		/// <summary>Not supported.</summary>
		public void Delete(string className, string relativeName)
		{
			throw new NotImplementedException();
		}
	
		/// <summary>Not supported.</summary>
		public object CopyHere(string sourcePath, string newName)
		{
			throw new NotImplementedException();
		}
	
		/// <summary>Not supported.</summary>
		public object MoveHere(string sourceName, string newName)
		{
			throw new NotImplementedException();
		}
	
		/// <seealso cref="IADsContainer.GetEnumerator" />
		public System.Collections.IEnumerator GetEnumerator()
		{
			// The enumerator yields exactly one object, opened for the local computer's DNS
			// domain.
			string localHost = SafeNativeMethods.GetComputerName(ComputerNameFormat.DnsDomain);
			return new object[] { GetObject(null, localHost) }.GetEnumerator();
		}
		#endregion

		#region IADsOpenDSObject Members

		/// <overloads>
		/// Opens a specific directory object.
		/// </overloads>
		/// <summary>
		/// Opens a specific directory object.
		/// </summary>
		/// <param name="adsPathArg">The path name for the object.</param>
		/// <param name="usernameArg">The user name for connecting to the object.</param>
		/// <param name="passwordArg">The password for connecting to the object.</param>
		/// <param name="authOptions">A value of the <see cref="ADS_AUTHENTICATION_ENUM"/> enumeration.</param>
		/// <returns>A reference to the opened object.</returns>
		/// <exception cref="ArgumentException"><paramref name="authOptions"/> value is incorrect.</exception>
		public object OpenDSObject([System.Runtime.InteropServices.In,
			System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
				string adsPathArg,
			[System.Runtime.InteropServices.In,
			System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
				string usernameArg,
			[System.Runtime.InteropServices.In,
			System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
				string passwordArg,
			[System.Runtime.InteropServices.In]
				int authOptions)
		{
			// No Adaxes host is passed, so the activator decides which server to use.
			return OpenObject(null, adsPathArg, usernameArg, passwordArg, authOptions);
		}

		#endregion

		#region IAdmNamespace Members

		/// <summary>
		/// Specifies which set of configuration objects is used to configure all newly opened Adaxes objects.
		/// </summary>
		/// <seealso cref="IAdmNamespace.DefaultConfigurationSet" />
		public string DefaultConfigurationSet
		{
			get
			{
				return AdmActivator.DefaultConfigurationSet;
			}
			set
			{
				AdmActivator.DefaultConfigurationSet = value;
			}
		}

		/// <seealso cref="IAdmNamespace.GetNearestService" />
		public IAdmService GetNearestService(string targetServerArg, string usernameArg, string passwordArg)
		{
			NetworkCredential credential = NetworkCredentialHelper.CreateNormalizedCredential(usernameArg, passwordArg);
			return AdmServiceFactory.GetService(targetServerArg, credential, 0);
		}

		/// <seealso cref="IAdmNamespace.GetServicesForDomain" />
		public IAdmServices GetServicesForDomain(string domainNameArg, string usernameArg, string passwordArg)
		{
			NetworkCredential credential = NetworkCredentialHelper.CreateNormalizedCredential(usernameArg, passwordArg);
			return AdmServiceFactory.GetServicesManageDomain(domainNameArg, credential, 0);
		}

		/// <seealso cref="IAdmNamespace.GetService(string,string,string)" />
		public IAdmService GetService(string admHost, string usernameArg, string passwordArg)
		{
			NetworkCredential credential = NetworkCredentialHelper.CreateNormalizedCredential(usernameArg, passwordArg);
			// An empty or null host leaves the choice of server to the factory. Otherwise the
			// named host is used with no target server.
			return string.IsNullOrEmpty(admHost)
				? AdmServiceFactory.GetService(null, credential, 0)
				: AdmServiceFactory.GetService(admHost, null, credential, 0);
		}

		/// <seealso cref="IAdmNamespace.GetService(string,string,string,string)" />
		public IAdmService GetService(string admHost, string targetServerArg, string usernameArg, string passwordArg)
		{
			// Both the host and the target server are required in this overload.
			ExceptionHelper.ThrowIfNullOrEmpty(admHost, "admHost");
			ExceptionHelper.ThrowIfNullOrEmpty(targetServerArg, "targetServerArg");
			NetworkCredential credential = NetworkCredentialHelper.CreateNormalizedCredential(usernameArg, passwordArg);
			return AdmServiceFactory.GetService(admHost, targetServerArg, credential, 0);
		}

		/// <seealso cref="IAdmNamespace.GetServiceDirectly" />
		public IAdmService GetServiceDirectly(string admServerId)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(admServerId, "admServerId");
			return AdmService.CreateInstanceFromHostname(admServerId);
		}

		/// <summary>
		/// Opens a specific Adaxes object.
		/// </summary>
		/// <param name="admHost">Adaxes server hostname.</param>
		/// <param name="adsPathArg">The path name of an Adaxes object.</param>
		/// <param name="usernameArg">The user name for connecting to the object.</param>
		/// <param name="passwordArg">The password for connecting to the object.</param>
		/// <param name="authOptions">A value of the <see cref="ADS_AUTHENTICATION_ENUM"/> enumeration.</param>
		/// <returns>A reference to the opened object.</returns>
		/// <exception cref="ArgumentException"><paramref name="authOptions"/> value is incorrect.</exception>
		public object OpenObject(string admHost, string adsPathArg, string usernameArg, string passwordArg, int authOptions)
		{
			NetworkCredential credential = NetworkCredentialHelper.CreateNormalizedCredential(usernameArg, passwordArg);
			// The options are normalized before activation, so an invalid combination throws
			// ArgumentException before any connection is made.
			authOptions = NormalizeCheckAuthenticationOptions(authOptions);
			return AdmActivator.CreateInstance(admHost, adsPathArg, credential, authOptions);
		}

		#endregion

		#region  COM Registration

		/// <summary>
		/// The method is called to add registry entries to the system registry.
		/// </summary>
		/// <param name="type">The registered type.</param>
		[System.Runtime.InteropServices.ComRegisterFunction]
		static void DllRegisterServer(Type type)
		{
			// ADs namespace is used to resolve Adaxes objects in ADsOpenObject function (left for compatibility)
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(
				@"SOFTWARE\Microsoft\ADs\Providers\Adaxes"))
			{
				// The default value maps the provider key to the namespace ProgID.
				key.SetValue(null, namespaceProgId);
			}

			// ProgID to Namespace CLSID
			string subKey = namespaceProgId + @"\CLSID";
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(subKey))
			{
				// The ProgID's CLSID default value points back at this type's GUID.
				key.SetValue(null, ComRegistrationHelper.GetGuidOf(type));
			}

			ComRegistrationHelper.RegisterTypeLibrary(type);
		}

		/// <summary>
		/// The method is called to remove registry entries from the system registry.
		/// </summary>
		/// <param name="type">The registered type.</param>
		[System.Runtime.InteropServices.ComUnregisterFunction]
		static void DllUnregisterServer(Type type)
		{
			// ADs namespace is used to resolve Adaxes objects in ADsOpenObject function (left for compatibility)
			try
			{
				// ArgumentException is raised when the key is absent, and access errors are
				// swallowed. This lets unregistration carry on to the ProgID removal.
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(
					@"SOFTWARE\Microsoft\ADs\Providers\Adaxes");
			}
			catch (ArgumentException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}

			// Remove ProgID to Namespace CLSID mapping
			try
			{
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(namespaceProgId);
			}
			catch (ArgumentException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		/// <summary>See <see cref="ADS_AUTHENTICATION_ENUM"/>.</summary>
		/// <param name="authOptions">Authentication options.</param>
		/// <returns>Normalized authentication options.</returns>
		internal static int NormalizeCheckAuthenticationOptions(int authOptions)
		{
			// Adaxes uses ADSI. Implicitly secure authentication is used for all
			// ADS_AUTHENTICATION_ENUM combinations except ADS_NO_AUTHENTICATION.

			ADS_AUTHENTICATION_ENUM options = (ADS_AUTHENTICATION_ENUM)authOptions;

			// Reject secure authentication combined with no authentication before any flags are
			// rewritten, so the conflict can't be hidden by later masking.
			if ((options & ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION) != 0
				&& (options & ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION) != 0)
				throw new ArgumentException(Strings.ErrorSecureAuthWithNoAuth, "authOptions");

			// ADS_USE_ENCRYPTION is turned into ADS_USE_SEALING. The next step then adds signing
			// as well. For example, a caller that passes only ADS_USE_ENCRYPTION ends with sealing
			// and signing and no secure bit, so the check below throws.
			if ((options & ADS_AUTHENTICATION_ENUM.ADS_USE_ENCRYPTION) != 0)
			{
				// Reset ADS_USE_ENCRYPTION
				options &= ~ADS_AUTHENTICATION_ENUM.ADS_USE_ENCRYPTION;
				// Set ADS_USE_SEALING flag
				options |= ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING;
				// The following validation never throws an exception here, since
				// ADS_USE_ENCRYPTION has just been reset. It's left to reflect .NET ADSI behavior.
				if ((options & ADS_AUTHENTICATION_ENUM.ADS_USE_ENCRYPTION) != 0
					&& (options & (ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING | ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING)) != 0)
					throw new ArgumentException(Strings.ErrorSslCantBeUsedWithSignAndSeal, "authOptions");
			}

			// Sealing always implies signing. Because of this, the check below covers both sealing
			// and signing through the signing bit alone.
			if ((options & ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING) != 0)
				// Set ADS_USE_SIGNING flag
				options |= ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING;

			// Signing or sealing needs ADS_SECURE_AUTHENTICATION. This holds whether the caller
			// asked for it directly or it came from the rewrites above.
			if ((options & ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING) != 0
				&& (options & ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION) == 0)
				throw new ArgumentException(Strings.ErrorSingAndSealWithoutSecureAuthentication, "authOptions");

			// Following is not implemented and simply reset
			// Credentials prompt
			options &= ~ADS_AUTHENTICATION_ENUM.ADS_PROMPT_CREDENTIALS;
			// Read-only server
			options &= ~ADS_AUTHENTICATION_ENUM.ADS_READONLY_SERVER;
			// Server Binding
			options &= ~ADS_AUTHENTICATION_ENUM.ADS_SERVER_BIND;

			// Other bits are not used
			options &= ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION
				|ADS_AUTHENTICATION_ENUM.ADS_USE_ENCRYPTION
				|ADS_AUTHENTICATION_ENUM.ADS_READONLY_SERVER
				|ADS_AUTHENTICATION_ENUM.ADS_PROMPT_CREDENTIALS
				|ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION
				|ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND
				|ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING
				|ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING
				|ADS_AUTHENTICATION_ENUM.ADS_USE_DELEGATION;

			return (int)options;
		}
		#endregion

		private void SetCleanupOnShutdown()
		{
			try
			{
				IAdaxesService service = GetLocalAdaxesService();
				IADs root = BindToBackendRootDse(service);
				root.Put("adm-CleanUpOnShutdown", cleanupOnShutdown.Value);
				root.SetInfo();
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// Only ERROR_DS_UNAVAILABLE is translated into the "service not started" message.
				// Every other COM error is rethrown unchanged.
				if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsUnavailable))
					throw new DirectoryComException(
						AdsiStrings.ErrorServiceIsNotStarted,
						ex.ErrorCode,
						ex.InnerException);
				else
					throw;
			}
		}

		private void SetResetSecureStorage(bool value)
		{
			// When a credential was given, the secret is written while impersonating it with an
			// interactive logon. Any failure is reported as ERROR_DS_UNWILLING_TO_PERFORM carrying
			// the original message.
			if (!value)
				return;
			if (credential != null)
			{
				try
				{
					Impersonator.Instance.RunImpersonated(
						credential,
						LOGON32_LOGON.LOGON32_LOGON_INTERACTIVE,
						LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT,
						true,
						SetResetSecureStorageCore);
				}
				catch (Exception ex)
				{
					throw new DirectoryComException(ex.Message, ComHresult.FromWin32(ErrorDsUnwillingToPerform), ex.InnerException);
				}
			}
			else
			{
				// Without a credential, the secret is written under the current identity.
				SetResetSecureStorageCore();
			}
		}

		private void SetResetSecureStorageCore()
		{
			SecretsStorage.SetSecret("ResetSecureStorage", Encoding.ASCII.GetBytes("ResetSecureStorage"), false);
		}

		/// <summary>
		/// The local service is always reached through "localhost", whatever credential this object
		/// holds.
		/// </summary>
		private static IAdaxesService GetLocalAdaxesService()
		{
			// Adaxes service should typically run under Local System user 
			// and be accessible from the same server with other credentials.
			return AdmService.CreateInstanceFromHostname("localhost");
		}

		private IADs BindToBackendRootDse(IAdaxesService service)
		{
			// The service must be resolved first, because its backend supplies the host and port.
			if (service == null)
				throw new ArgumentNullException("service");
			string serverName = service.Backend.DnsHostName;

			// Only port number is supported, not port number specified in DNS name
			if (service.Backend.PortNumber != LdapDefaultPort)
				serverName += ":" + service.Backend.PortNumber.ToString(
					System.Globalization.CultureInfo.InvariantCulture);

			// Specified credentials are used for binding
			string rootDseAdsPath = new AdsPath(serverName, "RootDSE").ToString();
			string username = null;
			string password = null;
			// Without a stored credential, the user name and password are passed as null.
			if (credential != null)
			{
				username = NetworkCredentialHelper.ExtractUserName(credential);
				password = credential.Password;
			}
			// The authentication flags are 0 here. They do not go through
			// NormalizeCheckAuthenticationOptions.
			return (IADs)service.OpenObject(rootDseAdsPath, username, password, 0);
		}
	}
}
