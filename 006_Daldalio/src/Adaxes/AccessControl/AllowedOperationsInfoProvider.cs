namespace Daldalio.Adaxes.AccessControl;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
/// <summary>
/// Provides information about allowed operations performed by a particular trustee.
/// </summary>
public class AllowedOperationsInfoProvider : IAllowedOperationsInfoProvider {
    /// <summary>
    /// Retrieving instance of <see cref="AllowedOperationsInfoProvider"/> class.
    /// </summary>
    public static AllowedOperationsInfoProvider Instance {
        get { return AllowedOperationsInfoProvider.instance; }
    }
    /// <summary>
    /// Determines whether the specified object can be moved by a particular trustee.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>Returns true if the object can be moved; otherwise, false.</returns>
    public bool CanObjectBeMoved(IAdmObject targetObject, Sid trusteeSid) {
        if (targetObject == null) {
            throw new ArgumentNullException("targetObject");
        }
        if (!targetObject.ObjectInfo.Bound) {
            throw new UnboundObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
        }
        if (trusteeSid == null) {
            throw new ArgumentNullException("trusteeSid");
        }
        // Every public method rebinds the object in pipelined mode before reading access
        // information, and all later reads go through this rebound instance.
        targetObject = AdsiHelper.GetPipelined<IAdmObject>(targetObject, false);
        // Move must be explicitly granted in the object's ACL; a missing (null) or denied value
        // returns false before any role-based check, so even administrators need the ACL grant.
        ObjectAccessInfo targetObjectInfo = AllowedOperationsInfoProvider.GetAccessInfo(targetObject, trusteeSid, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_MOVE);
        if (targetObjectInfo == null) {
            return false;
        }
        if (targetObjectInfo.Move == null ||
            targetObjectInfo.Move.Value != ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW) {
            return false;
        }
        AccessToken trustee = AllowedOperationsInfoProvider.GetAccessToken(trusteeSid);
        // Administrators skip the role-based check once the ACL grant is confirmed; the order
        // matters, because moving this check earlier would let administrators bypass a denied ACL
        // entry.
        if (AdmConfigurationSetAdmistratorManager.IsAdministrator(trustee)) {
            return true;
        }
        string objectClassName = AdsiHelper.GetObjectClassName(targetObject);
        // The role-based check is scoped to the target's object class only, so permissions granted
        // for other classes have no effect here.
        AdmRoleBasedAggregateAllowedOperationsInfo allowedOperations = new AdmRoleBasedAggregateAllowedOperationsInfo(trustee, new string[] { objectClassName });
        if (allowedOperations.CanAnyObjectBeMoved()) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Determines whether the specified object can be renamed by a particular trustee.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>Returns true if the object can be renamed; otherwise, false.</returns>
    public bool CanObjectBeRenamed(IAdmObject targetObject, Sid trusteeSid) {
        if (targetObject == null) {
            throw new ArgumentNullException("targetObject");
        }
        if (!targetObject.ObjectInfo.Bound) {
            throw new UnboundObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
        }
        if (trusteeSid == null) {
            throw new ArgumentNullException("trusteeSid");
        }
        targetObject = AdsiHelper.GetPipelined<IAdmObject>(targetObject, false);
        ObjectAccessInfo targetObjectInfo = AllowedOperationsInfoProvider.GetAccessInfo(targetObject, trusteeSid, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP);
        if (targetObjectInfo == null) {
            return false;
        }
        // Renaming is decided only from write-property rights on the naming properties, so a
        // trustee without Move rights may still be reported as able to rename.
        return AccessControlHelper.CanNamePropertiesBeChanged(targetObjectInfo, targetObject);
    }
    /// <summary>
    /// Retrieves types of objects that can be created within the specified parent object
    /// by a particular trustee.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>An array of objects types.</returns>
    public string[] GetObjectTypesAllowedToBeCreated(IAdmObject targetObject, Sid trusteeSid) {
        if (targetObject == null) {
            throw new ArgumentNullException("targetObject");
        }
        if (!targetObject.ObjectInfo.Bound) {
            throw new UnboundObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
        }
        if (trusteeSid == null) {
            throw new ArgumentNullException("trusteeSid");
        }
        targetObject = AdsiHelper.GetPipelined<IAdmObject>(targetObject, false);
        IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
        ObjectAccessInfo targetObjectInfo = AllowedOperationsInfoProvider.GetAccessInfo(
            targetObject, trusteeSid, serverInfo, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD);
        if (targetObjectInfo == null) {
            // No access information means nothing can be created, so an empty array is returned
            // rather than null; callers can always iterate the result.
            return new string[] {};
        }
        // Only classes that the schema allows as children of the target's class are considered; a
        // class is returned only when it can be created and Create Child is granted for its schema
        // GUID.
        var objectClasses = ServiceDirectorySchemaProvider.Schema.GetQueries(serverInfo.ForestName).CollectPossiblePossibleInferiors(
            AdsiHelper.GetObjectClassName(targetObject),
            (ObjectClass possibleInferior) => {
                return ( ! possibleInferior.IsNonCreatable &&
                         targetObjectInfo.CreateChildrenInfo.IsObjectRightGranted(possibleInferior.Guid) );
            }
        );
        string[] result = Array.ConvertAll(objectClasses, (ObjectClass x) => {
            return x.Name;
        });
        return result;
    }
    /// <summary>
    /// Returns properties allowed to be modified by a particular trustee.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>An array of property names.</returns>
    public string[] GetPropertiesAllowedToBeModified(IAdmObject targetObject, Sid trusteeSid) {
        if (targetObject == null) {
            throw new ArgumentNullException("targetObject");
        }
        if (!targetObject.ObjectInfo.Bound) {
            throw new UnboundObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
        }
        if (trusteeSid == null) {
            throw new ArgumentNullException("trusteeSid");
        }
        targetObject = AdsiHelper.GetPipelined<IAdmObject>(targetObject, false);
        IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
        ObjectAccessInfo targetObjectInfo = AllowedOperationsInfoProvider.GetAccessInfo(
            targetObject, trusteeSid, serverInfo, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP);
        if (targetObjectInfo == null) {
            return new string[] {};
        }
        string objectClassName = AdsiHelper.GetObjectClassName(targetObject);
        // Names are compared case-insensitively, so an attribute and a property set that differ
        // only in letter case produce a single entry.
        HashSet<string> allowedPropertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // The attribute set includes atypical, abstract, system-only and non-settable attributes
        // so that no attribute is skipped here; the CanWrite check below filters out the ones that
        // cannot be written.
        ISet<string> attributes = ServiceDirectorySchemaProvider.Schema.GetQueries(serverInfo.ForestName).CollectAttributes(objectClassName,
            QueryAttributeOptions.GetEverything |
            QueryAttributeOptions.GetEverything |
            QueryAttributeOptions.GetEverything |
            QueryAttributeOptions.GetEverything
        );
        foreach (string attribute in attributes) {
            // Each attribute comes from the schema's own attribute list, so the lookup is assumed
            // to succeed; a null result here would throw.
            AttributeType attributeType = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(attribute);
            if (attributeType.CanWrite &&
                targetObjectInfo.WritePropertiesInfo.IsObjectRightGranted(attributeType.Guid)) {
                allowedPropertyNames.Add(attributeType.Name);
            }
        }
        // Exchange property sets are added only for mail-enabled objects, and only when their name
        // does not clash with a real attribute of the class, which the loop above already handled.
        if (targetObject is IAdmExchangeMailParametersOps) {
            foreach (KeyValuePair<string, Guid> propertySetInfo in ExchangePropertySets.AllProperties) {
                if (attributes.Contains(propertySetInfo.Key)) {
                    continue;
                }
                if (targetObjectInfo.WritePropertiesInfo.IsObjectRightGranted(propertySetInfo.Value)) {
                    allowedPropertyNames.Add(propertySetInfo.Key);
                }
            }
        }
        string[] result = new string[allowedPropertyNames.Count];
        allowedPropertyNames.CopyTo(result);
        return result;
    }
    /// <summary>
    /// Returns extended rights (commands) allowed to be invoked on the specified
    /// object by a particular trustee.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>An array of extended right (command) guids.</returns>
    public Guid[] GetGrantedExtendedRights(IAdmObject targetObject, Sid trusteeSid) {
        if (targetObject == null) {
            throw new ArgumentNullException("targetObject");
        }
        if (!targetObject.ObjectInfo.Bound) {
            throw new UnboundObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
        }
        if (trusteeSid == null) {
            throw new ArgumentNullException("trusteeSid");
        }
        targetObject = AdsiHelper.GetPipelined<IAdmObject>(targetObject, false);
        IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
        ObjectAccessInfo targetObjectInfo = AllowedOperationsInfoProvider.GetAccessInfo(
            targetObject, trusteeSid, serverInfo, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS);
        if (targetObjectInfo == null) {
            return new Guid[] { };
        }
        string objectClassName = AdsiHelper.GetObjectClassName(targetObject);
        // A set is used because a custom command ID could also appear among the built-in extended
        // rights; each GUID is returned once and the order is not fixed.
        HashSet<Guid> allowedExtendedRights = new HashSet<Guid>();
        foreach (Guid extendedRight in ExtendedRights.AllExtendedRights) {
            if (targetObjectInfo.ExtendedRightsInfo.IsObjectRightGranted(extendedRight)) {
                allowedExtendedRights.Add(extendedRight);
            }
        }
        // An explicit deny on "execute all custom commands" blocks every custom command, even one
        // granted individually. Without that deny, a command's own deny takes precedence over both
        // its own grant and the blanket grant.
        if (!targetObjectInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.ExecuteAllCustomCommands)) {
            var commands = Daldalio.Adaxes.CustomCommands.CustomCommandQueries.GetCommandsIDs(
                true,
                new string[] { objectClassName });
            foreach (Guid command in commands) {
                if (targetObjectInfo.ExtendedRightsInfo.IsObjectRightDenied(command)) {
                    continue;
                }
                if (targetObjectInfo.ExtendedRightsInfo.IsObjectRightGranted(command) ||
                    targetObjectInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ExecuteAllCustomCommands)) {
                    allowedExtendedRights.Add(command);
                }
            }
        }
        Guid[] result = new Guid[allowedExtendedRights.Count];
        allowedExtendedRights.CopyTo(result);
        return result;
    }
    /// <summary>
    /// Determines whether the specified object can be deleted by a particular trustee.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <param name="deleteAsSubtree">Determines whether both a subtree and an object should be
    /// checked or none of them.</param>
    /// <returns>Returns true if the object can be deleted by a particular trustee;
    /// otherwise, false.</returns>
    public bool CanObjectBeDeleted(IAdmObject targetObject, Sid trusteeSid, bool deleteAsSubtree) {
        if (targetObject == null) {
            throw new ArgumentNullException("targetObject");
        }
        if (!targetObject.ObjectInfo.Bound) {
            throw new UnboundObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
        }
        if (trusteeSid == null) {
            throw new ArgumentNullException("trusteeSid");
        }
        targetObject = AdsiHelper.GetPipelined<IAdmObject>(targetObject, false);
        // Subtree deletion needs Delete plus Delete Tree on the object. Leaf deletion is decided
        // from rights on both the object and its parent.
        if (deleteAsSubtree) {
            return AllowedOperationsInfoProvider.CanBeDeletedAsSubtree(targetObject, trusteeSid);
        }
        else {
            return AllowedOperationsInfoProvider.CanBeDeletedAsLeaf(targetObject, trusteeSid);
        }
    }
    /// <summary>
    /// Retrieves types of objects that can be restored within the specified parent object
    /// by a particular trustee.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>An array of objects types.</returns>
    public string[] GetObjectTypesAllowedToBeRestored(IAdmObject targetObject, Sid trusteeSid) {
        if (targetObject == null) {
            throw new ArgumentNullException("targetObject");
        }
        if (!targetObject.ObjectInfo.Bound) {
            throw new UnboundObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
        }
        if (trusteeSid == null) {
            throw new ArgumentNullException("trusteeSid");
        }
        targetObject = AdsiHelper.GetPipelined<IAdmObject>(targetObject, false);
        // Unlike the other methods, the server information is taken from the bound object itself
        // rather than resolved from the path's server name.
        IDirectoryServerInfo serverInfo = targetObject.ObjectInfo.GetServerInfo();
        ObjectAccessInfo targetObjectInfo = AllowedOperationsInfoProvider.GetAccessInfo(
            targetObject, trusteeSid, serverInfo, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_RESTORE_TO);
        if (targetObjectInfo == null) {
            return new string[] {};
        }
        var objectClasses = ServiceDirectorySchemaProvider.Schema.GetQueries(serverInfo.ForestName).CollectPossiblePossibleInferiors(
            AdsiHelper.GetObjectClassName(targetObject),
            (ObjectClass possibleInferior) => {
                // Unlike creation, classes marked non-creatable are not filtered out here; only
                // the Restore right for the class GUID is checked.
                return ( 
                    targetObjectInfo.RestoreToInfo.IsObjectRightGranted(possibleInferior.Guid)
                 );
            }
        );
        string[] result = Array.ConvertAll(objectClasses, (ObjectClass x) => {
            return x.Name;
        });
        return result;
    }
    /// <summary>
    /// Retrieves access information for the specified object.
    /// </summary>
    /// <param name="targetObject">The object which access information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <param name="desiredRights">Specified access rights to investigate about.</param>
    /// <returns>Access information for the specified object.</returns>
    private static ObjectAccessInfo GetAccessInfo(IAdmObject targetObject, Sid trusteeSid, ADS_RIGHTS_ENUM desiredRights) {
        IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
        return AllowedOperationsInfoProvider.GetAccessInfo(targetObject, trusteeSid, serverInfo, desiredRights);
    }
    /// <summary>
    /// Retrieves access information for the specified object.
    /// </summary>
    /// <param name="targetObject">The object which access information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <param name="serverInfo">Information about the server where the specified object resides.</param>
    /// <param name="desiredRights">Specified access rights to investigate about.</param>
    /// <returns>Access information for the specified object.</returns>
    private static ObjectAccessInfo GetAccessInfo(
            IAdmObject targetObject, Sid trusteeSid, IDirectoryServerInfo serverInfo, ADS_RIGHTS_ENUM desiredRights) {
        DN targetObjectDN = AllowedOperationsInfoProvider.GetObjectDN(targetObject);
        AccessToken trustee = AllowedOperationsInfoProvider.GetAccessToken(trusteeSid);
        ObjectAccessInfo targetObjectInfo;
        // Rights are fetched for a single DN; if the fetcher returns no entry for it, null is
        // returned, and every caller treats null as "no access".
        if (!ObjectAccessInfoFetcher.GetAccessInfo(serverInfo, new DN[] { targetObjectDN }, trustee, desiredRights).TryGetValue(targetObjectDN, out targetObjectInfo)) {
            return null;
        }
        return targetObjectInfo;
    }
    /// <summary>
    /// Returns a fully qualified distinguished name (FQDN) of the specified object.
    /// </summary>
    /// <param name="targetObject">An object whose FQDN is to be returned.</param>
    /// <returns>A fully qualified distinguished name (FQDN) of the specified object.</returns>
    private static DN GetObjectDN(IAdmObject targetObject) {
        // LDAP paths already hold the DN; for other providers it is read from the object's "dn"
        // property, which requires the object to expose IADs.
        if (targetObject.ObjectInfo.Path.PathType == AdsPathType.DN) {
            return new DN(targetObject.ObjectInfo.Path.DN);
        }
        else {
            return new DN((string) ((IADs) targetObject).Get("dn"));
        }
    }
    /// <summary>
    /// Returns a specified trustee's access token.
    /// </summary>
    /// <param name="trusteeSid">A security identifier of the trustee whose access
    /// token is to be resolved.</param>
    /// <returns>The specified trustee's access token.</returns>
    private static AccessToken GetAccessToken(Sid trusteeSid) {
        AccessToken trustee = AccessTokenFactory.Instance.GetAccessToken(trusteeSid);
        return trustee;
    }
    /// <summary>
    /// Determines whether the specified object can be deleted by a particular trustee
    /// without subtree.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>Returns true if the object can be deleted by a particular trustee
    /// without subtree; otherwise, false.</returns>
    private static bool CanBeDeletedAsLeaf(IAdmObject targetObject, Sid trusteeSid) {
        // Currently, this operation is supported only for objects stored in Active Directory.
        if (targetObject.ObjectInfo.Path.PathType != AdsPathType.DN) {
            return false;
        }
        // Retrieving the object's parent path. If parent object cannot be determined,
        // the object can not be deleted.
        AdsPath objectParentPath = AdsiHelper.GetObjectParent(targetObject.ObjectInfo.Path);
        if (objectParentPath == null) {
            return false;
        }
        IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
        DN targetObjectDN = AllowedOperationsInfoProvider.GetObjectDN(targetObject);
        // The parent DN is included in the same fetch so that both objects are checked in one
        // request; Delete Child on the parent can stand in for Delete on the object.
        DN targetObjectParentDN = new DN(objectParentPath.DN);
        AccessToken trustee = AllowedOperationsInfoProvider.GetAccessToken(trusteeSid);
        ADS_RIGHTS_ENUM requiredRights =
            ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE |
            ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD;
        Dictionary<DN, ObjectAccessInfo> accessInfo = ObjectAccessInfoFetcher.GetAccessInfo(
            serverInfo,
            new DN[] { targetObjectDN, targetObjectParentDN },
            trustee,
            requiredRights);
        ObjectAccessInfo parentObjectAccessInfo;
        // A missing entry leaves the output as null; the helper receives null and must treat it as
        // no rights on that object.
        accessInfo.TryGetValue(targetObjectParentDN, out parentObjectAccessInfo);
        ObjectAccessInfo targetObjectAccessInfo;
        accessInfo.TryGetValue(targetObjectDN, out targetObjectAccessInfo);
        return AccessControlHelper.CanObjectBeDeletedAsLeaf(
            parentObjectAccessInfo, targetObjectAccessInfo, targetObject);
    }
    /// <summary>
    /// Determines whether the specified object can be deleted by a particular trustee
    /// as subtree.
    /// </summary>
    /// <param name="targetObject">The object which information is gathered about.</param>
    /// <param name="trusteeSid">A security identifier of the trustee.</param>
    /// <returns>Returns true if the object can be deleted by a particular trustee
    /// as subtree; otherwise, false.</returns>
    private static bool CanBeDeletedAsSubtree(IAdmObject targetObject, Sid trusteeSid) {
        ADS_RIGHTS_ENUM desiredRights =
            ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE |
            ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE;
        ObjectAccessInfo targetObjectInfo = AllowedOperationsInfoProvider.GetAccessInfo(
            targetObject, trusteeSid, desiredRights);
        if (targetObjectInfo == null) {
            return false;
        }
        // An explicit deny on Delete blocks deletion even when Delete Tree is granted; a Delete
        // value that is merely not granted does not block it.
        if (targetObjectInfo.DeleteObject == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY) {
            return false;
        }
        return AccessControlHelper.IsRightGranted(targetObjectInfo.DeleteTree);
    }
    private static readonly AllowedOperationsInfoProvider instance = new AllowedOperationsInfoProvider();
}
