/*
 * Wraps an Adaxes directory object (IAdmTop) behind IAdmTopWrapper and IAdmSmsOpsWrapper, casting
 * it to various ADSI and Adaxes COM interfaces to read properties, search, create, copy, move and
 * send SMS. Property reads check the object's ADSI property cache first and only call GetInfoEx
 * (synchronously or through Begin/End) when the value is absent, then read the cache again. Writes
 * only change the cache through Put. Asynchronous operations go through ExecuteTaskSafe, which
 * turns failures into an OperationResult and refreshes the object's DN. The wrapped object and the
 * context, which supplies logging, conversion, schema and factories, are shared by every member.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using JetBrains.Annotations;


using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public partial class AdmTopWrapper : IAdmTopWrapper, IAdmSmsOpsWrapper
	{
		public const string AdmTopTypeMetadataKey = "AdmObjectType";

		/// <summary>
		/// HResult that the cache readers treat as "property not in the cache". They return null or
		/// an empty array for it instead of failing.
		/// </summary>
		private const int PropertyNotFoundHResult = unchecked((int)0x8000500D);

		private IAdmTop admTop;
		private AdmTopWrapperContext context;
		/// <summary>
		/// Both arguments are required and are kept for the wrapper's lifetime. Every member
		/// reaches the COM object through admTop.
		/// </summary>
		public AdmTopWrapper(IAdmTop admTop, AdmTopWrapperContext context)
		{
			if (admTop == null)
			{
				throw new ArgumentNullException("admTop");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			this.admTop = admTop;
			this.context = context;
		}
		public string Class
		{
			get { return ((IADs)admTop).Class; }
		}
		public Rdn Name
		{
			get { return new Rdn(((IADs)admTop).Name); }
		}
		public bool IsBackendObject
		{
			// True when the server part of the object's ADsPath matches the service's backend
			// server, compared ordinally and ignoring case.
			get
			{
				var adsPath = new AdsPath(((IADs)admTop).ADsPath);
				return StringComparer.OrdinalIgnoreCase.Equals(Context.Service.BackendServer, adsPath.Server);
			}
		}

		/// <summary>
		/// Sets SearchScope on the wrapped object itself, so the scope stays in effect for later
		/// searches until FindChildObject or FindSelf sets it again.
		/// </summary>
		public IDirectorySearcher FindChildObject(bool deep)
		{
			var iAdmTop = (IAdmDirectorySearcher2)this.admTop;
			iAdmTop.SearchScope = deep ? ADS_SCOPEENUM.ADS_SCOPE_SUBTREE : ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
			return this.context.SearcherFactory(iAdmTop);
		}

		/// <summary>
		/// Base scope makes the searcher return only this object.
		/// </summary>
		public IDirectorySearcher FindSelf()
		{
			var iAdmTop = (IAdmDirectorySearcher2)this.admTop;
			iAdmTop.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
			return this.context.SearcherFactory(iAdmTop);
		}

		/// <summary>
		/// Loads every property the parameters ask for into a single snapshot. Any failure is
		/// traced and rethrown in the form AdsiConvert.NormalizeException gives it. The factory
		/// then builds the result from that snapshot.
		/// </summary>
		public DirectoryObject ToDirectoryObject(
			CreateDirectoryObjectParameters createObjectParams)
		{
			if (createObjectParams == null)
			{
				throw new ArgumentNullException("createObjectParams");
			}

			var propertiesToFetch = createObjectParams
				.BuildAllPropertiesToFetch().ToArray();
			this.Context.Logger.Trace("Enter {0}", "AdmTopWrapper.ToDirectoryObject");
			IAdmObjectSnapshot admObjectSnapshot;
			try
			{
				admObjectSnapshot = this.AdmTop.GetSnapshot(propertiesToFetch);
				this.Context.Logger.Trace("Exit {0}", "AdmTopWrapper.ToDirectoryObject");
			}
			catch (Exception ex)
			{
				this.Context.Logger.Trace("Exit {0}. Exception {1}", "AdmTopWrapper.ToDirectoryObject", ex);
				throw this.Context.AdsiConvert.NormalizeException(ex);
			}

			return Context.DirectoryObjectFactory.CreateObject(
				admObjectSnapshot, createObjectParams);
		}
		/// <summary>
		/// Does the same as ToDirectoryObject, but the snapshot is fetched asynchronously.
		/// </summary>
		public async Task<DirectoryObject> ToDirectoryObjectAsync(CreateDirectoryObjectParameters createObjectParams)
		{
			var propertiesToFetch = createObjectParams
				.BuildAllPropertiesToFetch().ToArray();

			this.Context.Logger.Trace("Enter {0}", "AdmTopWrapper.ToDirectoryObject");

			IAdmObjectSnapshot admObjectSnapshot;
			try
			{
				admObjectSnapshot = await this.AdmTop.GetSnapshotAsync(propertiesToFetch);
				this.Context.Logger.Trace("Exit {0}", "AdmTopWrapper.ToDirectoryObject");
			}
			catch (Exception ex)
			{
				this.Context.Logger.Trace("Exit {0}. Exception {1}", "AdmTopWrapper.ToDirectoryObject", ex);
				throw this.Context.AdsiConvert.NormalizeException(ex);
			}

			return Context.DirectoryObjectFactory.CreateObject(
				admObjectSnapshot, createObjectParams);
		}

		public Task<object[]> GetPropertyValuesAsync(string propertyName)
		{
			return GetPropertyValuesAsync(propertyName, true);
		}

		/// <summary>
		/// Checks the cache first. On a miss it loads only this property, then reads the cache
		/// again, so the result is still null when the object has no value.
		/// </summary>
		public async Task<object[]> GetPropertyValuesAsync(string propertyName, bool convertValues)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			var values = this.GetCachedPropertyValues(propertyName, convertValues);
			if (values != null)
			{
				return values;
			}

			await this.GetInfoAsync(new[] { propertyName });

			return this.GetCachedPropertyValues(propertyName, convertValues);
		}

		/// <summary>
		/// Reads a multi-valued attribute in LDAP ranged chunks of the form "name;range=low-high".
		/// The first pass asks for 0-999 and the next for 1000-1999. A chunk of 999 or fewer values
		/// counts as the last one, because a full chunk holds 1000. Returns null when nothing was
		/// collected.
		/// </summary>
		public async Task<object[]> GetAllPropertyValuesAsync(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			var result = new System.Collections.Generic.List<object>();
			uint lowRange = 0, maxChunkLength = 999;
			for (uint highRange = lowRange + maxChunkLength; ;
				lowRange = highRange + 1, highRange = lowRange + maxChunkLength)
			{
				var keyName = propertyName + ";range=" + lowRange + "-" + highRange;
				try
				{
					await this.GetInfoAsync(new[] { keyName });
				}
				catch (COMException ex) when (ex.ErrorCode == ComHresult.FromWin32(0x2020)/*0x80072020*/)
				{
					break;
				}
				// Reads the cache under the plain property name, not the ranged key. A null result
				// also stops the loop.
				var chunk = this.GetCachedPropertyValues(propertyName, true);
				if (chunk == null)
				{
					break;
				}
				foreach (var item in chunk)
				{
					result.Add(item);
				}
				if (chunk.Length <= maxChunkLength)
				{
					break;
				}
			}

			// The result is already complete, so Task.FromResult only wraps it.
			return await Task.FromResult(result.Count == 0 ? null : result.ToArray());
		}

		public object[] GetPropertyValues(string propertyName)
		{
			return GetPropertyValues(propertyName, true);
		}

		/// <summary>
		/// Synchronous form of GetPropertyValuesAsync. Only COMException from GetInfoEx is
		/// normalized.
		/// </summary>
		public object[] GetPropertyValues(string propertyName, bool convertValues)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			var values = this.GetCachedPropertyValues(propertyName, convertValues);
			if (values != null)
			{
				return values;
			}

			try
			{
				this.AdmTop.GetInfoEx(new object[] { propertyName }, 0);
			}
			catch (COMException ex)
			{
				throw this.Context.AdsiConvert.NormalizeException(ex);
			}

			return this.GetCachedPropertyValues(propertyName, convertValues);
		}

		/// <summary>
		/// Synchronous copy of the ranged loop in GetAllPropertyValuesAsync, with the same chunk
		/// bounds and stop conditions.
		/// </summary>
		public object[] GetAllPropertyValues(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			var result = new System.Collections.Generic.List<object>();
			uint lowRange = 0, maxChunkLength = 999;
			for (uint highRange = lowRange + maxChunkLength; ;
				lowRange = highRange + 1, highRange = lowRange + maxChunkLength)
			{
				var keyName = propertyName + ";range=" + lowRange + "-" + highRange;
				try
				{
					this.AdmTop.GetInfoEx(new[] { keyName }, 0);
				}
				catch (COMException ex) when (ex.ErrorCode == ComHresult.FromWin32(0x2020)/*0x80072020*/)
				{
					break;
				}
				var chunk = this.GetCachedPropertyValues(propertyName, true);
				if (chunk == null)
				{
					break;
				}
				foreach (var item in chunk)
				{
					result.Add(item);
				}
				if (chunk.Length <= maxChunkLength)
				{
					break;
				}
			}

			if (result.Count != 0)
			{
				return result.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Loads all the names in one GetInfoEx call. Each name gets its own entry, and a missing
		/// value becomes an empty array rather than null.
		/// </summary>
		public async Task<DirectoryPropertyCollection> GetPropertiesAsync(string[] propertyNames)
		{
			var properties = new DirectoryPropertyCollection();

			await this.GetInfoAsync(propertyNames);
			foreach (var name in propertyNames)
			{
				properties.Add(name, this.GetCachedPropertyValues(name, true) ?? new object[0]);
			}

			return properties;
		}

		/// <summary>
		/// Lists only what is already in the property cache, walking it by index. No directory
		/// request is made.
		/// </summary>
		public string[] GetAllCachedPropertyNames()
		{
			System.Collections.Generic.IList<string> result = new System.Collections.Generic.List<string>();

			var propertyList = (IADsPropertyList)this.AdmTop;
			var cnt = propertyList.PropertyCount;
			for (var i = 0; i < cnt; ++i)
			{
				var propertyEntry = (IADsPropertyEntry)propertyList.Item(i);
				result.Add(propertyEntry.Name);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Applies each modification to the cache in collection order. A null item makes
		/// PutModification throw, and the items before it stay applied.
		/// </summary>
		public void PutModifications(
			System.Collections.Generic.ICollection<DirectoryPropertyModification> modifications)
		{
			foreach (var modification in modifications)
			{
				this.PutModification(modification);
			}
		}

		/// <summary>
		/// Reads the permissions synchronously and returns an already completed task. Restorable
		/// types are filled only when the object implements IAdmAllowedOperationsInfo2, and
		/// Exchange operations only when it implements the Exchange interface. Only COMException is
		/// normalized.
		/// </summary>
		public Task<DirectoryObjectAllowedOperations> GetAllowedOperations()
		{
			var info = (IAdmAllowedOperationsInfo)this.admTop;

			try
			{
				var result = new DirectoryObjectAllowedOperations();
				result.CanBeMoved = info.CanBeMoved;
				result.CanBeRenamed = info.CanBeRenamed;
				result.CanBeDeletedAsLeaf = info.CanBeDeleted(false);
				result.CanBeDeletedAsSubtree = info.CanBeDeleted(true);
				if (info is IAdmAllowedOperationsInfo2 info2)
				{
					result.ObjectTypesAllowedToRestore = (string[])info2.ObjectTypesAllowedToRestore;
				}
				result.ObjectTypesAllowedToCreate = (string[])info.ObjectTypesAllowedToCreate;
				result.PropertiesAllowedToModify = (string[])info.PropertiesAllowedToModify;

				// Extended rights arrive as strings, and each one is parsed into a Guid at the
				// same index.
				var grantedExtendedRightsRaw = (string[])info.GrantedExtendedRights;
				var countExtendedRights = grantedExtendedRightsRaw.Length;
				result.GrantedExtendedRights = new System.Guid[countExtendedRights];
				// The loop body is empty. The assignment happens in the iterator part, before i is
				// incremented.
				for (var i = 0; i < countExtendedRights;
					result.GrantedExtendedRights[i] = new System.Guid(grantedExtendedRightsRaw[i]), ++i) ;

				if (info is IAdmExchangeAllowedOperationsInfo exchangeInfo)
				{
					result.ExchangeAllowedOperations = exchangeInfo.GetAllowedExchangeOperations();
				}

				return Task.FromResult(result);
			}
			catch (COMException e)
			{
				throw this.context.AdsiConvert.NormalizeException(e);
			}
		}
		/// <summary>
		/// Builds the child RDN from the naming attribute that the schema gives for objectType,
		/// together with objectName. IADsContainer.Create only makes the object in the cache, so it
		/// has to be committed before it exists in the directory.
		/// </summary>
		public IAdmTopWrapper CreateChild(string objectName, string objectType)
		{
			Utils.ExceptionHelper.ThrowIfNullOrEmpty(objectName, "objectName");
			Utils.ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

			var childRdn = new Rdn(
				this.Context.SchemaUtils.GetObjectClassRdnType(this.context.Schema, objectType), objectName)
				.ToString();
			var newObj = (IAdmTop)((IADsContainer)this.admTop).Create(objectType, childRdn);
			return this.Context.AdmTopWrapperFactory.CreateWrapper(newObj, this.Context);
		}

		/// <summary>
		/// Passing null as the new name to CopyHere.
		/// </summary>
		public IAdmTopWrapper CopyHere(string sourcePath)
		{
			Utils.ExceptionHelper.ThrowIfNullOrEmpty(sourcePath, "sourcePath");

			var copyObj = (IAdmTop)((IADsContainer)this.AdmTop)
				.CopyHere(sourcePath, null); // should be the same as new object name
			return this.Context.AdmTopWrapperFactory.CreateWrapper(copyObj, this.Context);
		}

		/// <summary>
		/// The move runs through ExecuteTaskSafe, so failures come back inside the OperationResult.
		/// ActualObjectDN is then overwritten with the path the service reported, or with the
		/// moving object's current DN when that path is blank.
		/// </summary>
		public async Task<OperationResult> MoveHereAsync(IAdmTopWrapper movingObject)
		{
			var parentObject = (IADsContainer)this.admTop;
			var moveHereOperation = new MoveHereOperation(parentObject, movingObject, this.context);

			var callResult = await this
				.ExecuteTaskSafe(moveHereOperation.GetMoveObjectDelegate(), "AdmTopWrapper.MoveHereAsync")
					.ConfigureAwait(false);

			callResult.ActualObjectDN = moveHereOperation.MovedObjectPath.IsNullOrWhiteSpace()
				? movingObject.GetObjectDN() : moveHereOperation.MovedObjectPath;

			return await Task.FromResult(callResult);
		}

		public Task<OperationResult> SetInfoAsync()
		{
			return SetInfoAsync(null);
		}

		public IAdmTop GetWrappedObject()
		{
			return this.admTop;
		}

		/// <summary>
		/// Turns the object's ADsPath into display text using AdsiConvert.
		/// </summary>
		public string GetDisplayName()
		{
			return this.Context.AdsiConvert.ToDisplayName(new AdsPath(((IADs)admTop).ADsPath));
		}

		/// <summary>
		/// Returns a DN only for LDAP paths. Any other path type gives an empty string.
		/// </summary>
		public string GetObjectDN()
		{
			var path = new AdsPath(((IADs)admTop).ADsPath);
			if (path.PathType == AdsPathType.LDAP)
			{
				return path.DN;
			}
			return string.Empty;
		}

		/// <summary>
		/// Falls back to zero flags when the attribute has no value. Otherwise the first value is
		/// cast directly, so it has to be convertible to NtdsSystemFlags.
		/// </summary>
		public async Task<NtdsSystemFlags> GetSystemFlags()
		{
			var systemFlagsParsed = (NtdsSystemFlags)0;
			var systemFlags = await this.GetPropertyValuesAsync("systemFlags");
			if (systemFlags != null)
			{
				systemFlagsParsed = (NtdsSystemFlags)systemFlags[0];
			}
			return systemFlagsParsed;
		}

		[CanBeNull]
		public async Task<object> TryGetExchangeCapacity()
		{
			var exchangeRecipient = this as IExchangeRecipient;
			var ops = exchangeRecipient?.GetRecipientOperations();
			if(ops != null && (ops.MailboxType == ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_MAILBOX_ROOM
				|| ops.MailboxType == ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_MAILBOX_EQUIPMENT))
			{
				if (ops.RecipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_REMOTE_MAILBOX)
				{
					try
					{
						var remoteParameters = ((ExchangeResourceMailboxParameters)await ops.GetMailParametersAsync());
						if(remoteParameters.ResourceCapacity >= 0)
							return remoteParameters.ResourceCapacity;
					}
					catch (COMException e)
					{
						throw this.context.AdsiConvert.NormalizeException(e);
					}
				}
			}
			return null;
		}

		public string MobileNumberPropertyName
		{
			get { return ((IAdmSmsOps)this.admTop).MobileNumberPropertyName; }
		}

		/// <summary>
		/// A mobile number that fails validation comes back as a failed OperationResult instead of
		/// an exception. The send itself runs as a delegate wrapped by Task.Factory.FromAsync with
		/// the false flag, and ExecuteTaskSafe turns its outcome into a result.
		/// </summary>
		public Task<OperationResult> SendSmsAsync(string smsText)
		{
			var iAdmTop = ((IAdmSmsOps)this.admTop);

			try
			{
				iAdmTop.EnsureMobileNumberSpecified();
			}
			catch(Exception e)
			{
				return Task.FromResult(new OperationResult(e));
			}
			
			var send = new Action<string, bool>(iAdmTop.SendSms);
			return this.ExecuteTaskSafe(
				Task.Factory.FromAsync(send.BeginInvoke, send.EndInvoke, smsText, false, null),
				"IAdmSmsOps.SendSms");
		}

		public bool IsSmsSettingsConfigured()
		{
			return ((IAdmSmsOps)this.admTop).IsSmsSettingsConfigured();
		}

		/// <summary>
		/// Reuses the validation in EnsureMobileNumberSpecified. The exception message becomes the
		/// error, and an empty string means valid.
		/// </summary>
		public string GetMobileNumberValidationError()
		{
			var iAdmTop = (IAdmSmsOps)this.admTop;
			try
			{
				iAdmTop.EnsureMobileNumberSpecified();
			}
			catch(Exception e)
			{
				return e.Message;
			}
			return "";
		}

		public int GetMessageMaxLength()
		{
			return ((IAdmSmsOps3)this.admTop).GetMessageMaxLength();
		}

		protected IAdmTop AdmTop
		{
			get { return this.admTop; }
		}

		protected AdmTopWrapperContext Context
		{
			get { return this.context; }
		}

		/// <summary>
		/// Adapts the Begin/End GetInfoEx pair into a Task, with 0 as the reserved argument. Its
		/// exceptions are not normalized here.
		/// </summary>
		protected async Task GetInfoAsync(string[] propertyNames)
		{
			await Task.Factory.FromAsync(new Func<object[], int, AsyncCallback, object, IAsyncResult>(admTop.BeginGetInfoEx),
				admTop.EndGetInfoEx, propertyNames, 0, null);
		}

		/// <summary>
		/// Converts the values into ADSI form for the property's type and stores them with Put,
		/// which only changes the cache. The item mask is set only when the modification carries
		/// one.
		/// </summary>
		protected virtual void PutModification(DirectoryPropertyModification modification)
		{
			if (modification == null)
			{
				throw new ArgumentNullException("modification");
			}

			var adsiValues = this.Context.AdsiConvert.PropertyValueConverter.ToAdsiValues(
				modification.PropertyName, modification.PropertyType, modification.Values);
			((IADs)this.admTop).Put(modification.PropertyName, adsiValues);
			if (modification.Mask.HasValue)
			{
				((IAdmPropertyList)this.admTop).PutPropertyItemMask(modification.PropertyName, modification.Mask.Value);
			}
		}

		/// <summary>
		/// Awaits the task and never rethrows its failure. Both outcomes are traced, the object's
		/// DN is refreshed, and the result is built from the last-operation info, with the
		/// normalized error as well on failure. Only a null task throws.
		/// </summary>
		protected internal async Task<OperationResult> ExecuteTaskSafe(Task task, string operationName)
		{
			if (task == null)
			{
				throw new ArgumentNullException("task");
			}

			this.Context.Logger.Trace("Enter {0}", operationName);
			var lastOperationOps = this.admTop as IAdmLastOperationOps;
			try
			{
				await task.ConfigureAwait(false);
				this.Context.Logger.Trace("Exit {0}", operationName);
				var actualObjectDN = this.GetActualObjectDN();
				return this.Context.AdsiConvert.CreateLastOperationResult(lastOperationOps, null, actualObjectDN);
			}
			catch (Exception ex)
			{
				this.Context.Logger.Trace("Exit {0}. Exception {1}", operationName, ex);
				var error = this.Context.AdsiConvert.NormalizeException(ex);
				var actualObjectDN = this.GetActualObjectDN();
				return this.Context.AdsiConvert.CreateLastOperationResult(lastOperationOps, error, actualObjectDN);
			}
		}

		/// <summary>
		/// Unlike GetCachedPropertyValues, this does no value conversion and rethrows other COM
		/// errors without normalizing them. A missing property gives an empty array.
		/// </summary>
		protected T[] GetPropertyValuesFromCache<T>(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			var propertyList = (IAdmPropertyList)this.admTop;
			try
			{
				return AdsPropertyEntry.ExtractRawValues<T>(
					(IADsPropertyEntry)((IADsPropertyList)propertyList).Item(propertyName), false);
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != PropertyNotFoundHResult)
				{
					throw;
				}
				return new T[0];
			}
		}

		/// <summary>
		/// Returns default(T) when the property is absent, otherwise its first value.
		/// </summary>
		protected T GetPropertyValueFromCache<T>(string propertyName)
		{
			var values = this.GetPropertyValuesFromCache<T>(propertyName);
			if (values.Length == 0)
			{
				return default(T);
			}
			return values[0];
		}

		/// <summary>
		/// Refreshing the path is best effort, and a failure is only traced. LDAP paths give the
		/// DN, virtual and well-known paths give an empty string, and any other type gives null.
		/// </summary>
		private string GetActualObjectDN()
		{
			try
			{
				this.Context.Logger.Trace("Enter {0}", "AdmTop.UpdateAdsPath");
				this.AdmTop.UpdateAdsPath();
				this.Context.Logger.Trace("Exit {0}", "AdmTop.UpdateAdsPath");
			}
			catch (Exception ex)
			{
				this.Context.Logger.Trace("Exit {0}. Exception {1}", "AdmTop.UpdateAdsPath", ex);
			}

			var path = new AdsPath(((IADs)this.AdmTop).ADsPath);
			if (path.PathType == AdsPathType.LDAP)
			{
				return path.DN;
			}
			if (path.PathType == AdsPathType.Virtual || path.PathType == AdsPathType.WellKnown)
			{
				return string.Empty;
			}
			return null;
		}

		/// <summary>
		/// Both a missing property and an empty value list give null, so callers treat them the
		/// same way. Other COM errors are normalized and thrown.
		/// </summary>
		private object[] GetCachedPropertyValues(string propertyName, bool convertValues = true)
		{
			try
			{
				var propertyEntry = (IADsPropertyEntry)((IADsPropertyList)this.AdmTop).Item(propertyName);
				var values = AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, false);
				if (values == null || values.Length == 0)
				{
					return null;
				}
				if (convertValues)
				{
					return this.Context.AdsiConvert.PropertyValueConverter.FromAdsiValues(
						propertyName, propertyEntry.ADsType, values);
				}
				return values;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != PropertyNotFoundHResult)
				{
					throw this.Context.AdsiConvert.NormalizeException(ex);
				}
				return null;
			}
		}

		/// <summary>
		/// Holds the move arguments and records the path the service returns, so MoveHereAsync can
		/// read it after the task completes.
		/// </summary>
		private class MoveHereOperation
		{
			IADsContainer admContainer;
			IAdmTopWrapper movingObject;
			AdmTopWrapperContext context;

			string movedObjectPath;
			public MoveHereOperation(IADsContainer admContainer,
				IAdmTopWrapper movingObject, AdmTopWrapperContext context)
			{
				this.admContainer = admContainer;
				this.movingObject = movingObject;
				this.context = context;
			}


			/// <summary>
			/// Stores the returned path before handing it back, so MovedObjectPath is only set once
			/// the awaited move has finished.
			/// </summary>
			public async Task<string> GetMoveObjectDelegate()
			{
				this.movedObjectPath = await this.context.Service.MoveObjectAsyncInternal(movingObject, admContainer);

				return this.movedObjectPath;
			}

			public string MovedObjectPath
			{
				get { return movedObjectPath; }
			}

			/// <summary>
			/// Walks up from the target container's DN through each parent until no RDNs remain. It
			/// returns true when any level equals the moving object's DN, for example moving
			/// OU=A,DC=x under OU=B,OU=A,DC=x. Non-LDAP paths and parse or COM failures give false.
			/// </summary>
			private bool IsObjectBeingMovedToItSelf()
			{
				if (admContainer == null)
				{
					return false;
				}

				try
				{
					var parentPath = new AdsPath((admContainer as IADs).ADsPath);
					if (parentPath.PathType != AdsPathType.LDAP)
					{
						return false;
					}

					var parentPathDN = new DN(parentPath.DN);

					var movingObjectPath = new AdsPath(((IADs)movingObject.GetWrappedObject()).ADsPath);
					if (movingObjectPath.PathType != AdsPathType.LDAP)
					{
						return false;
					}

					var movingObjectDN = new DN(movingObjectPath.DN);

					// check if new parent is the movingObject itself or any child
					// of the moving object. 
					for (var dn = parentPathDN; dn.Rdns.Count > 0; dn = dn.Parent)
					{
						if (dn.Equals(movingObjectDN))
						{
							return true;
						}
					}

					return false;
				}
				catch (COMException)
				{
					return false;
				}
				catch (FormatException)
				{
					return false;
				}
				catch (ArgumentException)
				{
					return false;
				}
			}
			/// <summary>
			/// True only when the container's class appears, ignoring case, among the schema's
			/// possible superiors for the moving object's class. A null container or a COM failure
			/// gives false.
			/// </summary>
			private bool CanBeMovedToContainer()
			{
				if (admContainer == null)
				{
					return false;
				}

				try
				{
					var possibleSuperiors = (object[])((IADsClass)this.context.SchemaUtils.GetObjectClassByName(
						context.Schema, movingObject.Class)).PossibleSuperiors;
					var container = (IAdmTop)admContainer;
					foreach (var possibleSuperior in possibleSuperiors)
					{
						var className = possibleSuperior as string;
						if (className != null && StringComparer.OrdinalIgnoreCase.Equals(className, container.Class))
						{
							return true;
						}
					}
					return false;
				}
				catch (COMException)
				{
					return false;
				}
			}
		}

	}
}
