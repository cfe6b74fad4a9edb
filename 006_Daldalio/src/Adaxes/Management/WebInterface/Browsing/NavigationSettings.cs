/*
 * Holds the web interface navigation settings: where the browse dialog is offered, which top-level
 * nodes are shown and where directory paths are displayed, each stored as an XML attribute or
 * element and mapped to NavigationSettingsDto. A legacy single topLevelNode reference is still
 * read from XML; ToDto presents it as a one-item node list in place of TopLevelNodes, and FromDto
 * clears it, so saving a DTO back completes the move to TopLevelNodes. The top-level roots are
 * registered as child containers, and the legacy reference is handed to the context after
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Browsing;

[XmlRoot("browsingNavigationSettings", Namespace = AdaxesXml.NamespaceUri)]
public class NavigationSettings : ConfigurationSettingsContainer
{
    private bool browseDialogEnabled;
    private bool browseDialogInADSearchEnabled;
    private bool browseDialogInSelectObjectEnabled;
    private bool browseDialogInMainMenuEnabled;
    private bool browseDialogInMainMenuDisplayADNodeEnabled;
    private bool browseDialogInMainMenuDisplayBuNodeEnabled;
    private bool topLevelNodesEnabled;
    /// <summary>
    /// May be null; nothing in this class replaces it with an empty array.
    /// </summary>
    private DirectoryRoot[] topLevelNodes;
    private bool adPathsEnabled;
    private bool adPathsInObjectViewEnabled;
    private bool adPathsInMouseoverHintEnabled;
    private bool adPathsInAutocompleteItemsEnabled;
    /// <summary>
    /// Legacy single top-level node, filled from the topLevelNode attribute through
    /// TopLevelNodeSerialized and exposed through TopLevelNode.
    /// </summary>
    [Obsolete("Deprecated since Adaxes 2024. Use TopLevelNodes instead")]
    private AdmObjectReference topLevelNode;

    [XmlAttribute("browseDialogEnabled")]
    public bool BrowseDialogEnabled
    {
        get { return this.browseDialogEnabled; }
        set { this.browseDialogEnabled = value; }
    }

    [XmlAttribute("browseDialogInADSearchEnabled")]
    public bool BrowseDialogInADSearchEnabled
    {
        get { return this.browseDialogInADSearchEnabled; }
        set { this.browseDialogInADSearchEnabled = value; }
    }

    [XmlAttribute("browseDialogInSelectObjectEnabled")]
    public bool BrowseDialogInSelectObjectEnabled
    {
        get { return this.browseDialogInSelectObjectEnabled; }
        set { this.browseDialogInSelectObjectEnabled = value; }
    }

    [XmlAttribute("browseDialogInMainMenuEnabled")]
    public bool BrowseDialogInMainMenuEnabled
    {
        get { return this.browseDialogInMainMenuEnabled; }
        set { this.browseDialogInMainMenuEnabled = value; }
    }

    [XmlAttribute("browseDialogInMainMenuDisplayADNodeEnabled")]
    public bool BrowseDialogInMainMenuDisplayADNodeEnabled
    {
        get { return this.browseDialogInMainMenuDisplayADNodeEnabled; }
        set { this.browseDialogInMainMenuDisplayADNodeEnabled = value; }
    }

    [XmlAttribute("browseDialogInMainMenuDisplayBUNodeEnabled")]
    public bool BrowseDialogInMainMenuDisplayBuNodeEnabled
    {
        get { return this.browseDialogInMainMenuDisplayBuNodeEnabled; }
        set { this.browseDialogInMainMenuDisplayBuNodeEnabled = value; }
    }

    [XmlAttribute("topLevelNodesEnabled")]
    public bool TopLevelNodesEnabled
    {
        get { return this.topLevelNodesEnabled; }
        set { this.topLevelNodesEnabled = value; }
    }

    [XmlArray("topLevelNodes", Namespace = AdaxesXml.NamespaceUri)]
    [XmlArrayItem("add", typeof(DirectoryRoot))]
    public DirectoryRoot[] TopLevelNodes
    {
        get { return this.topLevelNodes; }
        set { this.topLevelNodes = value; }
    }

    [XmlAttribute("adPathsEnabled")]
    public bool ADPathsEnabled
    {
        get { return this.adPathsEnabled; }
        set { this.adPathsEnabled = value; }
    }

    [XmlAttribute("adPathsInObjectViewEnabled")]
    public bool ADPathsInObjectViewEnabled
    {
        get { return this.adPathsInObjectViewEnabled; }
        set { this.adPathsInObjectViewEnabled = value; }
    }

    [XmlAttribute("adPathsInMouseoverHintEnabled")]
    public bool ADPathsInMouseoverHintEnabled
    {
        get { return this.adPathsInMouseoverHintEnabled; }
        set { this.adPathsInMouseoverHintEnabled = value; }
    }

    [XmlAttribute("adPathsInAutocompleteItemsEnabled")]
    public bool ADPathsInAutocompleteItemsEnabled
    {
        get { return this.adPathsInAutocompleteItemsEnabled; }
        set { this.adPathsInAutocompleteItemsEnabled = value; }
    }

    #region Methods

    public NavigationSettingsDto ToDto(WebInterfaceConvertToDtoOptions options)
    {
        var topLevelNodesEnabled = false;
        DirectoryRootDto[] topLevelNodes = null;

#pragma warning disable CS0618 // Type or member is obsolete
        // The legacy reference wins when present: the DTO then reports TopLevelNodesEnabled as
        // true and a single root wrapping that reference, and this object's TopLevelNodesEnabled
        // and TopLevelNodes are ignored.
        if (this.TopLevelNode != null)
        {
            topLevelNodesEnabled = true;
            topLevelNodes = new[]
            {
                new DirectoryRootDto
                {
                    Container = this.TopLevelNode?.ToDto()
                },
            };
        }
        else
        {
            topLevelNodesEnabled = this.TopLevelNodesEnabled;
            // Without a legacy node, the flag is passed through and the roots are converted by
            // DirectoryRoot.ToDto with the given options.
            topLevelNodes = DirectoryRoot.ToDto(this.TopLevelNodes, options);
        }
#pragma warning restore CS0618 // Type or member is obsolete
        
        var dto = new NavigationSettingsDto
        {
            BrowsingEnabled = this.BrowseDialogEnabled,
            BrowsingInSearch = this.BrowseDialogInADSearchEnabled,
            BrowsingInObjectSelection = this.BrowseDialogInSelectObjectEnabled,
            BrowsingInMainMenu = this.BrowseDialogInMainMenuEnabled,
            BrowsingInMainMenuDirectoryNode = this.BrowseDialogInMainMenuDisplayADNodeEnabled,
            BrowsingInMainMenuBusinessUnitsNode = this.BrowseDialogInMainMenuDisplayBuNodeEnabled,
            TopLevelNodesEnabled = topLevelNodesEnabled,
            TopLevelNodes = topLevelNodes,
            PathsEnabled = this.ADPathsEnabled,
            PathsInObjectViews = this.ADPathsInObjectViewEnabled,
            PathsInMouseoverPopups = this.ADPathsInMouseoverHintEnabled,
            PathInObjectSelection = this.ADPathsInAutocompleteItemsEnabled,
        };

        return dto;
    }

    public void FromDto(NavigationSettingsDto dto)
    {
        // BrowsingEnabled, PathsEnabled and TopLevelNodesEnabled are always overwritten. Nullable
        // values are applied only when HasValue is true, so a DTO that leaves, for example,
        // BrowsingInSearch null keeps the stored BrowseDialogInADSearchEnabled.
        this.BrowseDialogEnabled = dto.BrowsingEnabled;

        if (dto.BrowsingInMainMenu.HasValue)
        {
            this.BrowseDialogInMainMenuEnabled = dto.BrowsingInMainMenu.Value;
        }
        if (dto.BrowsingInMainMenuDirectoryNode.HasValue)
        {
            this.BrowseDialogInMainMenuDisplayADNodeEnabled = dto.BrowsingInMainMenuDirectoryNode.Value;
        }
        if (dto.BrowsingInMainMenuBusinessUnitsNode.HasValue)
        {
            this.BrowseDialogInMainMenuDisplayBuNodeEnabled = dto.BrowsingInMainMenuBusinessUnitsNode.Value;
        }

        if (dto.BrowsingInSearch.HasValue)
        {
            this.BrowseDialogInADSearchEnabled = dto.BrowsingInSearch.Value;
        }
        if (dto.BrowsingInObjectSelection.HasValue)
        {
            this.BrowseDialogInSelectObjectEnabled = dto.BrowsingInObjectSelection.Value;
        }

        this.ADPathsEnabled = dto.PathsEnabled;

        if (dto.PathsInObjectViews.HasValue)
        {
            this.ADPathsInObjectViewEnabled = dto.PathsInObjectViews.Value;
        }
        if (dto.PathsInMouseoverPopups.HasValue)
        {
            this.ADPathsInMouseoverHintEnabled = dto.PathsInMouseoverPopups.Value;
        }
        if (dto.PathInObjectSelection.HasValue)
        {
            this.ADPathsInAutocompleteItemsEnabled = dto.PathInObjectSelection.Value;
        }

        this.TopLevelNodesEnabled = dto.TopLevelNodesEnabled;
        // TopLevelNodes is replaced as a whole with whatever DirectoryRoot.FromDto builds from the
        // DTO.
        this.TopLevelNodes = DirectoryRoot.FromDto(dto.TopLevelNodes);

#pragma warning disable CS0618 // Type or member is obsolete
        // Clearing the legacy reference makes the next ToDto read TopLevelNodes; otherwise the old
        // single node would still take precedence.
        this.TopLevelNode = null;
#pragma warning restore CS0618 // Type or member is obsolete
    }

    #endregion

    #region ConfigurationSettingsContainer Members

    protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
    {
        if (children == null)
            throw new ArgumentNullException("children");

        // Base children are added first, then each top-level root, so the roots are listed among
        // this container's children; a null or empty array adds nothing.
        base.AddChildContainers(children);

        if (this.topLevelNodes != null && this.topLevelNodes.Length > 0)
        {
            foreach (var item in this.topLevelNodes)
            {
                children.Add(item);
            }
        }
    }

    internal override void AfterDeserialization(IAfterDeserializationContext context)
    {
        if (context == null)
            throw new ArgumentNullException("context");

        base.AfterDeserialization(context);

        // The legacy reference is passed even when null, so the context can resolve it after
        // loading.
        context.AddAdmObjectReferencesToResolve(topLevelNode);
    }

    #endregion

    #region Obsolete

    [XmlIgnore]
    [Obsolete("Deprecated since Adaxes 2024. Use TopLevelNodes instead")]
    public Interop.Adsi.IAdmObjectReference TopLevelNode
    {
        get { return this.topLevelNode; }
        set
        {
            // Null clears the reference; any other value is converted through
            // AdmObjectReference.ToAdmObjectReference before it is stored.
            if (value == null)
            {
                this.topLevelNode = null;
                return;
            }

            this.topLevelNode = AdmObjectReference.ToAdmObjectReference(value);
        }
    }

    [XmlAttribute("topLevelNode")]
    public string TopLevelNodeSerialized
    {
        // The XML form is the reference's serialized string; an unset reference yields null, and
        // XmlSerializer writes no attribute for a null string, so the legacy attribute is no
        // longer written once the reference is cleared.
        get { return this.topLevelNode?.Serialize(); }
        // The reference is rebuilt from the attribute string; when the attribute is missing, the
        // setter is not called and the field stays null.
        set { this.topLevelNode = value == null ? null : new AdmObjectReference(value); }
    }

    #endregion
}
