/*
 * Makes sure configuration objects below the configuration container carry an object ID attribute.
 * EnsureConfigObjectHasObjectId ignores objects outside that container and attaches the ID
 * auxiliary class to plain containers. If the attribute is missing, it writes an ID taken from the
 * custom command id, from the web UI type id, or from the object's GUID.
 * ConfigurationObjectIdProcessorTask runs this on the thread pool for one path and can also go
 * through the objects found below it, first clearing custom-command IDs that disagree with their
 * command id.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Utils;
using Task = Daldalio.Adaxes.Utils.Task;
using TaskExecutionMode = Daldalio.Adaxes.Utils.TaskExecutionMode;

namespace Daldalio.Adaxes.Backend
{
//adm-ConfigObjectWithId
internal class ConfigurationObjectIdHelper
{
internal static void EnsureConfigObjectHasObjectId(IAdmObject obj)
{
var configDn = new DN(BackendInfo.Instance.ConfigurationContainerPath.DN);
// Objects outside the configuration container return at once, with nothing written.
if (!obj.ObjectInfo.DN.IsDescendantOf(configDn))
{
return;
}

var objClass = AdsiHelper.GetObjectClassName(obj);
// The class name is compared ordinally, so only the exact container class name gets the auxiliary
// class attached, and this happens before the attribute check and the Put.
if (StringComparer.Ordinal.Equals(objClass, ObjectClassNames.Container))
{
AdsiHelper.EnsureObjectClassAttached(obj, ObjectClassNames.AdmConfigObjectWithId);
}

// An existing ID is never overwritten here; ProcessChildObjects clears a mismatched one first so
// that this branch writes it again.
if (!AdsiHelper.DoesAttributeExist(obj, AttributeNames.AdmObjectID))
{
// The GUID is stored as its byte array, and SetInfoEx commits only this one attribute.
var id = ObjectIdCreator.Create(obj);
((Interop.Adsi.IADs)obj).Put(AttributeNames.AdmObjectID, id.ToByteArray());
((Interop.Adsi.IAdmTop)obj).SetInfoEx(new object[] { AttributeNames.AdmObjectID });
}
}

private static class ObjectIdCreator
{
/// <summary>
/// The choice is made by ordinal class name: custom commands and web UI type configurations use
/// their own id attributes, and every other class uses its object GUID.
/// </summary>
public static Guid Create(IAdmObject obj)
{
string objClass = AdsiHelper.GetObjectClassName(obj);
if (StringComparer.Ordinal.Equals(objClass, ObjectClassNames.AdmCustomCommand))
{
return CreateForCustomCommand(obj);
}

if (StringComparer.Ordinal.Equals(objClass, ObjectClassNames.AdmWebUITypeConfiguration))
{
return CreateForWebUITypeConfiguration(obj);
}

return obj.ObjectInfo.ObjectGuid;
}

private static Guid CreateForCustomCommand(IAdmObject obj)
{
// When the command id attribute is missing (null), the object GUID is used instead, just as for
// classes that have no id attribute of their own.
var id = AdsiHelper.GetGuidAttributeValue(obj, AttributeNames.AdmCustomCommandID, false);
if (id == null)
{
return obj.ObjectInfo.ObjectGuid;
}

return id.GetValueOrDefault();
}

private static Guid CreateForWebUITypeConfiguration(IAdmObject obj)
{
var id = AdsiHelper.GetGuidAttributeValue(obj, AttributeNames.AdmWebUITypeId, false);
if (id == null)
{
return obj.ObjectInfo.ObjectGuid;
}

return id.GetValueOrDefault();
}
}
}

internal class ConfigurationObjectIdProcessorTask : Task
{
private readonly AdsPath path;
private readonly Criteria childObjectsCriteria;
private readonly bool childObjectsOnly;

/// <summary>
/// With this constructor the criteria is null and childObjectsOnly is false, so Execute processes
/// only the object at path.
/// </summary>
public ConfigurationObjectIdProcessorTask(AdsPath path)
{
this.path = path;
}

public ConfigurationObjectIdProcessorTask(AdsPath path, Criteria childObjectsCriteria, bool childObjectsOnly = false)
{
this.path = path;
this.childObjectsCriteria = childObjectsCriteria;
this.childObjectsOnly = childObjectsOnly;
}

public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

public override void Execute()
{
// If the bind returns null, nothing is processed, and that includes the children.
var obj = AdmObjectBinder.BindToObject(path);
if (obj != null)
{
if (!childObjectsOnly)
{
ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(obj);
}
if (childObjectsCriteria != null)
{
ProcessChildObjects(childObjectsCriteria);
}
}
}

private void ProcessChildObjects(Criteria criteria)
{
// A subtree search also returns the base object, which is why the loop skips the result whose DN
// equals the path.
var searcher = DirectorySearcherBuilder.Default(path)
.Scope(Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
.AddPropertiesToLoad(AttributeNames.ObjectClass,
AttributeNames.AdmObjectID,
AttributeNames.AdmCustomCommandID)
.Criteria(criteria)
.Build();
DN top = new DN(path.DN);
foreach (var res in searcher)
{
DN finalDn = new DN(res.GetObjectDN());
if (!finalDn.Equals(top))
{
var obj = AdmObjectBinder.BindToObject(res);
try
{
if (StringComparer.Ordinal.Equals(res.ObjectType, ObjectClassNames.AdmCustomCommand))
{
var id = res.GetGuidValue(AttributeNames.AdmCustomCommandID);
var objectId = res.GetGuidValue(AttributeNames.AdmObjectID);
// Clears the ID only when both values are present and differ; for example, a command id A with a
// stored object ID B is cleared, and the call below then writes A.
if (id != null && objectId != null && objectId.GetValueOrDefault() != id.GetValueOrDefault())
{
((Interop.Adsi.IADs)obj).PutEx(Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, AttributeNames.AdmObjectID, null);
((Interop.Adsi.IAdmTop)obj).SetInfoEx(new object[] { AttributeNames.AdmObjectID });
}
}
// Exceptions from one child are caught, so the remaining search results are still processed.
ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(obj);

}
catch (Exception)
{
}
}
}
}
}
}
