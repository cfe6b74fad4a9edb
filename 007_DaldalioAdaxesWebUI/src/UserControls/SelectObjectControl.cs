/*
 * Lets the user pick directory objects. A directory drop-down sets the search base, a text box
 * takes a name, and a grid lists the results. On every load, and again on a search click,
 * SetGridSearchProperties asks SearchFilterBuild subscribers for a filter and hands it to the grid
 * together with a subtree scope and the base path. With AllowMultipleSelection on, the
 * selected-object panels and the OK and Cancel buttons become visible. The client component then
 * also gets their element IDs, an object-type map as JSON and icon locations. Several properties
 * forward to child controls. Operation results go to a viewer inside an update panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using System.Web.Script.Serialization;
using System.Web.Script.Services;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/SelectObjectControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SelectObjectControl")]
    public class SelectObjectControl : ScriptUserControlBase
    {
        /// <summary>
        /// Key for this event in the control's Events list. One static object serves every
        /// instance, while each instance keeps its own handler list.
        /// </summary>
        private static readonly Object searchFilterBuildKey = new Object();

        protected ScriptManager ScriptManager;
        protected Image DeleteIcon;
        protected HtmlGenericControl HeadTitle;
        protected DirectoryDropDownList DirectoryDropDownList;
        protected TextBox NameTextBox;
        protected CueTextBoxExtender NameTextBoxCueEx;
        protected Button SearchButton;
        protected UpdatePanel InfoMessageUpdatePanel;
        protected OperationResultViewer OperationResultViewer;
        protected UpdateProgress UpdateProgress;
        protected UpdatePanel UpdatePanel;
        protected DirectoryObjectGrid Grid;
        protected Panel SelectedObjectTitlePanel;
        protected Panel SelectedObjectContainerPanel;
        protected Panel NoSelectedObjectPanel;
        protected Panel SelectedObjectsPanel;
        protected Panel ButtonsPanel;
        protected Button OkButton;
        protected Button CancelButton;

        /// <summary>
        /// Handlers are kept in Events and called through OnSearchFilterBuild, which runs on each
        /// load and on each search click. A handler supplies the grid's filter by setting
        /// ResultFilter on the arguments.
        /// </summary>
        public event EventHandler<SearchFilterBuildEventArgs> SearchFilterBuild
        {
            add { Events.AddHandler(searchFilterBuildKey, value); }
            remove { Events.RemoveHandler(searchFilterBuildKey, value); }
        }

        /// <summary>
        /// Kept in view state, so the value survives postbacks; it is false when never set.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("allowMultipleSelection")]
        [DefaultValue(false)]
        public bool AllowMultipleSelection
        {
            get { return ViewStateAccessor.GetValue("AllowMultipleSelection", false); }
            set
            {
                ViewStateAccessor.SetValue("AllowMultipleSelection", value);
                // Reapplies panel visibility at once, so a change made after OnInit shows in this
                // render.
                SetAllowMultipleSelectionProperties();
            }
        }

        [ClientProperty]
        [ClientPropertyName("callbackFunctionName")]
        [RequiredProperty]
        [DefaultValue("")]
        public string CallbackFunctionName
        {
            get { return ViewStateAccessor.GetValue("CallbackFunctionName", String.Empty); }
            set { ViewStateAccessor.SetValue("CallbackFunctionName", value); }
        }

        /// <summary>
        /// Has no view-state slot of its own: it reads and writes the drop-down's
        /// ShowAllDirectoryItem. DefaultValue here is only metadata, and the real starting value is
        /// whatever the drop-down holds.
        /// </summary>
        [DefaultValue(true)]
        public Boolean CanSearchInAllDirectoryScope
        {
            get { return DirectoryDropDownList.ShowAllDirectoryItem; }
            set { DirectoryDropDownList.ShowAllDirectoryItem = value; }
        }
    
        [ClientProperty]
        [ClientPropertyName("deleteObjectIconUrl")]
        [UrlProperty]
        [DefaultValue("")]
        public string DeleteObjectIconUrl
        {
            get
            {
                return ViewStateAccessor.GetValue("DeleteObjectIconUrl", String.Empty);             
            }
            set
            {
                ViewStateAccessor.SetValue("DeleteObjectIconUrl", value);
            }
        }

        /// <summary>
        /// The value is held by the grid, not by this control; the same goes for
        /// RetrieveWellKnownSidsObject below.
        /// </summary>
        public string[] PropertyNamesSerializedToClientSide
        {
            get { return Grid.PropertyNamesSerializedToClientSide; }
            set { Grid.PropertyNamesSerializedToClientSide = value; }
        }

        public bool RetrieveWellKnownSidsObject
        {
            get { return Grid.RetrieveWellKnownSidsObject; }
            set { Grid.RetrieveWellKnownSidsObject = value; }
        }

        /// <summary>
        /// The current selection of the directory drop-down; SetGridSearchProperties reads it on
        /// each call.
        /// </summary>
        public string SearchBaseObjectPath
        {
            get { return DirectoryDropDownList.SelectedObjectPath; }
        }

        public string SearchObjectName
        {
            get
            {
                // While the cue extender reports the text box as unchanged, this returns an empty
                // string instead of the box's text.
                if (!NameTextBoxCueEx.TextBoxWasChanged)
                {
                    return String.Empty;
                }

                return NameTextBox.Text;
            }
        }

        public string Title
        {
            get { return Page.Title; }
            // Writes both the visible heading, with a trailing colon, and the page title. For
            // example, "Select group" shows as "Select group:".
            set
            {
                HeadTitle.InnerText = value + ":";
                Page.Title = value;
            }
        }

        /// <summary>
        /// One serializer cached for all instances of the control and built on first use.
        /// </summary>
        private static JavaScriptSerializer serializer;
        private static JavaScriptSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    var newSerializer = new JavaScriptSerializer();
                    // Registers the converter that handles the DirectoryObjectType values put into
                    // the object-type map.
                    newSerializer.RegisterConverters(
                        new[] { new DirectoryObjectTypeConverter() });

                    // Stores the new serializer only if the field is still null. When two requests
                    // race, both build one, the first stored wins and the other is dropped, so
                    // every caller gets the same instance.
                    System.Threading.Interlocked.CompareExchange(
                        ref serializer, newSerializer, null);
                }

                return serializer;
            }
        }

        public void SetRootDomains(ICollection<ManagedDomain> domains, string selectedDomain)
        {
            DirectoryDropDownList.SetRootDomains(domains, selectedDomain);
        }

        /// <summary>
        /// The grid's client ID is always passed. Everything below it is added only in
        /// multiple-selection mode, where the client also gets the selected-objects panels, the OK
        /// and Cancel buttons, the type map and the icon locations.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("selectObjectGridID", Grid.GridViewScriptControlID);

            if (AllowMultipleSelection)
            {
                descriptor.AddElementProperty("noSelectedObjectsPanel", NoSelectedObjectPanel.ClientID);
                descriptor.AddElementProperty("selectedObjectsPanel", SelectedObjectsPanel.ClientID);
                descriptor.AddElementProperty("okButton", OkButton.ClientID);
                descriptor.AddElementProperty("cancelButton", CancelButton.ClientID);

                // Built from the current page theme: with a theme named Blue, this resolves
                // ~/App_Themes/Blue/Images/ObjectTypeIcons to a client URL.
                descriptor.AddProperty(
                    "objectTypeIconsDir",
                    this.ResolveUrl("~/App_Themes/" + this.Page.Theme + "/Images/ObjectTypeIcons"));

               // Keys are lowercased with the invariant culture, so "User" becomes "user". Two
               // configured names that differ only in case would make Add throw.
               var types = new Dictionary<string, DirectoryObjectType>();
               foreach (string name in WebConfig.Current.ObjectTypeNames)
               {
                   var type = WebConfig.Current.GetObjectType(name);
                   types.Add(name.ToLower(CultureInfo.InvariantCulture), type);
               }
               // The map goes to the client as a single JSON string, not as a nested object.
               descriptor.AddProperty("objectTypes", Serializer.Serialize(types));
               // A bare icon file name, not a resolved URL.
               descriptor.AddProperty("unknownObjectTypeIcon", UnknownObjectInfo.SmallIcon);
               // ResolveUrl turns the image's app-relative path into a URL the browser can use.
               descriptor.AddProperty("deleteObjectIcon", ResolveUrl(DeleteIcon.ImageUrl));
            }
        }

        /// <summary>
        /// Both DisplayResult overloads hand the result to the viewer and then call Update, so the
        /// message panel refreshes during an asynchronous postback.
        /// </summary>
        protected override void DisplayResult(BatchOperationResult result)
        {
            OperationResultViewer.BatchOperationResult = result;
            InfoMessageUpdatePanel.Update();
        }

        protected override void DisplayResult(OperationResult result)
        {
            OperationResultViewer.OperationResult = result;
            InfoMessageUpdatePanel.Update();
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            OkButton.Text = Strings.Ok;
            CancelButton.Text = Strings.Cancel;

            // Only fills in a default, so a title set before this step is kept.
            if (String.IsNullOrEmpty(Title))
            {
                Title = (string)GetLocalResourceObject("SelectObject");
            }

            // Text the grid shows when a search finds nothing.
            Grid.NoObjectsMessage = (string)GetLocalResourceObject("NoObjectsFound");
        }

        /// <summary>
        /// Sets up the drop-down, hooks the search button and picks the grid's visible columns,
        /// then applies multiple-selection visibility for the current value.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            DirectoryDropDownList.RollupButtonDirection = HorizontalPosition.Left;
            DirectoryDropDownList.DropDownListWidth = new Unit(250, UnitType.Pixel);

            SearchButton.Click += SearchButton_Click;

            Grid.SetVisibleColumns(new[] { "Parent", "Description" });

            // The null checks in SetAllowMultipleSelectionProperties let the setter run before the
            // panels exist. This call applies the visibility here as well.
            SetAllowMultipleSelectionProperties();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs on every request, postbacks included, so the grid searches with the current
            // drop-down selection and handler filter.
            SetGridSearchProperties();
        }

        protected virtual void OnSearchFilterBuild(SearchFilterBuildEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            // Handlers run in subscription order. With none attached, ResultFilter keeps the value
            // the arguments were created with.
            EventHandler<SearchFilterBuildEventArgs> searchFilterBuild = (EventHandler<SearchFilterBuildEventArgs>)Events[searchFilterBuildKey];
            if (searchFilterBuild != null)
            {
                searchFilterBuild(this, args);
            }
        }

        /// <summary>
        /// Panels may still be null when the property is set early, hence the checks.
        /// </summary>
        private void SetAllowMultipleSelectionProperties()
        {
            if (SelectedObjectTitlePanel != null)
            {
                SelectedObjectTitlePanel.Visible = AllowMultipleSelection;
            }

            if (SelectedObjectContainerPanel != null)
            {
                SelectedObjectContainerPanel.Visible = AllowMultipleSelection;
            }

            if (ButtonsPanel != null)
            {
                ButtonsPanel.Visible = AllowMultipleSelection;
            }
        }

        private void SetGridSearchProperties()
        {
            var args = new SearchFilterBuildEventArgs();
            OnSearchFilterBuild(args);

            // Whatever the last handler left in ResultFilter becomes the grid's filter.
            Grid.SearchFilter = args.ResultFilter;

            // Searches always cover the whole subtree under the base, never a single level.
            Grid.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

            AdsPath path = new AdsPath(SearchBaseObjectPath);
            // A root DSE selection is passed to the grid as an empty string; every other path is
            // passed unchanged.
            if (path.PathType == AdsPathType.RootDse)
            {
                Grid.SearchBaseObjectPath = String.Empty;
            }
            else
            {
                Grid.SearchBaseObjectPath = SearchBaseObjectPath;
            }
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
            SetGridSearchProperties();
            // This runs after OnLoad has already set the same properties. Resetting PageIndex
            // makes a new search start on its first page instead of keeping the old page number.
            Grid.PageIndex = 0;
        }

    }
}
