/*
 * Wraps a native directory object and exposes reading, writing, searching and deleting it through
 * IDirectoryObject. Reads go through the ADSI property cache: a value is taken from the cache if
 * present, otherwise GetInfo or GetInfoEx loads the named attributes into the cache and it is read
 * again. Large multi-valued attributes are fetched in ranged blocks of 1000. Writes only stage
 * values in the cache through Put and PutEx via PutModification, and nothing reaches the directory
 * until SetInfoAsync commits it. Native calls are traced on entry and exit and their exceptions
 * are converted by Context.AdsiConvert, or, for delete and commit, run through ExecuteTaskSafe to
 * produce an OperationResult.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
      /// <summary>
      /// A wrapper over the ADSI administrative object (<see cref="IAdmTop"/>
      /// native interface).
      /// </summary>
      [ServiceRegistration(typeof(IDirectoryObject), ComponentCloseType = typeof(DirectoryObject<IAdmTop>))]
      public class DirectoryObject<TAdaptee> : BaseAdmTopAdapter<TAdaptee>, IDirectoryObject
            where TAdaptee : class
      {
            /// <summary>
            /// Initializes a new instance of the <see cref="DirectoryObject{TAdaptee}"/> class.
            /// </summary>
            /// <param name="adaptee">The underlying <see cref="IAdmTop"/> object to wrap.</param>
            /// <param name="context">The context used for creating the wrapper.</param>
            public DirectoryObject(IAdmTop adaptee, AdmTopAdapterContext context)
                  : base(adaptee, context)
            {
            }

            /// <inheritdoc/>
            public string Class
            {
                  get 
                  { 
                        return AdapteeAsTop.Class;
                  }
            }

            /// <inheritdoc/>
            public Rdn Name
            {
                  get
                  {
                        return new Rdn(AdapteeAsTop.Name);
                  }
            }

            /// <inheritdoc/>
            public bool IsBackendObject
            {
                  get
                  {
                        // An object counts as a backend object when the server part of its ADsPath
                        // matches the service's backend server, ignoring case.
                        AdsPath path = new AdsPath(AdapteeAsTop.ADsPath);

                        return StringComparer.OrdinalIgnoreCase.Equals(Context.Service.BackendServer, path.Server);
                  }
            }

            /// <inheritdoc/>
            public string Description
            {
                  get 
                  {
                        // A missing description yields null, because GetPropertyValue returns the
                        // default when no values come back.
                        return GetPropertyValue<string>("description");
                  }

                  set
                  {
                        // The setter only stages the new value in the property cache. It takes
                        // effect after SetInfoAsync.
                        var modification = new DirectoryPropertyModificationDto("description", value);
                        PutModification(modification);
                  }
            }

            /// <inheritdoc/>
            public DirectoryType DirectoryType
            {
                  get
                  {
                        return AdapteeAsTop.DirectoryType;
                  }
            }

            /// <summary>
            /// Explicit implementations such as this one and GetObjectDN forward to the wrapper's
            /// existing members so the interface exposes them.
            /// </summary>
            T IDirectoryObject.As<T>()
            {
                  return this.As<T>();
            }

            /// <inheritdoc />
            public Task<OperationResult> DeleteAsync()
            {
                  var deleteOps = (IADsDeleteOps)Adaptee;
                  // LEAF (the object alone) is passed so the call runs through the logged ExecuteTaskSafe
                  // wrapper and reports its outcome as an OperationResult.
                  return ExecuteTaskSafe(() => deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF), 
                        "AdmTopWrapper.DeleteAsync");
            }

            string IDirectoryObject.GetObjectDN()
            {
                  return this.GetObjectDN();
            }

            /// <inheritdoc />
            public Guid GetObjectGuid()
            {
                  return AdapteeAsTop.GetObjectGuid();
            }

            /// <inheritdoc/>
            public long GetUsnNumber()
            {
                  // uSNChanged is stored as a large integer and is converted to a 64-bit number. A
                  // missing or empty value gives 0 rather than an exception.
                  IADsLargeInteger[] usn = GetPropertyValuesCore<IADsLargeInteger>("uSNChanged", false);
                  if (usn == null || usn.Length == 0)
                        return 0;

                  return AdsLargeInteger.ToInt64(usn[0]);
            }

            /// <inheritdoc />
            public NtdsSystemFlags GetSystemFlags()
            {
                  // When the attribute has no value, GetPropertyValue returns default, so the
                  // result is the flags value 0.
                  var systemFlags = GetPropertyValue<int>("systemFlags");
                  return (NtdsSystemFlags)systemFlags;
            }

            /// <inheritdoc/>
            public async Task<T> GetPropertyValueAsync<T>(string propertyName)
            {
                  T[] values = await GetPropertyValuesAsync<T>(propertyName);
                  // A null array means the property has no value, and the type's default is
                  // returned.
                  return values == null ? default : values[0];
            }

            /// <summary>
            /// Returns the value of the specified single-valued property of the object.
            /// </summary>
            /// <typeparam name="T">The type of the property value.</typeparam>
            /// <param name="propertyName">The name of the property.</param>
            /// <returns>The value of the property.</returns>
            public T GetPropertyValue<T>(string propertyName)
            {
                  T[] values = GetPropertyValues<T>(propertyName);
                  return values == null ? default : values[0];
            }

            /// <summary>
            /// Returns the values of the specified multi-valued property of the object.
            /// </summary>
            /// <typeparam name="T">The type of the property values.</typeparam>
            /// <param name="propertyName">The name of the property.</param>
            /// <returns>The array of values of the property.</returns>
            public async Task<T[]> GetPropertyValuesAsync<T>(string propertyName)
            {
                  propertyName.ThrowIfNullOrEmpty(nameof(propertyName));

                  // If the object is cached try the cached value first.
                  T[] values = GetCachedPropertyValues<T>(propertyName, true);
                  if (values != null)
                        return values;

                  await GetInfoAsync(new[] { propertyName });
                  return GetCachedPropertyValues<T>(propertyName, true);
            }

            /// <summary>
            /// Returns the values of the specified multi-valued property of the object.
            /// </summary>
            /// <typeparam name="T">The type of the property values.</typeparam>
            /// <param name="propertyName">The name of the property.</param>
            /// <returns>The array of values of the property.</returns>
            public T[] GetPropertyValues<T>(string propertyName)
            {
                  propertyName.ThrowIfNullOrEmpty(nameof(propertyName));

                  // Unlike the async version, this reads through GetPropertyValuesCore and does
                  // not try the cache explicitly first.
                  return GetPropertyValuesCore<T>(propertyName, true);
            }

            /// <inheritdoc/>
            public async Task<T[]> GetAllPropertyValuesAsync<T>(string propertyName)
            {
                  propertyName.ThrowIfNullOrEmpty(nameof(propertyName));

                  List<T> result = new List<T>();
                  uint lowRange = 0;
                  // Each block asks for 1000 values. For 2500 values the requests are range=0-999
                  // and 1000-1999, each returning 1000, then range=2000-2999, which returns 500
                  // and ends the loop with 2500 collected.
                  uint highRange = lowRange + 999;

                  // The next loop is based on knowledge of common Active Directory limits
                  // default values.
                  while (true)
                  {
                        string propertyNameWithRange = $"{propertyName};range={lowRange}-{highRange}";
                        try
                        {
                              await GetInfoAsync(new[] { propertyNameWithRange });
                        }
                        catch (COMException e)
                        {
                              // This particular COM error ends the loop and keeps the values
                              // already collected. Any other COM error propagates.
                              if (e.ErrorCode == ComHresult.FromWin32(8224))
                              {
                                    break;
                              }
                              throw;
                        }

                        // The ranged request fills the cache under the plain property name, so the
                        // block is read back without the range suffix.
                        T[] values = GetCachedPropertyValues<T>(propertyName, true);
                        if (values == null)
                        {
                              break;
                        }
                        foreach (T value in values)
                        {
                              result.Add(value);
                        }
                        // A block with fewer than 1000 values is the last one. A full block of
                        // exactly 1000 leads to one more request.
                        if (values.Length <= 999)
                        {
                              break;
                        }

                        lowRange = highRange + 1;
                        highRange = lowRange + 999;
                  }

                  // Wrapping the result in Task.FromResult and awaiting it returns the same value
                  // the synchronous version would.
                  return await Task.FromResult(result.Count == 0 ? null : result.ToArray());
            }

            /// <inheritdoc/>
            public T[] GetAllPropertyValues<T>(string propertyName)
            {
                  propertyName.ThrowIfNullOrEmpty(nameof(propertyName));

                  List<T> result = new List<T>();
                  uint lowRange = 0;
                  uint highRange = lowRange + 999;

                  // The next loop is based on knowledge of common Active Directory limits
                  // default values.
                  while (true)
                  {
                        string propertyNameWithRange = $"{propertyName};range={lowRange}-{highRange}";
                        try
                        {
                              AdapteeAsTop.GetInfoEx(new[] { propertyNameWithRange }, 0);
                        }
                        catch (COMException e)
                        {
                              if (e.ErrorCode == ComHresult.FromWin32(8224))
                              {
                                    break;
                              }
                              throw;
                        }

                        T[] values = GetCachedPropertyValues<T>(propertyName, true);
                        if (values == null)
                        {
                              break;
                        }
                        foreach (T value in values)
                        {
                              result.Add(value);
                        }
                        if (values.Length <= 999)
                        {
                              break;
                        }

                        lowRange = highRange + 1;
                        highRange = lowRange + 999;
                  }

                  return result.Count == 0 ? null : result.ToArray();
            }

            /// <inheritdoc/>
            public async Task<DirectoryPropertyCollection> GetPropertiesAsync(string[] propertyNames)
            {
                  if (propertyNames == null)
                        throw new ArgumentNullException(nameof(propertyNames));

                  DirectoryPropertyCollection properties = new DirectoryPropertyCollection();
                  // All requested attributes are loaded in a single call before any is read.
                  await GetInfoAsync(propertyNames);
                  foreach (string propertyName in propertyNames)
                  {
                        // We need it here because accessing local properties can cause
                        // exceptions if the property is empty.
                        var values = GetCachedPropertyValues<object>(propertyName, true);
                        // Properties without values are left out of the collection, so callers
                        // must treat an absent name as empty.
                        if (!values.IsNullOrEmpty())
                              properties.Add(propertyName, values);
                  }

                  return properties;
            }

            /// <inheritdoc />
            public DirectoryObjectDto ToDto(CreateDirectoryObjectDtoParameters createObjectParams)
            {
                  if (createObjectParams == null)
                        throw new ArgumentNullException(nameof(createObjectParams));

                  // The snapshot is requested for the full set of properties derived from the
                  // parameters, and the same parameters then tell DtoFactory how to build the DTO.
                  string[] propertiesToFetch = createObjectParams.BuildAllPropertiesToFetch();

                  Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmTop.GetSnapshot");
                  IAdmObjectSnapshot objectSnapshot;
                  try
                  {
                        objectSnapshot = AdapteeAsTop.GetSnapshot(propertiesToFetch);
                        Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmTop.GetSnapshot");
                  }
                  catch (Exception ex)
                  {
                        Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmTop.GetSnapshot", ex);
                        // Any failure in GetSnapshot is traced with the exception and rethrown in
                        // normalized form, not as the raw COM error.
                        throw Context.AdsiConvert.NormalizeException(ex);
                  }

                  return Context.DtoFactory.CreateObject(objectSnapshot, createObjectParams);
            }

            /// <inheritdoc />
            public Task<DirectoryObjectDto> ToDtoAsync(CreateDirectoryObjectDtoParameters createObjectParams)
            {
                  if (createObjectParams == null)
                        throw new ArgumentNullException(nameof(createObjectParams));

                  Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmTop.GetSnapshot");
                  IAdmObjectSnapshot objectSnapshot;
                  try
                  {
                        objectSnapshot = AdapteeAsTop.GetSnapshot(createObjectParams.BuildAllPropertiesToFetch());
                        Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmTop.GetSnapshot");
                  }
                  catch (Exception ex)
                  {
                        Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmTop.GetSnapshot", ex);
                        throw Context.AdsiConvert.NormalizeException(ex);
                  }

                  return Task.FromResult(Context.DtoFactory.CreateObject(objectSnapshot, createObjectParams));
            }

            /// <inheritdoc />
            public IDirectorySearcher FindChildObject(bool deep)
            {
                  // The scope is written onto the wrapped object itself, so it holds whatever the
                  // most recent FindChildObject or FindSelf call set. Each call sets it
                  // immediately before creating the searcher.
                  var searcher = (IAdmDirectorySearcher)Adaptee;
                  // true searches the whole subtree below this object, and false searches only its
                  // direct children.
                  searcher.SearchScope = deep ? ADS_SCOPEENUM.ADS_SCOPE_SUBTREE : ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;

                  return Context.SearcherCreator(searcher);
            }

            /// <inheritdoc />
            public IDirectorySearcher FindSelf()
            {
                  var searcher = (IAdmDirectorySearcher)Adaptee;
                  // Base scope limits the search to this object alone.
                  searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;

                  return Context.SearcherCreator(searcher);
            }

            /// <inheritdoc />
            public void PutModifications(ICollection<DirectoryPropertyModificationDto> modifications)
            {
                  if (modifications == null)
                        throw new ArgumentNullException(nameof(modifications));

                  // Modifications are applied in collection order, so a later entry for the same
                  // property acts on the cache as left by the earlier ones.
                  foreach (var modification in modifications)
                  {
                        PutModification(modification);
                  }
            }

            /// <inheritdoc />
            public Task<OperationResult> SetInfoAsync()
            {
                  // Passing null as the property list delegates to the protected overload, which
                  // passes it on to SetInfoEx.
                  return SetInfoAsync(null);
            }

            string IDirectoryObject.BuildDisplayName(bool includeParentPath)
            {
                  DN dn = new DN(GetObjectDN());
                  return Context.FormatUtils.ToDisplayString(dn, includeParentPath);
            }

            /// <inheritdoc />
            public Guid[] GetGroupMembershipToCopy(IDirectoryObject destination)
            {
                  ArgumentNullException.ThrowIfNull(destination);

                  Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmCopyObjectOps.GetGroupMembershipToCopy");
                  
                  try
                  {
                        // The destination must expose its native object through
                        // IRawAdapteeProvider<IAdmTop>, or the cast throws. Only COM errors from
                        // the native call are normalized below.
                        IAdmTop adaptee = ((IRawAdapteeProvider<IAdmTop>)destination).Adaptee;                  
                        Guid[] result = this.GetAdapteeAs<IAdmCopyObjectOps>().GetGroupMembershipToCopy(adaptee);

                        Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmCopyObjectOps.GetGroupMembershipToCopy");
                        return result;
                  }
                  catch (COMException ex)
                  {
                        Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmCopyObjectOps.GetGroupMembershipToCopy", ex);
                        throw Context.AdsiConvert.NormalizeException(ex);
                  }
            }

            /// <inheritdoc />
            public void SetNextOperationReason(OperationReasonInfo reason)
            {
                  ArgumentNullException.ThrowIfNull(reason);

                  // The reason is handed to the adaptee through INextOperationReason, and its COM
                  // errors are traced and normalized like the other native calls.
                  INextOperationReason obj = this.GetAdapteeAs<INextOperationReason>();
                  Context.Logger.Trace(LogStrings.EnterMethodTemplate, "INextOperationReason.SetReason");
                  try
                  {
                        obj.SetReason(reason);
                        Context.Logger.Trace(LogStrings.ExitMethodTemplate, "INextOperationReason.SetReason");
                  }
                  catch (COMException ex)
                  {
                        Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "INextOperationReason.SetReason", ex);
                        throw Context.AdsiConvert.NormalizeException(ex);
                  }
            }

            /// <summary>
            /// Updates local property cache with new values of the specified inner attributes of 
            /// the updated object.
            /// </summary>
            /// <param name="propertyNames">The array of attribute names.</param>
            /// <returns>An empty task.</returns>
            protected Task<OperationResult> SetInfoAsync(string[] propertyNames)
            {
                  // SetInfoEx commits the changes staged by PutModification. ExecuteTaskSafe
                  // reports the outcome as an OperationResult.
                  return ExecuteTaskSafe(() => AdapteeAsTop.SetInfoEx(propertyNames), "IAdmTop.SetInfoAsync");
            }

            /// <summary>
            /// Puts a modification to the attribute cache.
            /// </summary>
            /// <param name="modification">The modification to put.</param>
            protected void PutModification(DirectoryPropertyModificationDto modification)
            {
                  if (modification == null)
                        throw new ArgumentNullException(nameof(modification));

                  // values stays null when the modification carries no values, which a Replace
                  // passes to Put as it is.
                  object[] values = null;
                  if (modification.Values != null)
                  {
                        values = new object[modification.Values.Length];
                        for (int i = 0; i < modification.Values.Length; ++i)
                        {
                              // Make variable inside the loop, otherwise it doesn't work
                              int valueIndex = i;
                              // Each DTO value is converted to its native form. The lambda lets
                              // the converter fetch, only if it needs it, the existing value at
                              // the same index. Copying i into valueIndex gives each closure its
                              // own index, since i keeps changing while the loop runs.
                              values[i] = Context.PropertyValueConverter.FromDto(modification.Values[i], modification.PropertyType,
                                    () =>
                                    {
                                          object[] prevValues = GetPropertyValuesCore<object>(modification.PropertyName, false);
                                          // If a value with this index doesn't exist then it was added by this modification
                                          // and previous value doesn't exist.
                                          return (prevValues != null && valueIndex < prevValues.Length) ? prevValues[valueIndex] : null;
                                    });
                        }
                  }

                  if (modification.Operation == DirectoryPropertyOperationType.Replace)
                  {
                        // Replace goes through Put with the whole converted array, including a
                        // null one.
                        AdapteeAsTop.Put(modification.PropertyName, values);
                  }
                  else
                  {
                        // Append and Delete with no values change nothing, so the method returns
                        // before calling PutEx and before any mask is applied.
                        if (values == null || values.Length == 0)
                        {
                              return;
                        }
                        ADS_PROPERTY_OPERATION_ENUM operation = GetAdsPropertyOperation(modification.Operation);
                        AdapteeAsTop.PutEx(operation, modification.PropertyName, values);
                  }

                  // The mask is applied after the values have been put, and only when the
                  // modification carries one.
                  if (modification.Mask.HasValue)
                  {
                        ((IAdmPropertyList)Adaptee).PutPropertyItemMask(modification.PropertyName, modification.Mask.Value);
                  }
            }

            /// <summary>
            /// Maps the DTO operation to the ADSI PutEx operation. Replace never arrives here from
            /// PutModification, because Put handles it, and any unlisted operation falls back to
            /// update.
            /// </summary>
            private static ADS_PROPERTY_OPERATION_ENUM GetAdsPropertyOperation(
                  DirectoryPropertyOperationType operation)
            {
                  switch (operation)
                  {
                        case DirectoryPropertyOperationType.Replace:
                              return ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;

                        case DirectoryPropertyOperationType.Append:
                              return ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;

                        case DirectoryPropertyOperationType.Delete:
                              return ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE;

                        default:
                              return ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                  }
            }
      }
}
