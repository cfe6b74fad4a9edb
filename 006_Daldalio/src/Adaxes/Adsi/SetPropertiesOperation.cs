/*
 * Pipelined operation that writes pending property changes of its parent object to the directory.
 * CreateAction picks the property names, loads their current values into the non-pipelined object
 * and keeps only entries that still need writing; that list is stored in a field that later drives
 * the operation name and the reported affected object. ProcessResult clears the written entries
 * from the parent's pending list using the names CreateAction stored, so CreateAction must have
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using global::Daldalio.Adaxes.Adsi.Search;
using global::Daldalio.Adaxes.Adsi.Utils;
using global::Daldalio.Adaxes.CommandPipeline;
using global::Daldalio.Adaxes.CommandPipeline.Actions;
using global::Daldalio.Adaxes.Directory.Schema;
using global::Daldalio.Adaxes.Interop.Adsi;
using global::Daldalio.Adaxes.Interop.Adsi.Cache;
using global::Daldalio.Adaxes.Resources;
using global::Daldalio.Adaxes.Utils;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

internal class SetPropertiesOperation : PipelinedObjectOperation
{
    private AdmPropertyList propertyList;

    /// <summary>
    /// Either null, meaning every pending entry, or a value that AdsiConvert turns into the names
    /// to write.
    /// </summary>
    private readonly object propertyNamesObj;

    private string[] propertyNames;

    public SetPropertiesOperation(AdmObjectPipelined parentObject, object propertyNamesObj)
        : base(parentObject)
    {
        this.propertyNamesObj = propertyNamesObj;
    }

    protected override string GetOperationInfoAffectedObject()
    {
        try
        {
            AdmPropertyList admPropertyList = propertyList;
            // When the only change is to member and it appends, updates or deletes exactly one
            // value, that member's ADsPath is reported as the affected object; for example, adding
            // one user to a group names the user. Any failure falls back to the base result.
            if (admPropertyList != null && admPropertyList.PropertyCount == 1 && propertyList.ContainsEntry("member"))
            {
                AdsPropertyEntry entryWithoutCloning = propertyList.GetEntryWithoutCloning("member");
                if (entryWithoutCloning.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND || entryWithoutCloning.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE || entryWithoutCloning.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    string[] memberPaths = entryWithoutCloning.ExtractRawValues<string>(useCloning: false);
                    if (memberPaths.Length == 1)
                    {
                        string path = memberPaths[0];
                        return ((IADs)AdmObjectBinder.BindToObject(new AdsPath(null, path), null, pipelined: false)).ADsPath;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        return base.GetOperationInfoAffectedObject();
    }

    protected override string BuildOperationNameWithoutCommand()
    {
        // Once CreateAction has built the list, the name is derived from the real command; before
        // that a generic template is used.
        if (propertyList != null)
        {
            ICommand command = new SetPropertiesAction(propertyList, base.ParentObject.ObjectInfo.ClientContext, false).ToCommand(base.ParentObject.NonPipelinedObject, CommandSender.Client, base.ParentObject.ObjectInfo.ClientContext);
            return BuildOperationName(command);
        }
        return string.Format(CultureInfo.CurrentCulture, global::Daldalio.Adaxes.Resources.ActionNameTemplates.UpdatePropertiesCapitalized, ObjectNameForOperationName);
    }

    protected override ICommand CreateCommand(bool resolveValueRefs)
    {
        // A null action, when nothing needs writing, yields a null command.
        return CreateAction(resolveValueRefs)?.ToCommand(base.ParentObject.NonPipelinedObject, CommandSender.Client, base.ParentObject.ObjectInfo.ClientContext);
    }

    protected override void ProcessResult(ICommand command)
    {
        base.ProcessResult(command);
        // Each written name is reset in the parent's pending list; names not present there are
        // skipped.
        foreach (string name in propertyNames)
        {
            if (base.ParentObject.PropertyList.ContainsEntry(name))
            {
                base.ParentObject.PropertyList.ResetPropertyItem(name);
            }
        }
    }

    internal SetPropertiesAction CreateAction(bool resolveValueRefs)
    {
        propertyNames = AdsiConvert.ToArray<string>(propertyNamesObj);
        // Without explicit names, every pending entry with a nonzero control code takes part; zero
        // matches none of the ADSI property operations.
        if (propertyNames == null)
        {
            List<string> pendingNames = new List<string>();
            for (int i = 0; i < base.ParentObject.PropertyList.PropertyCount; i++)
            {
                AdsPropertyEntry entryWithoutCloning = base.ParentObject.PropertyList.GetEntryWithoutCloning(i);
                if (entryWithoutCloning.ControlCode != 0)
                {
                    pendingNames.Add(entryWithoutCloning.Name);
                }
            }
            propertyNames = pendingNames.ToArray();
        }
        if (propertyNames.Length == 0)
        {
            return null;
        }
        try
        {
            // Loads current directory values for these names into the non-pipelined object so
            // BuildPropertyList can compare against them; COM errors are ignored and comparison
            // uses whatever is cached.
            base.ParentObject.NonPipelinedObject.GetInfoEx(propertyNames, 0);
        }
        catch (COMException)
        {
        }
        propertyList = BuildPropertyList(resolveValueRefs);
        // When every entry turns out unchanged, no action is built.
        if (propertyList.PropertyCount == 0)
        {
            return null;
        }
        base.ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
        return new SetPropertiesAction(propertyList, base.ParentObject.ObjectInfo.ClientContext, false);
    }

    /// <summary>
    /// When skipValueComparing is true, as when value references are resolved, every pending entry
    /// is kept as is; otherwise values are converted to schema types and kept only if
    /// IsEntryEssential accepts them against the non-pipelined object's entry. Masks travel with
    /// their entries.
    /// </summary>
    private AdmPropertyList BuildPropertyList(bool skipValueComparing)
    {
        AdmPropertyList admPropertyList = new AdmPropertyList();
        ServiceSchemaPropertySyntaxDetector detector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);
        foreach (string name in propertyNames)
        {
            if (!base.ParentObject.PropertyList.ContainsEntry(name))
            {
                continue;
            }
            AdsPropertyEntry entryWithoutCloning = base.ParentObject.PropertyList.GetEntryWithoutCloning(name);
            if (entryWithoutCloning.ControlCode == 0)
            {
                continue;
            }
            int? propertyItemMask = null;
            if (base.ParentObject.PropertyList.ContainsMask(entryWithoutCloning.Name))
            {
                propertyItemMask = base.ParentObject.PropertyList.GetPropertyItemMask(entryWithoutCloning.Name);
            }
            if (!skipValueComparing)
            {
                entryWithoutCloning = AdsiHelper.ConvertEntryValuesToCorrectType(entryWithoutCloning, detector);
                AdsPropertyEntry entry = null;
                if (base.ParentObject.NonPipelinedObject.PropertyList.ContainsEntry(entryWithoutCloning.Name))
                {
                    entry = base.ParentObject.NonPipelinedObject.PropertyList.GetEntryWithoutCloning(entryWithoutCloning.Name);
                }
                // An ArgumentException from the comparison keeps the entry rather than dropping
                // it.
                try
                {
                    if (!base.ParentObject.IsEntryEssential(entryWithoutCloning, entry, propertyItemMask))
                    {
                        continue;
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            admPropertyList.PutPropertyItem(entryWithoutCloning);
            if (propertyItemMask.HasValue)
            {
                admPropertyList.PutPropertyItemMask(entryWithoutCloning.Name, propertyItemMask.Value);
            }
        }
        return admPropertyList;
    }
}
