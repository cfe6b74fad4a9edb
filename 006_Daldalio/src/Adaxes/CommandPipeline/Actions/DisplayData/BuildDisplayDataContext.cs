/*
 * Holds the per-run state for building display data about an operation: the target object or only
 * its type name, the option flags, the formatter, a helper for object display names, and the
 * result builder. The object-based constructor gives the helper that object's access token; the
 * type-based one gives it none. The flag properties decode BuildDisplayDataOptions bits, and
 * TargetObjectType is resolved lazily from the object's class, then cached. Display-name methods
 * fall back to a type-name template when there is no object or when the object-type format flag is
 * set. Dispose disposes the formatter, so the context owns whichever formatter it was given,
 * including one built by Create from the Xml flag.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.DisplayData;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

public sealed class BuildDisplayDataContext : IDisposable
{
    private readonly IAdmObject? targetObject;
    /// <summary>
    /// Not readonly because the TargetObjectType getter fills it on first use.
    /// </summary>
    private string? targetObjectType;
    private readonly BuildDisplayDataOptions options;
    private readonly OperationNameFormatter formatter;
    /// <summary>
    /// Declared nullable but assigned by both constructors, which is why DisplayDataHelper uses the
    /// null-forgiving operator.
    /// </summary>
    private readonly BuildDisplayDataHelper? displayDataHelper;
    private readonly OperationDisplayDataBuilder resultBuilder = new();

    public BuildDisplayDataContext(
        IAdmObject targetObject,
        BuildDisplayDataOptions options,
        OperationNameFormatter formatter)
    {
        Utils.ExceptionHelper.ThrowIfNull(targetObject, nameof(targetObject));
        Utils.ExceptionHelper.ThrowIfNull(formatter, nameof(formatter));

        this.targetObject = targetObject;
        this.options = options;
        this.formatter = formatter;

        // The access token is null when the object lacks object info or a client context.
        displayDataHelper = new BuildDisplayDataHelper(this.formatter, ObjectNamesInShortFormat, GetAccessToken(TargetObject));
    }

    public BuildDisplayDataContext(
        string objectType,
        BuildDisplayDataOptions options,
        OperationNameFormatter formatter)
    {
        Utils.ExceptionHelper.ThrowIfNull(objectType, nameof(objectType));
        Utils.ExceptionHelper.ThrowIfNull(formatter, nameof(formatter));

        targetObjectType = objectType;
        this.options = options;
        this.formatter = formatter;

        displayDataHelper = new BuildDisplayDataHelper(this.formatter, ObjectNamesInShortFormat, null);
    }

    public void Dispose()
    {
        // The formatter is disposed even when the caller supplied it, so the caller must not use
        // it after this.
        Formatter.Dispose();
    }

    public IAdmObject? TargetObject => targetObject;

    public string? TargetObjectType
    {
        get
        {
            if (targetObjectType != null)
                return targetObjectType;
            if (targetObject == null)
                return null;

            // Reached only for object-based contexts; later calls return the cached class name
            // without querying the object again.
            targetObjectType = AdsiHelper.GetObjectClassName(targetObject);

            return targetObjectType;
        }
    }

    public BuildDisplayDataOptions Options => options;

    public OperationNameFormatter Formatter => formatter;

    public OperationDisplayDataBuilder ResultBuilder => resultBuilder;

    public bool IsXmlFormat => (Options & BuildDisplayDataOptions.Xml) != 0;

    public bool ObjectNamesInShortFormat => (Options & BuildDisplayDataOptions.ObjectNamesInShortFormat) != 0;

    public bool ItemDataShouldBeAdded => (Options & BuildDisplayDataOptions.SkipItemData) == 0;

    public bool RelatedObjectShouldBeAdded => (Options & BuildDisplayDataOptions.SkipRelatedObjects) == 0;

    public bool SingleLineFormat => (Options & BuildDisplayDataOptions.SingleLineFormat) != 0;

    /// <summary>
    /// True only when an object is present, the object-type format is off, and the object's GUID
    /// matches the GUID of the user in the object's own access token; any missing link in that
    /// chain gives false.
    /// </summary>
    public bool IsTargetObjectOwnAccount
    {
        get
        {
            if (TargetObject == null ||
                ObjTypeFormat)
            {
                return false;
            }

            var ownGuid = GetAccessToken(TargetObject)?.GetUser()?.ObjectInfo?.ObjectGuid;
            if (ownGuid.HasValue)
            {
                if (TargetObject.ObjectInfo.ObjectGuid.Equals(ownGuid))
                    return true;
            }

            return false;
        }
    }

    public bool ObjTypeFormat => (Options & BuildDisplayDataOptions.ObjectTypeFormat) != 0;

    internal BuildDisplayDataHelper DisplayDataHelper => displayDataHelper!;

    public static BuildDisplayDataContext Create(
        IAdmObject targetObject,
        BuildDisplayDataOptions options)
    {
        Utils.ExceptionHelper.ThrowIfNull(targetObject, nameof(targetObject));

        var formatter = Utils.OperationNameFormatter.Create((options & BuildDisplayDataOptions.Xml) != 0);
        return new BuildDisplayDataContext(targetObject, options, formatter);
    }

    public static BuildDisplayDataContext Create(
        string objectType,
        BuildDisplayDataOptions options)
    {
        Utils.ExceptionHelper.ThrowIfNull(objectType, nameof(objectType));

        var formatter = Utils.OperationNameFormatter.Create((options & BuildDisplayDataOptions.Xml) != 0);
        return new BuildDisplayDataContext(objectType, options, formatter);
    }

    public bool IsTargetObjectOfType(string objType)
    {
        Utils.ExceptionHelper.ThrowIfNull(objType, nameof(objType));

        // inetOrgPerson and user count as the same type in either direction; for example, a target
        // of "inetOrgPerson" matches "USER". All other names use an ordinal, case-insensitive
        // comparison.
        if (TargetObjectType.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase) &&
            objType.Equals("user", StringComparison.OrdinalIgnoreCase) ||

            TargetObjectType.Equals("user", StringComparison.OrdinalIgnoreCase) &&
            objType.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        else if (TargetObjectType.Equals(objType, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return false;
    }

    public string GetTargetObjectDisplayName()
    {
        // Without an object, or in object-type format, the name is a generic phrase built from the
        // type display name.
        if (TargetObject == null || ObjTypeFormat)
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                Strings.GetObjectNameSpecificTypeNameTemplate,
                GetDisplayObjType(TargetObjectType!));
        }

        // The default options add the object type and own-account marking to the name.
        return displayDataHelper!.GetObjectDisplayName(targetObject!, ObjectDisplayNameOptions.IncludeObjectType | ObjectDisplayNameOptions.OwnAccount);
    }

    public string GetTargetObjectDisplayName(ObjectDisplayNameOptions displayNameOptions)
    {
        if (TargetObject == null || ObjTypeFormat)
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                Strings.GetObjectNameSpecificTypeNameTemplate,
                GetDisplayObjType(TargetObjectType!));
        }

        return displayDataHelper!.GetObjectDisplayName(targetObject!, displayNameOptions);
    }

    public static string GetDisplayObjType(string objectType)
    {
        // inetOrgPerson is shown under the user class display name.
        if (objectType.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase))
            objectType = "user";
        return ObjectClassNameHelper.GetObjectClassDisplayName(objectType, ServiceDirectorySchemaProvider.Schema, true);
    }

    /// <summary>
    /// Returns null at any missing step: no object, no object info, or no client context.
    /// </summary>
    private static AccessToken? GetAccessToken(IAdmObject? admObject)
    {
        if (admObject == null)
            return null;
        if (admObject.ObjectInfo == null || admObject.ObjectInfo.ClientContext == null)
            return null;
        return admObject.ObjectInfo.ClientContext.AccessToken;
    }
}
