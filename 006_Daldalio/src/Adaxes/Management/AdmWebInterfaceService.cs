namespace Daldalio.Adaxes.Management;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;

/// <summary>
/// Represents Adaxes Web Interface service's settings.
/// </summary>
[DirectoryObjectType("adm-WebUISettings")]
public class AdmWebInterfaceService : AdmObject, IAdmWebInterfaceService
{
    #region Private Static Members

    /// <summary>
    /// Both the plain and the pipelined class report this type info, so the pipelined wrapper
    /// exposes the same IAdmWebInterfaceService contract.
    /// </summary>
    private static readonly AdmObjectTypeInfo objectTypeInfo =
        new(typeof(AdmWebInterfaceServicePipelined), typeof(IAdmWebInterfaceService));

    #endregion Private Static Members

    #region Public Constructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public AdmWebInterfaceService()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="objectInfo">The object information using which the object
    /// is bound to the AD repository.</param>
    /// <param name="entry">Object attributes.</param>
    public AdmWebInterfaceService(
        AdmObjectInfo objectInfo,
        AdmSearchResult entry) : base(objectInfo, entry)
    {
    }

    #endregion Public Constructors

    #region Public Events

    /// <summary>
    /// Occurs when the Web Interface information is changed.
    /// </summary>
    public static event EventHandler InformationChanged;

    #endregion Public Events

    #region Public Properties

    /// <summary>
    /// Gets or sets the Web Interface configuration URL which is used
    /// in constructing an email approval request notification.
    /// The URL should direct to the Web Interface configured as a Target.
    /// </summary>
    public string ApplicationBaseUri
    {
        // The value lives inside the multi-valued msDS-Settings attribute, not in an attribute of
        // its own. If no entry is stored, the getter returns an empty string rather than null.
        get => AdmWebUIServiceHelper.GetApplicationBaseUri(this);
        set => AdmWebUIServiceHelper.SetApplicationBaseUri(this, value);
    }

    /// <summary>
    /// Gets or sets the URL template for opening an object in Adaxes Web Interface.
    /// </summary>
    public string ShowObjectPathTemplate
    {
        // This is kept in the same msDS-Settings keyword list as ApplicationBaseUri, so writing
        // one setting rewrites the whole list.
        get => AdmWebUIServiceHelper.GetShowObjectPathTemplate(this);
        set => AdmWebUIServiceHelper.SetShowObjectPathTemplate(this, value);
    }

    /// <summary>
    /// Gets <see cref="AdmObjectTypeInfo"/> for the current object.
    /// </summary>
    public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

    #endregion Public Properties

    #region Protected Methods

    /// <summary>
    /// Creates the object in AD repository.
    /// </summary>
    /// <param name="writePropertiesContext">Write-properties-context to use.</param>
    protected override void CreateObject(WritePropertiesContext writePropertiesContext)
    {
        // The event is raised only after the base call returns, so a failed create never notifies
        // subscribers.
        base.CreateObject(writePropertiesContext);
        OnInformationChanged(EventArgs.Empty);
    }

    [ExcludeFromCodeCoverage]
    protected override AdmObjectPipelined CreatePipelinedObject() => new AdmWebInterfaceServicePipelined(this);

    /// <summary>
    /// Performs interaction with AD repository for deleting the object.
    /// <see cref="AdmObject.DeleteObject"/>
    /// </summary>
    /// <param name="deleteSubtree">Specifies whether to delete subtree.</param>
    protected override void DeleteEntry(bool deleteSubtree)
    {
        // Subscribers are told only once the entry is actually gone; an exception from the base
        // call skips the notification.
        base.DeleteEntry(deleteSubtree);
        OnInformationChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Raises the InformationChanged event.
    /// </summary>
    /// <param name="args">Event arguments.</param>
    protected static void OnInformationChanged(EventArgs args)
    {
        // The event is static, so the sender is the type rather than an instance, and every
        // instance's create, modify and delete reaches the same subscribers.
        if (InformationChanged != null)
            InformationChanged(typeof(AdmWebInterfaceService), args);
    }

    /// <summary>
    /// Saves the object to the directory.
    /// </summary>
    /// <param name="writePropertiesContext">Write-properties-context to use.</param>
    protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
    {
        // The notification follows the save, so listeners that reread the settings see the new
        // values.
        base.ModifyObject(writePropertiesContext);
        OnInformationChanged(EventArgs.Empty);
    }

    #endregion Protected Methods
}

/// <summary>
/// This is exposed to COM so that script clients reach the same msDS-Settings logic through the
/// shared helper.
/// </summary>
[ComVisible(true)]
public class AdmWebInterfaceServicePipelined : AdmObjectPipelined, IAdmWebInterfaceService
{
    public AdmWebInterfaceServicePipelined(AdmWebInterfaceService nonPipelinedObject) : base(nonPipelinedObject)
    {
    }

    /// <summary>
    /// Gets or sets the Web Interface configuration URL which is used
    /// in constructing an email approval request notification.
    /// The URL should direct to the Web Interface configured as a Target.
    /// </summary>
    public string ApplicationBaseUri
    {
        [ExcludeFromCodeCoverage]
        get => AdmWebUIServiceHelper.GetApplicationBaseUri(this);

        [ExcludeFromCodeCoverage]
        set => AdmWebUIServiceHelper.SetApplicationBaseUri(this, value);
    }

    /// <summary>
    /// Gets or sets the URL template for opening an object in Adaxes Web Interface.
    /// </summary>
    public string ShowObjectPathTemplate
    {
        [ExcludeFromCodeCoverage]
        get => AdmWebUIServiceHelper.GetShowObjectPathTemplate(this);

        [ExcludeFromCodeCoverage]
        set => AdmWebUIServiceHelper.SetShowObjectPathTemplate(this, value);
    }
}

/// <summary>
/// The helper works on the interface so that the plain and pipelined objects share one
/// read-modify-write path over msDS-Settings.
/// </summary>
internal static class AdmWebUIServiceHelper
{
    #region Private Const Members

    private const string keywordApplicationBaseUri = "ApplicationBaseUri";
    private const string keywordShowObjectPathTemplate = "ShowObjectPathTemplate";

    #endregion Private Const Members

    #region Public Static Methods

    public static string GetApplicationBaseUri(IAdmWebInterfaceService obj)
    {
        // A missing key returns an empty string, which matches the setter treating empty as
        // "remove".
        return GetSettings(obj).TryGetValue(keywordApplicationBaseUri, out var applicationBaseUri)
            ? applicationBaseUri
            : string.Empty;
    }

    public static void SetApplicationBaseUri(IAdmWebInterfaceService obj, string? value)
    {
        var settings = GetSettings(obj);

        // Null and empty both remove the key instead of storing a blank entry, so reading it back
        // still gives an empty string.
        if (!string.IsNullOrEmpty(value))
        {
            settings[keywordApplicationBaseUri] = value;
        }
        else
        {
            settings.Remove(keywordApplicationBaseUri);
        }

        // The other keywords parsed from msDS-Settings are written back unchanged; only this key
        // is touched.
        SetSettings(obj, settings);
    }

    public static string GetShowObjectPathTemplate(IAdmWebInterfaceService obj)
    {
        return GetSettings(obj).TryGetValue(keywordShowObjectPathTemplate, out var showObjectPathTemplate)
            ? showObjectPathTemplate
            : string.Empty;
    }

    public static void SetShowObjectPathTemplate(IAdmWebInterfaceService obj, string? value)
    {
        var settings = GetSettings(obj);

        // This follows the same rule as the base URI setter: empty or null deletes the keyword.
        if (!string.IsNullOrEmpty(value))
        {
            settings[keywordShowObjectPathTemplate] = value;
        }
        else
        {
            settings.Remove(keywordShowObjectPathTemplate);
        }

        SetSettings(obj, settings);
    }

    #endregion Public Static Methods

    private static IDictionary<string, string> GetSettings(IAdmWebInterfaceService obj)
    {
        string[] settings;
        try
        {
            settings = AdsiConvert.ToArray<string>(((IADs)obj).GetEx("msDS-Settings"));
        }
        catch (COMException e)
        {
            // This HRESULT is the ADSI "property not found" code. An absent attribute is treated
            // as an empty list, and every other COM error propagates.
            if (e.ErrorCode != unchecked((int)0x8000500D))//Property not found
                throw;

            settings = [];
        }

        // Parse turns the raw keyword strings into a key/value map. Setters change this map and
        // hand it back to SetSettings.
        return ServiceLocation.KeywordsProcessor.Parse(settings);
    }

    /// <summary>
    /// Put only stages the value in the property cache; nothing reaches the directory until the
    /// caller saves the object.
    /// </summary>
    private static void SetSettings(IAdmWebInterfaceService obj, IDictionary<string, string> settings)
    {
        var valueCollection = ServiceLocation.KeywordsProcessor.Assemble(settings);
        // ADSI Put expects an object array for a multi-valued attribute, so the assembled strings
        // are copied into one.
        var values = new object[valueCollection.Count];
        var i = 0;
        foreach (var entry in valueCollection)
        {
            values[i] = entry;
            ++i;
        }

        ((IADs)obj).Put("msDS-Settings", values);
    }
}
