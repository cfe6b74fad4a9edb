/*
 * Abstract base for directory object grids that drives a presenter (DirectoryObjectGridPresenter)
 * through the IDirectoryObjectGrid interface. Subclasses provide the grid, panels, action links,
 * balloons and export button through abstract properties. The base wires their events and passes
 * their client IDs to the client script component. It works out which directory properties a query
 * needs from fixed auxiliary names, the client-serialized names and each visible column. It also
 * resolves the rows the user selected into DirectoryObjectInfo objects by ADS path, adding
 * placeholders for paths the search did not return. Add-to-basket, delete and export clicks go to
 * the presenter; add and delete then rebind the grid.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Export;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Views;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    [ClientScriptComponentType("Daldalio.Adaxes.DirectoryObjectGridBaseControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/DirectoryObjectGridBaseControl.js")]
    public abstract class DirectoryObjectGridBase
        : GridControl<IDirectoryObjectGrid>,
          IDirectoryObjectGrid
    {
        #region IDirectoryObjectGrid Members

        /// <summary>
        /// Explicit interface members let the presenter reach the protected FetchSelectedObjects
        /// and SendFile.
        /// </summary>
        ICollection<DirectoryObjectInfo> IDirectoryObjectGrid.FetchSelectedObjects()
        {
            return FetchSelectedObjects();
        }

        void IDirectoryObjectGrid.SendFile(string filename, string contentType, byte[] content)
        {
            SendFile(filename, contentType, content);
        }

        #endregion

        #region Properties

        public bool AutoGenerateSelectCheckBoxes
        {
            get { return GridView.AutoGenerateSelectCheckBoxes; }
            set { GridView.AutoGenerateSelectCheckBoxes = value; }
        }

        public bool AutoGenerateFavoriteTriggers
        {
            get { return DirectoryGridView.AutoGenerateFavoriteTriggers; }
            set { DirectoryGridView.AutoGenerateFavoriteTriggers = value; }
        }

        public HorizontalPosition ColumnChooserHorizontalPosition
        {
            get { return GridView.ColumnChooser.HorizontalPosition; }
            set { GridView.ColumnChooser.HorizontalPosition = value; }
        }

        public bool IsEmpty
        {
            get { return (GridView.Rows.Count == 0); }
        }

        public string GridViewScriptControlID
        {
            get { return GridView.ClientID; }
        }

        /// <summary>
        /// Gets or sets the names of properties
        /// that are sent to the client side
        /// when grid refreshing.
        /// </summary>
        /// <remarks>
        /// <para>"mail" is always added to the
        /// serialized properties.</para>
        /// </remarks>
        public string[] PropertyNamesSerializedToClientSide
        {
            get
            {
                return DirectoryGridView.PropertyNamesSerializedToClientSide;
            }

            // Whatever is passed in, "mail" ends up in the list. For example, ["cn", "Mail"] is
            // kept as is because the check ignores case, ["cn"] becomes ["cn", "mail"], and null
            // becomes ["mail"]. Every assignment then calls RebuildRequeredProperties so the
            // loaded properties follow the new list.
            set
            {
                List<string> propertyNames = new List<string>();
                if (value != null)
                {
                    bool containsMail = false;
                    propertyNames.Capacity = value.Length + 1; // reserve "Mail" for extra

                    foreach (string propertyName in value)
                    {
                        if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "mail"))
                        {
                            containsMail = true;
                            break;
                        }
                    }

                    propertyNames.AddRange(value);

                    if (!containsMail)
                    {
                        propertyNames.Add("mail");
                    }

                    DirectoryGridView.PropertyNamesSerializedToClientSide =
                        propertyNames.ToArray();
                }
                else
                {
                    DirectoryGridView.PropertyNamesSerializedToClientSide = new string[] {"mail"};
                }
                RebuildRequeredProperties();
            }
        }

        /// <summary>
        /// Stored in view state with an empty default; when empty, OnPreRender falls back to the
        /// current raw URL.
        /// </summary>
        public string ReturnUrl
        {
            get { return ViewStateAccessor.GetValue("ReturnUrl", string.Empty); }
            set { ViewStateAccessor.SetValue("ReturnUrl", value); }
        }

        public bool ShowHeader
        {
            get { return GridView.ShowHeader; }
            set { GridView.ShowHeader = value; }
        }

        protected DirectoryGridView DirectoryGridView
        {
            get { return (DirectoryGridView)GridView; }
        }

        #endregion

        #region Overrides

        protected override void BuildScriptDescriptor(
            ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("gridControlID", GridView.ClientID);
            descriptor.AddProperty("gridChildActionsElementID", SelectedObjectActionsPanel.ClientID);
            // Only the add-to-basket button and its balloon may be null here; every other control
            // is dereferenced without a check.
            if (AddToBasketLinkButton != null)
            {
                descriptor.AddProperty("addToBasketLinkID", AddToBasketLinkButton.ClientID);
            }
            if (AddToBasketLinkBalloonExtender != null)
            {
                descriptor.AddProperty("addToBasketLinkBalloonID", AddToBasketLinkBalloonExtender.ClientID);
            }
            descriptor.AddProperty("deleteObjectsLinkID", DeleteObjectsLinkButton.ClientID);
            descriptor.AddProperty("deleteObjectsLinkBalloonID", DeleteObjectsLinkBalloonExtender.ClientID);
            descriptor.AddProperty("printObjectsLinkID", PrintObjectsLink.ClientID);
            descriptor.AddProperty("printObjectsLinkBalloonID", PrintObjectsLinkBalloonExtender.ClientID);
            descriptor.AddProperty("sendMailLinkID", SendMailLink.ClientID);
            descriptor.AddProperty("sendMailLinkBalloonID", SendMailLinkBalloonExtender.ClientID);
            descriptor.AddProperty("exportRollupButtonID", ExportRollupButton.ClientID);
            descriptor.AddProperty("exportRollupButtonBalloonID", ExportBalloonExtender.ClientID);
            descriptor.AddProperty("gridUrlParamEmail", "email");
        }

        protected override GridControlPresenter<IDirectoryObjectGrid> CreatePresenter()
        {
            return new DirectoryObjectGridPresenter(this);
        }

        /// <summary>
        /// Gets a list of names properties to query when retrieves a list
        /// of directory objects.
        /// </summary>
        /// <param name="addAuxiliaryProperties">
        /// If set to <c>true</c>, the auxiliary properties and the properties
        /// serialized to the client side are added.
        /// </param>
        protected IList<string> GetRequiredProperties(bool addAuxiliaryProperties)
        {
            List<string> properties = new List<string>();

            if (addAuxiliaryProperties)
            {
                properties.Add("objectClass");
                properties.Add("objectGuid");
                properties.Add("userAccountControl");
                properties.AddRange(PropertyNamesSerializedToClientSide);
            }

            for (int i = 0; i < GridView.Columns.Count; i++)
            {
                IGridColumn column = GridView.Columns[i] as IGridColumn;
                if (column != null && GridView.Columns[i].Visible)
                {
                    properties.AddRange(column.GetRequiredProperties());
                }
            }

            return properties;
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();
            ExportRollupButton.Title = global::Resources.Strings.ExportSelectedObjects;
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();
            AutoGenerateFavoriteTriggers = false;
            AutoGenerateSelectCheckBoxes = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (AddToBasketLinkButton != null)
            {
                AddToBasketLinkButton.Click += AddToBasketLinkButton_Click;
            }

            DeleteObjectsLinkButton.Click += DeleteLinkButton_Click;
            ExportRollupButton.Export += ExportRollupButton_Export;

            // Setting the property here, instead of only assigning the field, is what triggers the
            // first RebuildRequeredProperties during init.
            PropertyNamesSerializedToClientSide = new string[] {"mail"};
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            string path;
            if (!string.IsNullOrEmpty(ReturnUrl))
            {
                path = ReturnUrl;
            }
            else
            {
                path = Request.RawUrl;
            }

            // The SendMail link carries the return URL as its ReturnUrl query parameter: ReturnUrl
            // when set, otherwise the current raw URL.
            SendMailLink.NavigateUrl = UrlBuilder.BuildUrl("~/SendMail.aspx", "ReturnUrl", path);
        }

        #endregion

        /// <summary>
        /// Reads the "Path" data key of each selected row and skips keys that are not an AdsPath.
        /// It returns an empty array when nothing is selected or no path is usable, so no search is
        /// made in those cases.
        /// </summary>
        protected virtual ICollection<DirectoryObjectInfo> FetchSelectedObjects()
        {
            ICollection<int> selectedRowIndexes = GridView.GetSelectedRowsIndexes();
            if (selectedRowIndexes.Count == 0)
            {
                return new DirectoryObjectInfo[0];
            }

            List<string> paths = new List<string>();
            DataKeyArray keys = GridView.DataKeys;
            foreach (int index in selectedRowIndexes)
            {
                AdsPath path = keys[index].Values["Path"] as AdsPath;
                if (path != null)
                {
                    paths.Add(path.ToString());
                }
            }

            if (paths.Count == 0)
            {
                return new DirectoryObjectInfo[0];
            }

            return FetchObjectsByPaths(paths);
        }

        protected IList<DirectoryObjectInfo> FetchObjectsByPaths(List<string> paths)
        {
            if (paths == null)
            {
                throw new ArgumentNullException("paths");
            }

            // The caller's list is sorted in place with the same case-insensitive comparer that
            // BinarySearch uses below; a search with any other order or comparer would give wrong
            // results.
            paths.Sort(StringComparer.OrdinalIgnoreCase);

            DirectoryObjectInfoDalc dalc = new DirectoryObjectInfoDalc(ExecutionContext);
            IList<DirectoryObjectInfo> selectedObjects = dalc.SearchObjects(
                paths,
                GetRequiredProperties(true),
                null);

            // Each object the search returned removes one matching entry from paths. Example: [B,
            // a, C] sorts to [a, B, C]; if a and C are found, only B is left.
            foreach (DirectoryObjectInfo foundObject in selectedObjects)
            {
                int index = paths.BinarySearch(
                    foundObject.Path.ToString(),
                    StringComparer.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    paths.RemoveAt(index);
                }
            }

            //not found objects
            foreach (string path in paths)
            {
                selectedObjects.Add(new DirectoryObjectInfo(path, "adm-UnavailableObject"));
            }

            return selectedObjects;
        }

        /// <summary>
        /// Checks that the filename and content type are not null or empty and that the content is
        /// not null, then hands the file to FileSender.
        /// </summary>
        protected static void SendFile(string filename, string contentType, byte[] content)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(filename, "filename");
            ExceptionHelper.ThrowIfNullOrEmpty(contentType, "contentType");
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            FileSender.Send(filename, contentType, content);
        }

        protected abstract LinkButton AddToBasketLinkButton { get; }

        protected abstract BalloonExtender AddToBasketLinkBalloonExtender { get; }

        protected abstract LinkButton DeleteObjectsLinkButton { get; }

        protected abstract BalloonExtender DeleteObjectsLinkBalloonExtender { get; }

        protected abstract ExportRollupButton ExportRollupButton { get; }

        protected abstract BalloonExtender ExportBalloonExtender { get; }

        protected abstract HyperLink PrintObjectsLink { get; }

        protected abstract BalloonExtender PrintObjectsLinkBalloonExtender { get; }

        protected abstract Panel SelectedObjectActionsPanel { get; }

        protected abstract HyperLink SendMailLink { get; }

        protected abstract BalloonExtender SendMailLinkBalloonExtender { get; }

        /// <summary>
        /// Empty hook, called after the serialized property names or the visible columns change;
        /// subclasses override it to push the new property list to their data source.
        /// </summary>
        protected virtual void RebuildRequeredProperties()
        {
        }

        #region HandleEvents

        public override void SetVisibleColumns(ICollection<string> columns)
        {
            base.SetVisibleColumns(columns);
            RebuildRequeredProperties();
        }

        /// <summary>
        /// The cast holds because CreatePresenter creates a DirectoryObjectGridPresenter. After
        /// adding or deleting, the grid is rebound so it shows the new state.
        /// </summary>
        private void AddToBasketLinkButton_Click(object sender, EventArgs e)
        {
            ((DirectoryObjectGridPresenter)Presenter).AddObjectsToBasket();
            GridView.DataBind();
        }
        private void DeleteLinkButton_Click(object sender, EventArgs e)
        {
            ((DirectoryObjectGridPresenter)Presenter).DeleteObjects();
            GridView.DataBind();
        }
        /// <summary>
        /// Export asks only for the column properties, without the auxiliary ones.
        /// </summary>
        private void ExportRollupButton_Export(object sender, ExportEventArgs e)
        {
            ((DirectoryObjectGridPresenter)Presenter).ExportObjects(e.Provider, GetRequiredProperties(false));
        }
        #endregion
    }
}
