/*
 * Creates and restores built-in configuration objects, each identified by a built-in GUID
 * attribute, inside container objects that are created on demand. Derived creators supply the
 * display name and the object-specific creation step; this base class finds or creates parent
 * containers and checks whether a built-in object already exists. Restoring creates the new object
 * under a temporary name, deletes the object it replaces, and only then renames the new one to the
 * first free display name. Errors are logged through one helper that skips a single COM error
 * code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Backend
{
  internal abstract class BuiltinConfigObjectCreator
  {
    /// <summary>
    /// The userAccountControl bit that built-in actions set to disable an account.
    /// </summary>
    internal const int DisableAccountAccountControlFlags = (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;

    /// <summary>
    /// A value reference that built-in actions write: it resolves to the date and time the action runs.
    /// </summary>
    internal const string CurrentDateTimeValue = "%" + Ldap.AttributeNames.AdmCurrentDateTime + "%";

    public abstract void InitializeBuiltinObject(Guid configObjectGuid);

    protected abstract string Name { get; }

    protected abstract IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
      string configObjectName, IAdmObject objectToRestore);

    /// <summary>
    /// Replaces a built-in object with a freshly created copy and returns the result of moving it
    /// to its final name.
    /// </summary>
    public object RestoreBuiltinObject(string containerPath, Guid configObjectGuid,
      IAdmObject objectToRestore, IAdmTop obj)
    {
      // The caller's object is used only for its client context and pipelined flag when binding
      // the parent.
      var createdObj = (IAdmObject)obj;

      var customParentContainer = CreateCustomParentContainer();
      // A derived creator's own parent container overrides the path passed in, and the final name
      // is also checked against that container.
      if (customParentContainer != null)
        containerPath = ((IADs)customParentContainer).ADsPath;

      var parentContainer = (IADsContainer)Daldalio.Adaxes.Adsi.AdmObjectBinder.BindToObject(containerPath, createdObj.ObjectInfo.ClientContext, createdObj.Pipelined);

      // Without an explicit object to replace, the first object in the configuration container
      // carrying the same built-in GUID is taken, if there is one.
      if (objectToRestore == null)
      {
        var moved = FindBuiltinConfigObject(configObjectGuid);
        if (moved.Count > 0)
          objectToRestore = moved[0];
      }

      // The new object is named with the GUID string rather than the display name, because the
      // object being replaced may still hold that name.
      var builtinObj = this.CreateBuiltinObject(parentContainer, configObjectGuid, configObjectGuid.ToString(), objectToRestore);

      if (objectToRestore != null)
      {
        // If the old object cannot be deleted, the new copy is deleted too, so the failed restore
        // does not leave both objects behind.
        try
        {
          ((IADsDeleteOps)objectToRestore).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_AUTO);
        }
        catch (Exception)
        {
          try
          {
            ((IADsDeleteOps)builtinObj.AsNonPipelined()).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_AUTO);
          }
          catch (Exception e)
          {
            // A failure to remove the new copy is only logged, so the original delete error is the
            // one that reaches the caller.
            LogCreateBuiltinObjectError(e, 2017,
              new string[] { configObjectGuid.ToString(), this.Name });
          }

          throw;
        }
      }

      // Looks for a free name: with Name "Everyone" and CN=Everyone taken, the second pass tries
      // CN=Everyone1, and so on while suffix stays below 10000.
      int suffix = 0;
      AdsPath parent = new AdsPath(containerPath);
      string name;

      do
      {
        string escapedName = Rdn.EscapeAttributeValue(this.Name);

        name = suffix == 0 ?
          String.Format(CultureInfo.InvariantCulture, "CN={0}", escapedName) :
          String.Format(CultureInfo.InvariantCulture, "CN={0}{1}", escapedName, suffix);
        suffix++;
      } while (Daldalio.Adaxes.Adsi.Utils.AdsiHelper.DoesObjectExist(parent.CreateChildPath(name)) && suffix < 10000);

      // The loop leaves name holding the last name it tried.
      return parentContainer.MoveHere(((IADs)builtinObj).ADsPath, name);
    }

    /// <summary>
    /// Returns null by default, which keeps the container path given to RestoreBuiltinObject.
    /// </summary>
    protected virtual IADsContainer CreateCustomParentContainer()
    {
      return null;
    }

    protected static void LogCreateBuiltinObjectError(Exception e, int errorMessageId, params object[] args)
    {
      // A COMException whose HRESULT equals this Win32 code converted by ComHresult.FromWin32 is
      // not logged; every other exception is.
      if ((e as COMException) != null && ((COMException)e).ErrorCode == ComHresult.FromWin32(0x1392))
        return;

      Logger.Log(errorMessageId, args, new LogMessageOptions { Exception = e });
    }

    /// <summary>
    /// Reuses any adm-BuiltinObjectContainer found anywhere under the aliased container; otherwise
    /// ensures CN=Built-in directly beneath it and binds to that.
    /// </summary>
    protected static IADsContainer CreateBuiltinContainer(string containerAlias, string description)
    {
      AdsPath containerPath = BackendInfo.GetContainerPath(containerAlias);

      IADsContainer builtInContainer;
      if (TryGetBuiltinContainer(containerPath, out builtInContainer))
      {
        return builtInContainer;
      }

      const string builtInName = "CN=Built-in";
      const string objectClass = "adm-BuiltinObjectContainer";
      AdsiHelper.EnsureObjectExists(containerPath, builtInName, objectClass, description);

      AdsPath builtInPath = containerPath.CreateChildPath(builtInName);
      IAdmObject builtInObj = Daldalio.Adaxes.Adsi.AdmObjectBinder.BindToObject(builtInPath, clientContext: null, pipelined: false);

      return (IADsContainer)builtInObj;
    }

    private static bool TryGetBuiltinContainer(AdsPath containerPath, out IADsContainer container)
    {
      // The search is over the whole subtree and limited to one result, so when several such
      // containers exist only the first one returned is used.
      DirectorySearcher builtinContainerSearch = DirectorySearcherBuilder.Default(containerPath)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
        .Criteria(new Criteria(
          new SimpleCriteriaItem
          {
            Property = Ldap.AttributeNames.ObjectClass,
            Operator = CriteriaOperators.Equal,
            Values = { "adm-BuiltinObjectContainer" }
          }
        ))
        .AddPropertiesToLoad(Ldap.AttributeNames.ObjectClass, Ldap.AttributeNames.ObjectGuid)
        .SizeLimit(1)
        .Build();

      var result = builtinContainerSearch.Any();
      if (result)
      {
        AdmSearchResult searchResult = builtinContainerSearch.GetFirstSearchResult();

        container = (IADsContainer)Daldalio.Adaxes.Adsi.AdmObjectBinder.BindToObject(searchResult, clientContext: null, pipelined: false);
        return result;
      }

      container = null;
      return false;
    }

    /// <summary>
    /// True when any object under the aliased container, at any depth, carries the given built-in
    /// GUID; the search stops after one match.
    /// </summary>
    protected static bool IsBuiltinObjExist(string containerAlias, Guid configObjectGuid)
    {
      AdsPath containerPath = BackendInfo.GetContainerPath(containerAlias);

      DirectorySearcher builtInGuidSearch = DirectorySearcherBuilder.Default(containerPath)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
        .Criteria(new Criteria(
          new SimpleCriteriaItem
          {
            Property = Ldap.AttributeNames.AdmBuiltinObjectGuid,
            Operator = CriteriaOperators.Equal,
            Values = { configObjectGuid }
          }))
        .SizeLimit(1)
        .Build();

      var result = builtInGuidSearch.Any();
      return result;
    }

    protected static IADsContainer CreateParentContainer(string name, string description, string objectClass, string containerAlias)
    {
      return CreateParentContainer(name, description, objectClass, containerAlias, 0 /* uniqueIndex */);
    }

    protected static IADsContainer CreateParentContainer(string name, string description, string objectClass, string containerAlias, int uniqueIndex)
    {
      AdsPath parentPath = BackendInfo.GetContainerPath(containerAlias);

      return CreateParentContainer(name, description, objectClass, parentPath, uniqueIndex);
    }

    protected static IADsContainer CreateParentContainer(string name, string description, string objectClass, AdsPath parentPath)
    {
      return CreateParentContainer(name, description, objectClass, parentPath, 0 /* uniqueIndex */);
    }

    /// <summary>
    /// Ensures a child container named after name, binds to it, and accepts it only if its class
    /// matches objectClass.
    /// </summary>
    protected static IADsContainer CreateParentContainer(string name, string description, string objectClass, AdsPath parentPath,
      int uniqueIndex)
    {
      // An index of 0 adds no suffix; index 2 for name "Reports" gives CN=Reports2.
      string rdn = uniqueIndex == 0 ? "CN=" + Rdn.EscapeAttributeValue(name) : "CN=" + Rdn.EscapeAttributeValue(name) + uniqueIndex;
      AdsiHelper.EnsureObjectExists(parentPath, rdn, objectClass, description);

      AdsPath parentContainerPath = parentPath.CreateChildPath(rdn);
      IAdmObject parentContainer = Daldalio.Adaxes.Adsi.AdmObjectBinder.BindToObject(parentContainerPath, clientContext: null, pipelined: false);

      // The class comparison ignores case, so a differently cased class name still counts as a
      // match.
      if (!StringComparer.OrdinalIgnoreCase.Equals(((IADs)parentContainer).Class, objectClass))
      {
        // another object was created earlier in this container and does not match our container name -- try to create with a different name
        return CreateParentContainer(name, description, objectClass, parentPath, uniqueIndex + 1);
      }

      return (IADsContainer)parentContainer;
    }

    /// <summary>
    /// Searches the entire configuration container by built-in GUID with no size limit and binds
    /// every match, so all duplicates are returned.
    /// </summary>
    private static List<IAdmObject> FindBuiltinConfigObject(Guid builtinGuid)
    {
      List<IAdmObject> result = new List<IAdmObject>();
      DirectorySearcher ds = DirectorySearcherBuilder.Default(BackendInfo.Instance.ConfigurationContainerPath).
        AddPropertiesToLoad(Ldap.AttributeNames.ObjectGuid, Ldap.AttributeNames.ObjectClass).
        Criteria(Criteria.Create(Ldap.AttributeNames.AdmBuiltinObjectGuid, new Guid[] { builtinGuid })).
        Build();
      foreach (AdmSearchResult res in ds)
      {
        result.Add(Daldalio.Adaxes.Adsi.AdmObjectBinder.BindToObject(res, clientContext: null, pipelined: false));
      }

      return result;
    }

    protected static Guid DeprovisionCustomCommandId = new Guid("{9DB88EC3-1241-4AB1-9612-C7C982BAA49F}");
  }
}
