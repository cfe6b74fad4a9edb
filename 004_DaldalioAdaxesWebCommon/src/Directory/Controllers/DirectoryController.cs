namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using System;
	using System.Net;
	using System.Threading.Tasks;
	using System.Web.Http;
	using Adsi;
	using Configuration;
	using Configuration.Restrictors;
	using Core;
	using Interop;
	using Ldap;
	using Utils.Http;

	/// <summary>
	/// Represents the base controller for working with directory objects.
	/// </summary>
	public abstract class DirectoryController : ApiController
	{
		/// <summary>
		/// A DN whose leaf uses this attribute type denotes a placeholder child of the given class
		/// under an existing parent, not a real object.
		/// </summary>
		internal const string AdmAnyChildOfTypeAttributeName = "adm-AnyChildOfType";
		internal const string FakeChildName = "BADCODE6-C2FE-4CE5-89C3-EF071F8EF7A6";

		/// <summary>
		/// Win32 error code used to build the not-found message, so a blocked type reports the same
		/// as a missing object.
		/// </summary>
		private const int ErrorDsNoSuchObject = 8240;

		private readonly IAdmObjectProvider admObjectProvider;
		private readonly IConfigurationRestrictor configurationRestrictor;

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryController"/> class.
		/// </summary>
		/// <param name="admObjectProvider">The AdmObject provider to be used.</param>
		/// <param name="configurationRestrictor">The configuration restrictor.</param>
		/// <exception cref="System.ArgumentNullException">
		/// The <paramref name="admObjectProvider"/> is null.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// The <paramref name="configurationRestrictor"/> is null.
		/// </exception>
		protected DirectoryController(IAdmObjectProvider admObjectProvider,
			IConfigurationRestrictor configurationRestrictor)
		{
			if (admObjectProvider == null)
			{
				throw new ArgumentNullException("admObjectProvider");
			}

			if (configurationRestrictor == null)
			{
				throw new ArgumentNullException("configurationRestrictor");
			}

			this.admObjectProvider = admObjectProvider;
			this.configurationRestrictor = configurationRestrictor;
		}

		/// <summary>
		/// Gets the Adaxes AdmObject provider.
		/// </summary>
		protected IAdmObjectProvider AdmObjectProvider
		{
			get { return this.admObjectProvider; }
		}

		/// <summary>
		/// Gets the configuration restrictor.
		/// </summary>
		protected IConfigurationRestrictor ConfigurationRestrictor
		{
			get { return this.configurationRestrictor; }
		}

		/// <summary>
		/// Retrieves specified directory object.
		/// </summary>
		/// <param name="key">The directory object key.</param>
		/// <param name="fetchParametersData"></param>
		/// <param name="executionContext"></param>
		/// <returns>
		/// The directory object.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
		/// <exception cref="HttpResponseException">Thrown when the specified directory object does not exists.</exception>
		protected async Task<DirectoryObject> GetObject(DirectoryObjectKey key,
			DirectoryObjectFetchParametersClientData fetchParametersData, ExecutionContext executionContext)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			if (executionContext == null)
				throw new ArgumentNullException("executionContext");

			// Parameters are built before the lookup, so a null or partial Select still gives
			// valid defaults.
			var createObjectParams = BuildCreateDirectoryObjectParameters(fetchParametersData,
				executionContext.ActiveConfiguration);

			var admTop = await this.GetAdmTopWrapperAsync(key);
			return await admTop.ToDirectoryObjectAsync(createObjectParams);
		}

		/// <summary>
		/// Builds the create directory object parameters.
		/// </summary>
		/// <param name="clientData">The client fetch parameters.</param>
		/// <param name="activeConfiguration">The active configuration.</param>
		/// <returns>Create directory object parameters.</returns>
		protected CreateDirectoryObjectParameters BuildCreateDirectoryObjectParameters(
			DirectoryObjectFetchParametersClientData clientData, WebUIConfiguration activeConfiguration)
		{
			// Null properties leaves the property choice to the parameters class; with no client
			// data, no thumbnail is fetched.
			string[] propertiesToLoad = null;
			var thumbnailPhoto = FetchDirectoryObjectThumbnailMode.None;
			if (clientData != null)
			{
				if (clientData.Properties != null)
				{
					propertiesToLoad = clientData.Properties.ToArray();
				}

				thumbnailPhoto = clientData.ThumbnailPhoto;
			}

			return new CreateDirectoryObjectParameters(propertiesToLoad, thumbnailPhoto, activeConfiguration);
		}

		/// <summary>
		/// Gets the AdmTop wrapper.
		/// </summary>
		/// <param name="key">The directory object key.</param>
		/// <returns>The <see cref="IAdmTopWrapper"/> instance.</returns>
		/// <exception cref="HttpResponseException">Thrown when object type is not allowed by current configuration or the specified directory object does not exists.</exception>
		protected async Task<IAdmTopWrapper> GetAdmTopWrapperAsync(DirectoryObjectKey key)
		{
			return await GetAdmTopWrapperAsync(key, doNotThrowException: false,
				isUnboundChildAllowed: false);
		}

		/// <summary>
		/// Gets the AdmTop wrapper.
		/// </summary>
		/// <param name="key">The directory object key.</param>
		/// <param name="doNotThrowException">If set to <c>true</c> do not throw exception if object type is not allowed; otherwise <c>false</c>.</param>
		/// <param name="isUnboundChildAllowed">If set to <c>true</c> allow unbound child.</param>
		/// <returns>
		/// The <see cref="IAdmTopWrapper" /> instance.
		/// </returns>
		/// <exception cref="HttpResponseException">Thrown when object type is not allowed by current configuration or the specified directory object does not exists.</exception>
		protected async Task<IAdmTopWrapper> GetAdmTopWrapperAsync(DirectoryObjectKey key,
			bool doNotThrowException, bool isUnboundChildAllowed)
		{
			try
			{
				IAdmTopWrapper admTop = null;
				// The placeholder child is tried first; if the key is not such a DN, the normal
				// lookup runs.
				if (isUnboundChildAllowed)
				{
					admTop = await TryToCreateUnboundChild(key);
				}

				if (admTop == null)
				{
					admTop = await this.admObjectProvider.GetObjectAsync(key);
				}

				// Type restrictions also apply to placeholder children, checked on the class they
				// were created with.
				if (!EnshureObjectTypeIsAllowed(admTop, doNotThrowException))
				{
					return null;
				}

				return admTop;
			}
			catch (DirectoryObjectNotFoundException ex)
			{
				if (doNotThrowException)
				{
					return null;
				}

				throw new WebApiException(ex.Message, HttpStatusCode.NotFound);
			}
		}

		/// <summary>
		/// Determines whether the specified key is fake unbound child key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>
		/// 	<c>true</c> if the specified key is fake unbound child key; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
		protected bool IsFakeUnboundChildKey(DirectoryObjectKey key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			var dnKey = key as DNDirectoryObjectKey;
			if (dnKey == null)
				return false;

			// Matches the leaf type case-insensitively, the same way TryToCreateUnboundChild does.
			return StringComparer.OrdinalIgnoreCase.Equals(dnKey.DN.Leaf.Type, AdmAnyChildOfTypeAttributeName);
		}

		/// <summary>
		/// Tries to create the unbound child.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		private async Task<IAdmTopWrapper> TryToCreateUnboundChild(DirectoryObjectKey key)
		{
			var dnKey = key as DNDirectoryObjectKey;
			if (dnKey == null)
				return null;

			var leaf = dnKey.DN.Leaf;
			if (StringComparer.OrdinalIgnoreCase.Equals(leaf.Type, AdmAnyChildOfTypeAttributeName))
			{
				// The parent must exist; the child is created in memory under a fixed name with
				// the class taken from the leaf value.
				var admParent = await admObjectProvider.GetObjectAsync(new DNDirectoryObjectKey(dnKey.DN.Parent));
				return admParent.CreateChild(FakeChildName, leaf.Value);
			}

			return null;
		}

		/// <summary>
		/// Ensures that object type is readable and allowed by configuration restrictor.
		/// </summary>
		/// <param name="admTop">The adm top.</param>
		/// <param name="doNotThrowException">If set to <c>true</c> do not throw HttpResponseException.</param>
		/// <returns>Whether object type readable and allowed.</returns>
		private bool EnshureObjectTypeIsAllowed(IAdmTopWrapper admTop, bool doNotThrowException)
		{
			// Unreadable types are rejected, except plain containers under the configuration root,
			// so configuration browsing still works.
			if (!this.configurationRestrictor.IsObjectTypeReadable(admTop.Class))
			{
				if (string.Equals(admTop.Class, "container", StringComparison.OrdinalIgnoreCase))
				{
					DN objDn = new DN(admTop.GetObjectDN());
					DN cnDn = new DN(
						this.admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
					if (objDn.IsDescendantOf(cnDn))
					{
						return true;
					}
				}

				if (doNotThrowException)
				{
					return false;
				}

				// A disallowed type gives the same 404 message as a missing object.
				throw new WebApiException(
					ComExceptionBuilder.GetErrorMessage(
					ComHresult.FromWin32(ErrorDsNoSuchObject)), HttpStatusCode.NotFound);
			}

			return true;
		}

		/// <summary>
		/// Determines whether directory object is readable according configuration restrictor.
		/// </summary>
		/// <param name="directoryObject">The directory object.</param>
		/// <returns>
		/// 	<c>true</c> if the directory object is readable; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">Thrown when directoryObject is null.</exception>
		protected bool IsDirectoryObjectReadable(DirectoryObject directoryObject)
		{
			if (directoryObject == null)
				throw new ArgumentNullException("directoryObject");

			if (configurationRestrictor.IsObjectTypeReadable(directoryObject.ObjectType))
			{
				return true;
			}

			// Allow only configuration container to be readable
			return StringComparer.OrdinalIgnoreCase.Equals(directoryObject.ObjectType, "container")
				&& directoryObject is DirectoryConfigurationObject;
		}

		/// <summary>
		/// Ensures that value is not null.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="name">The value name.</param>
		/// <exception cref="HttpResponseException">Thrown when value is null.</exception>
		protected void EnsureThatNotNull(object value, string name)
		{
			if (value == null)
			{
				// Wraps the standard argument-null message in a 400 response.
				throw new WebApiException(new ArgumentNullException(name).Message, HttpStatusCode.BadRequest);
			}
		}
	}
}
