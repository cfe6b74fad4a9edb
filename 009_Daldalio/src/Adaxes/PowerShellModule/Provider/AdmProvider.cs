/*
 * Registers the PowerShell provider that exposes the directory as drives and navigable paths. Most
 * cmdlet entry points follow one pattern. They parse the path with ParsePath, which accepts only
 * paths whose Root is 0, then resolve it to an IProviderItem through ProviderItemFactory with the
 * provider's NetworkCredential, and delegate the work to that item. Any exception is turned into a
 * written error whose id starts with "AdmProvider:". Each dynamic-parameter method builds the
 * object that the matching operation later reads back from DynamicParameters. Path-string work
 * goes to a new ProviderPathParser on each call, and help text is looked up in the module's MAML
 * file.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Xml;
using System.Management.Automation;
using System.Management.Automation.Provider;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
  /// <summary>
  /// The declared capabilities let PowerShell pass ShouldProcess, Filter, Include, Exclude and
  /// Credential support through to this provider.
  /// </summary>
  [CmdletProvider(ProviderName,
    ProviderCapabilities.ShouldProcess|ProviderCapabilities.Filter|ProviderCapabilities.Include|ProviderCapabilities.Exclude|ProviderCapabilities.Credentials)]
  public class AdmProvider : BaseProvider
  {
    /// <summary>
    /// The name under which PowerShell registers and refers to the provider.
    /// </summary>
    public const string ProviderName = "AdaxesActiveDirectory";

    #region Security

    public override void GetSecurityDescriptor(string path, System.Security.AccessControl.AccessControlSections
      includeSections)
    {
      try
      {
        // Security calls resolve the item with a null property list. The root and service items
        // reject these calls, and that rejection is written as an error record here.
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, null, this, NetworkCredential);
        item.GetSecurityDescriptor(includeSections);
      }
      catch (Exception e)
      {
        // Errors are written rather than thrown, so one failing path does not end a pipeline that
        // covers many paths.
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("GetSecurityDescriptor"),
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
      }
    }

    public override void SetSecurityDescriptor(string path, System.Security.AccessControl.ObjectSecurity
      securityDescriptor)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, null, this, NetworkCredential);
        item.SetSecurityDescriptor(securityDescriptor);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("SetSecurityDescriptor"),
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
      }
    }

    #endregion Security

    #region Properties

    public override void GetProperty(string path, Collection<string> providerSpecificPickList)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, null, this, NetworkCredential);
        // The item writes its own output; the pick list is passed on unchanged.
        item.GetProperty(providerSpecificPickList);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("GetProperty"), ErrorRecordBuilder.GetErrorCategory(e),
          null);
        WriteError(errorRecord);
      }
    }

    public override object GetPropertyDynamicParameters(string path, Collection<string> providerSpecificPickList)
    {
      // PowerShell binds the user's values onto the returned object and exposes it later as
      // DynamicParameters, so the defaults only matter for values the user leaves out.
      CommonProviderParameters commonParameters = new CommonProviderParameters();
      InitDynamicParametersToDefault(commonParameters);
      return commonParameters;
    }

    public override void SetProperty(string path, PSObject propertyValue)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, null, this, NetworkCredential);
        // The cast gives null when the dynamic parameters are of another type. In that case all
        // three tables reach the item as null, and only propertyValue is applied.
        SetPropertyParameters parameters = DynamicParameters as SetPropertyParameters;
        Hashtable addPropertyValue = null;
        Hashtable removePropertyValue = null;
        Hashtable replacePropertyValue = null;
        if (parameters != null)
        {
          addPropertyValue = parameters.AddPropertyValue;
          removePropertyValue = parameters.RemovePropertyValue;
          replacePropertyValue = parameters.ReplacePropertyValue;
        }
        item.SetProperty(propertyValue, addPropertyValue, removePropertyValue, replacePropertyValue);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("SetProperty"), ErrorRecordBuilder.GetErrorCategory(e),
          null);
        WriteError(errorRecord);
      }
    }

    public override object SetPropertyDynamicParameters(string path, PSObject propertyValue)
    {
      SetPropertyParameters parameters = new SetPropertyParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    public override void ClearProperty(string path, Collection<string> propertyToClear)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, null, this, NetworkCredential);
        item.ClearProperty(propertyToClear);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("ClearProperty"), ErrorRecordBuilder.GetErrorCategory(e),
          null);
        WriteError(errorRecord);
      }
    }

    public override object ClearPropertyDynamicParameters(string path, Collection<string> propertyToClear)
    {
      CommonProviderParameters commonParameters = new CommonProviderParameters();
      InitDynamicParametersToDefault(commonParameters);
      return commonParameters;
    }

    #endregion Properties

    #region Help

    public override string GetHelpMaml(string helpItemName, string path)
    {
      // Splits the help item name at its first hyphen, e.g. "Get-ChildItem" gives verb "Get" and
      // noun "ChildItem". A name with no hyphen, or with nothing on one side of it, gets an empty
      // string back.
      string verb = null;
      string noun = null;
      if (!string.IsNullOrEmpty(helpItemName))
      {
        int separatorIndex = helpItemName.IndexOf("-", StringComparison.Ordinal);
        if (separatorIndex != -1)
        {
          verb = helpItemName.Substring(0, separatorIndex);
          noun = helpItemName.Substring(separatorIndex + 1);
        }
      }
      // Names with an apostrophe are refused because the verb and noun are placed inside
      // single-quoted XPath literals and would break the query.
      if (!string.IsNullOrEmpty(verb) && !string.IsNullOrEmpty(noun) &&
        verb.IndexOf('\'') == -1 && noun.IndexOf('\'') == -1)
      {
        XmlDocument helpDocument = new XmlDocument();
        CultureInfo culture = Host.CurrentUICulture;
        // The help file is read from a folder named after the host's UI culture under the module
        // base, e.g. "en-US". A missing file makes Load throw, and this method does not catch
        // that.
        helpDocument.Load(ProviderInfo.Module.ModuleBase +
          "\\" + culture +
          "\\" + ProviderInfo.HelpFile);
        XmlNamespaceManager nameSpaceMngr = new XmlNamespaceManager(helpDocument.NameTable);
        nameSpaceMngr.AddNamespace("command", "http://schemas.microsoft.com/maml/dev/command/2004/10");
        string helpXPath = @"/helpItems/ProviderHelp/CmdletHelpPaths/CmdletHelpPath/command:command[command:details/command:verb='" +
          verb + @"' and command:details/command:noun='" + noun + "']";
        // The first command node whose verb and noun both match is returned as outer XML; with no
        // match an empty string is returned.
        XmlNode node = helpDocument.SelectSingleNode(helpXPath, nameSpaceMngr);
        if (node != null)
          return node.OuterXml;
      }
      return string.Empty;
    }

    #endregion Help

    #region Drive overrides

    protected override PSDriveInfo NewDrive(PSDriveInfo drive)
    {
      // A null drive is reported as an error and null is returned instead of a drive.
      if (drive == null)
      {
        ErrorRecord errorRecord = new ErrorRecord(new ArgumentNullException("drive"), "AdmProvider:NewDrive:NullDrive",
          ErrorCategory.InvalidArgument, null);
        WriteError(errorRecord);
        return null;
      }
      // The drive is wrapped in DriveInfo so it can carry the path format chosen through the
      // FormatType dynamic parameter; without that parameter the DriveInfo default stays.
      DriveInfo info = new DriveInfo(drive);
      CommonProviderParameters parameters = DynamicParameters as CommonProviderParameters;
      if (parameters != null)
        info.PathFormat = parameters.FormatType;
      return info;
    }

    protected override object NewDriveDynamicParameters()
    {
      return new CommonProviderParameters();
    }

    protected override Collection<PSDriveInfo> InitializeDefaultDrives()
    {
      Collection<PSDriveInfo> resultDrives = new Collection<PSDriveInfo>();
      // One drive named Adaxes with root "Adaxes:" is created when the provider loads, with no
      // credential.
      PSDriveInfo info = new PSDriveInfo("Adaxes", ProviderInfo, "Adaxes:", null, null);
      resultDrives.Add(info);
      return resultDrives;
    }

    #endregion Drive overrides

    #region NavigationCmdletProvider overrides

    /// <summary>
    /// Only a FormatException from parsing marks the path invalid; any other exception escapes to
    /// the caller.
    /// </summary>
    protected override bool IsValidPath(string path)
    {
      try
      {
        ParsePath(path);
        return true;
      }
      catch (FormatException)
      {
        return false;
      }
    }

    protected override bool ItemExists(string path)
    {
      bool res;
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        // An empty property array asks for no attributes. ItemNotFoundException quietly yields
        // false, while any other failure is written as an error and also yields false.
        ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential);
        res = true;
      }
      catch (ItemNotFoundException)
      {
        res = false;
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, "AdmProvider:ItemExists",
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
        return false;
      }
      return res;
    }

    protected override void GetItem(string path)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        GetItemParameters parameters = DynamicParameters as GetItemParameters;
        string[] properties = null;
        if (parameters != null)
          properties = parameters.Properties;
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, properties, this, NetworkCredential);
        // WriteItemObject receives true when no properties were requested; an empty array counts
        // the same as null.
        item.WriteItemObject(((properties == null) || (properties.Length == 0)));
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, "AdmProvider:GetItem",
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
      }
    }

    protected override object GetItemDynamicParameters(string path)
    {
      GetItemParameters parameters = new GetItemParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    protected override bool HasChildItems(string path)
    {
      bool res;
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        // On any failure the error is written and the path is treated as having no children.
        res = ProviderItemFactory.Instance.GetItem(parsedPath, null, this, NetworkCredential).HasChildItems();
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("HasChildItems"),
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
        res = false;
      }
      return res;
    }

    protected override object RemoveItemDynamicParameters(string path, bool recurse)
    {
      CommonProviderParameters parameters = new CommonProviderParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    protected override void RemoveItem(string path, bool recurse)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential).Remove(recurse);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("RemoveItem"), ErrorRecordBuilder.GetErrorCategory(e),
          null);
        WriteError(errorRecord);
      }
    }

    protected override object RenameItemDynamicParameters(string path, string newName)
    {
      CommonProviderParameters parameters = new CommonProviderParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    protected override void RenameItem(string path, string newName)
    {
      try
      {
        // An empty new name is rejected before the path is parsed, and that rejection is written
        // as an error like any other.
        ExceptionHelper.ThrowIfNullOrEmpty(newName, "newName");
        ProviderPath parsedPath = ParsePath(path);
        ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential).Rename(newName);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("RenameItem"), ErrorRecordBuilder.GetErrorCategory(e),
          null);
        WriteError(errorRecord);
      }
    }

    protected override void NewItem(string path, string itemTypeName, object newItemValue)
    {
      try
      {
        // The last path segment is the name of the new child, and the rest, resolved against the
        // drive root, is the parent item that creates it.
        string name = GetChildName(path);
        string parentPath = GetParentPath(path, PSDriveInfo.Root);
        ProviderPath parsedPath = ParsePath(parentPath);
        ExceptionHelper.ThrowIfNullOrEmpty(itemTypeName, "itemTypeName");
        Hashtable properties = null;
        if (newItemValue != null)
        {
          // When newItemValue is given it must be a Hashtable of initial properties; any other
          // type fails with ArgumentException naming Hashtable.
          properties = newItemValue as Hashtable;
          if (properties == null)
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorParameterMustBeTypeTemplate,
              typeof(Hashtable).FullName), "newItemValue");
        }
        ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential).
          CreateChildItem(name, itemTypeName, properties);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("NewItem"), ErrorRecordBuilder.GetErrorCategory(e),
          null);
        WriteError(errorRecord);
      }
    }

    protected override object NewItemDynamicParameters(string path, string itemTypeName, object newItemValue)
    {
      CommonProviderParameters parameters = new CommonProviderParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    protected override void GetChildNames(string path, ReturnContainers returnContainers)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential);
        GetChildrenParameters parameters = DynamicParameters as GetChildrenParameters;
        // Filter, Include and Exclude come from the cmdlet's common provider properties;
        // parameters is null when the dynamic parameters are of another type.
        item.GetChildNames(returnContainers, Filter, Include, Exclude, parameters);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("GetChildNames"),
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
      }
    }

    protected override object GetChildNamesDynamicParameters(string path)
    {
      GetChildrenParameters parameters = new GetChildrenParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    protected override object GetChildItemsDynamicParameters(string path, bool recurse)
    {
      GetChildrenParameters parameters = new GetChildrenParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    protected override void GetChildItems(string path, bool recurse)
    {
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential);
        GetChildrenParameters parameters = DynamicParameters as GetChildrenParameters;
        item.GetChildItems(recurse, Filter, Include, Exclude, parameters);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("GetChildItems"),
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
      }
    }

    protected override void MoveItem(string path, string destination)
    {
      try
      {
        // The source item is resolved before the destination is parsed, so a missing source is
        // reported even if the destination is also malformed.
        ProviderPath parsedPath = ParsePath(path);
        IProviderItem item = ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential);
        ProviderPath parsedDestination = ParsePath(destination);
        item.Move(parsedDestination);
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("MoveItem"),
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
      }
    }

    protected override object MoveItemDynamicParameters(string path, string destination)
    {
      CommonProviderParameters parameters = new CommonProviderParameters();
      InitDynamicParametersToDefault(parameters);
      return parameters;
    }

    protected override string MakePath(string parent, string child)
    {
      // Each path-string helper builds a new parser, so it uses whatever CreateParserSettings
      // returns at the time of the call.
      ProviderPathParser parser = ProviderPathParser.CreateParser(CreateParserSettings());
      return parser.MakePath(parent, child);
    }

    protected override string GetChildName(string path)
    {
      ProviderPathParser parser = ProviderPathParser.CreateParser(CreateParserSettings());
      return parser.GetChildName(path);
    }

    protected override string GetParentPath(string path, string root)
    {
      ProviderPathParser parser = ProviderPathParser.CreateParser(CreateParserSettings());
      return parser.GetParentPath(path, root);
    }

    protected override string NormalizeRelativePath(string path, string basePath)
    {
      ProviderPathParser parser = ProviderPathParser.CreateParser(CreateParserSettings());
      return parser.NormalizeRelativePath(path, basePath);
    }

    protected override bool IsItemContainer(string path)
    {
      bool res;
      try
      {
        ProviderPath parsedPath = ParsePath(path);
        // On any failure the error is written and the path is treated as a non-container.
        res = ProviderItemFactory.Instance.GetItem(parsedPath, Array.Empty<string>(), this, NetworkCredential).IsContainer;
      }
      catch (Exception e)
      {
        ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId("IsItemContainer"),
          ErrorRecordBuilder.GetErrorCategory(e), null);
        WriteError(errorRecord);
        return false;
      }
      return res;
    }

    #endregion NavigationCmdletProvider overrides

    /// <summary>
    /// Narrows the base parser by rejecting any path whose Root is not 0 with FormatException,
    /// which IsValidPath turns into false.
    /// </summary>
    internal override ProviderPath ParsePath(string path)
    {
      ProviderPath parsedPath = base.ParsePath(path);
      if (parsedPath.Root != 0)
        throw new FormatException(Strings.ErrorProviderPathInvalid);
      return parsedPath;
    }

    /// <summary>
    /// Adds a prefix to the method name, e.g. "GetProperty" gives "AdmProvider:GetProperty";
    /// ItemExists and GetItem write the same form inline.
    /// </summary>
    private static string BuildErrorId(string methodName)
    {
      return "AdmProvider:" + methodName;
    }
  }
}
