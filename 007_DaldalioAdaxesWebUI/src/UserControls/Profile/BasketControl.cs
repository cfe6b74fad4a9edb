/*
 * Shows a list of directory objects in a grid with actions to remove, delete, print, mail or
 * export the selected rows, and a checkbox whose changes the client script sends to a web service.
 * DataBind records one key per row (object GUID plus path, with the path left out for unavailable
 * objects). Those keys go into control state, so a later postback can turn selected row indexes
 * back into objects without rebinding. FetchSelectedObjects reloads the rows that have a path and
 * rebuilds GUID-only rows as unavailable-object entries. OnInit sets up the grid and registers
 * control state, OnLoad starts the presenter, and BuildScriptDescriptor passes element IDs and
 * service details to the client component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Resources;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Controls;

using AdsPath = Daldalio.Adaxes.Adsi.AdsPath;

namespace Daldalio.Adaxes.Web.UI.UserControls.Profile
{
    [ClientScriptComponentType("Daldalio.Adaxes.BasketControl")]
    [ClientScriptReference(
        ScriptFilePath = "~/ClientSide/UserControls/Profile/BasketControl.js")]
    [RequiredScript(typeof(BalloonExtender))]
    public class BasketControl : DirectoryObjectGridBase, IBasketControl
    {
        /// <summary>
        /// One Pair per bound row, in binding order: First is the objectGuid byte array or null,
        /// Second the AdsPath or null. It stays null until the first DataBind or a control-state
        /// load.
        /// </summary>
        private Pair[] lastDataSourceKeys;

        #region Controls

        protected Label NameLabel;
        protected Panel PersistBasketPanel;
        protected CheckBox PersistBasketCheckBox;
        protected UpdatePanel GridPanel;
        protected Panel GridViewPnl;
        protected Panel SelectObjectActionsPanel;
        protected Label ObjectsTitleLabel;
        protected Panel SelectedObjectActionsPnl;
        protected LinkButton RemoveFromBasketLinkBtn;
        protected LinkButton DeleteObjectsLinkBtn;
        protected HyperLink PrintObjectsLnk;
        protected HyperLink SendMailLnk;
        protected ExportRollupButton ExportRollupBtn;
        protected BalloonExtender RemoveFromBasketLinkBalloon;
        protected BalloonExtender DeleteObjectsLinkBalloon;
        protected BalloonExtender PrintObjectsLinkBalloon;
        protected BalloonExtender SendMailLinkBalloon;
        protected GridContainer Gr;
        protected Panel NoObjectsPnl;
        protected Label NoObjectLabel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BasketControl"/> should persist its contents.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the basket status is persisted; otherwise, <c>false</c>.
        /// </value>
        public bool PersistBasket
        {
            // Reads and writes the checkbox directly, so the value is whatever the checkbox
            // currently holds, including a state posted back from the client.
            get { return this.PersistBasketCheckBox.Checked; }
            set { this.PersistBasketCheckBox.Checked = value; }
        }

        /// <summary>
        /// Gets the properties to load.
        /// </summary>
        /// <value>The properties to load.</value>
        public ICollection<string> PropertiesToLoad
        {
            get
            {
                return this.GetRequiredProperties(true);
            }
        }

        /// <summary>
        /// Data binds the specified data source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        public void DataBind(ICollection<DirectoryObjectInfo> dataSource)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }
            // Keys are filled in enumeration order, so key i belongs to grid row i; OnInit turns
            // off sorting and paging to keep row indexes and key indexes aligned.
            this.lastDataSourceKeys = new Pair[dataSource.Count];
            int index = 0;
            foreach (DirectoryObjectInfo objInfo in dataSource)
            {
                byte[] objectGuid = null;
                if (objInfo.Contains("objectGuid"))
                {
                    // Only the first value of the objectGuid attribute is kept; objects without
                    // the attribute get a null GUID.
                    objectGuid = (byte[])objInfo["objectGuid"][0];
                }
                AdsPath objectPath = null;
                // For unavailable objects no path is stored, so a row of type
                // adm-UnavailableObject with GUID G is saved as Pair(G, null) and later rebuilt
                // from G alone.
                if (!StringComparer.OrdinalIgnoreCase.Equals("adm-UnavailableObject", objInfo.Type))
                {
                    objectPath = objInfo.Path;
                }
                this.lastDataSourceKeys[index] = new Pair(objectGuid, objectPath);
                index++;
            }
            this.GridView.DataSource = dataSource;
            this.GridView.DataBind();
        }

        #region Properties: overriden from DirectoryObjectGridBase

        /// <summary>
        /// This grid has no add-to-basket link, so both add-to-basket overrides return null.
        /// </summary>
        protected override LinkButton AddToBasketLinkButton
        {
            get { return null; }
        }

        protected override BalloonExtender AddToBasketLinkBalloonExtender
        {
            get { return null; }
        }

        protected override LinkButton DeleteObjectsLinkButton
        {
            get { return this.DeleteObjectsLinkBtn; }
        }

        protected override BalloonExtender DeleteObjectsLinkBalloonExtender
        {
            get { return this.DeleteObjectsLinkBalloon; }
        }

        protected override ExportRollupButton ExportRollupButton
        {
            get { return this.ExportRollupBtn; }
        }

        protected override BalloonExtender ExportBalloonExtender
        {
            // The balloon is looked up by ID inside the export button; if no child has that ID,
            // FindControl returns null and so does this property.
            get { return (BalloonExtender)this.ExportRollupBtn.FindControl("ExportBalloon"); }
        }

        protected override ScriptGridView GridView
        {
            get { return this.Gr.GridView; }
        }

        protected override Panel GridViewPanel
        {
            get { return this.GridViewPnl; }
        }

        protected override Panel NoObjectsPanel
        {
            get { return this.NoObjectsPnl; }
        }

        protected override HyperLink PrintObjectsLink
        {
            get { return this.PrintObjectsLnk; }
        }

        protected override BalloonExtender PrintObjectsLinkBalloonExtender
        {
            get { return this.PrintObjectsLinkBalloon; }
        }

        protected override Panel SelectedObjectActionsPanel
        {
            get { return this.SelectedObjectActionsPnl; }
        }

        protected override HyperLink SendMailLink
        {
            get { return this.SendMailLnk; }
        }

        protected override BalloonExtender SendMailLinkBalloonExtender
        {
            get { return this.SendMailLinkBalloon; }
        }

        #endregion

        #endregion

        protected override
        void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            base.BuildScriptDescriptor(descriptor);
            // Hidden controls are left out of the descriptor, so the client component gets no ID
            // for them.
            if (this.RemoveFromBasketLinkBtn.Visible)
            {
                descriptor.AddProperty(
                    "removeFromBasketLinkID",
                    this.RemoveFromBasketLinkBtn.ClientID);
            }
            if (this.RemoveFromBasketLinkBalloon.Visible)
            {
                descriptor.AddProperty(
                    "removeFromBasketLinkBalloonID",
                    this.RemoveFromBasketLinkBalloon.ClientID);
            }
            descriptor.AddElementProperty(
                "persistBasketCheckBox",
                this.PersistBasketCheckBox.ClientID);

            // The client sends checkbox changes to SetPersistBasket on GatewayService.asmx, with
            // the path resolved from the application root.
            descriptor.AddProperty(
                "persistBasketServicePath",
                this.ResolveUrl("~/GatewayService.asmx"));
            descriptor.AddProperty(
                "persistBasketServiceMethod", "SetPersistBasket");
            // Gives the client script the same type name the server uses for unavailable objects,
            // so both sides recognize these rows the same way.
            descriptor.AddProperty(
                "unavailableObjectObjectType",
                "adm-UnavailableObject");
        }
        
        protected override GridControlPresenter<IDirectoryObjectGrid> CreatePresenter()
        {
            return new BasketControlPresenter(this);
        }

        protected override ICollection<DirectoryObjectInfo> FetchSelectedObjects()
        {
            // Before any binding or state load there are no keys to map selected rows to, so an
            // empty array is returned.
            if (this.lastDataSourceKeys == null)
            {
                return new DirectoryObjectInfo[0];
            }
            ICollection<int> selectedRows = this.GridView.GetSelectedRowsIndexes();
            List<DirectoryObjectInfo> result =
                new List<DirectoryObjectInfo>(selectedRows.Count);
            List<string> existingPaths = new List<string>();
            foreach (int i in selectedRows)
            {
                // A selected index with no stored key is skipped rather than throwing, for example
                // when the grid has more rows than the saved keys.
                if (i >= this.lastDataSourceKeys.Length)
                {
                    continue;
                }
                Pair lastDataSourceKey = this.lastDataSourceKeys[i];
                AdsPath path = lastDataSourceKey.Second as AdsPath;
                // Rows that have a path are gathered for one batch fetch, so the result reflects
                // current directory data rather than the bound copy.
                if (path != null)
                {
                    existingPaths.Add(path.ToString());
                    continue;
                }
                byte[] objectGuid = lastDataSourceKey.First as byte[];
                // A row with neither a path nor a GUID adds nothing to the result.
                if (objectGuid != null)
                {
                    // Object without a path: only the objectGuid is known
                    var unavailableObject = BasketControlPresenter.CreateUnavailableObjectInfo(objectGuid, null);
                    result.Add(unavailableObject);
                }
            }
            
            if (existingPaths.Count > 0)
            {
                // An object that can no longer be resolved comes back as adm-UnavailableObject
                // without its GUID, so the loop below copies the GUID back from any stored key
                // whose path matches.
                var fetchedPaths = this.FetchObjectsByPaths(existingPaths);
            
                // For unavailable objects, restore their objectGuids
                foreach (var objInfo in fetchedPaths)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(objInfo.Type, "adm-UnavailableObject"))
                    {
                        foreach (Pair lastDataSourceKey in this.lastDataSourceKeys)
                        {
                            byte[] objectGuid = lastDataSourceKey.First as byte[];
                            AdsPath path = lastDataSourceKey.Second as AdsPath;

                            if (objectGuid != null && path != null && path.Equals(objInfo.Path))
                            {
                                // The GUID is stored as a one-element list, the same shape
                                // DataBind reads with objInfo["objectGuid"][0].
                                objInfo["objectGuid"] = new ArrayList();
                                objInfo["objectGuid"].Add(objectGuid);
                            }
                        }
                    }
                }

                // GUID-only entries were added first and fetched objects are appended after them,
                // so the result order can differ from the order of the selected rows.
                result.AddRange(fetchedPaths);
            }
            
            return result;
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();
            this.NameLabel.Text = Strings.Basket;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The persist option is shown only when the current user has an AdmObject.
            this.PersistBasketPanel.Visible =
                this.ExecutionContext.CurrentUser.AdmObject != null;
            this.RemoveFromBasketLinkBtn.Click +=
                new EventHandler(RemoveFromBasketLinkBtn_Click);

            // The cast throws InvalidCastException if the container's grid is not a
            // DirectoryGridView.
            DirectoryGridView gridView = (DirectoryGridView)this.GridView;
            this.SetVisibleColumns(
                "Description",
                "Parent");
            gridView.AutoGenerateFavoriteTriggers = true;
            gridView.AutoGenerateSelectCheckBoxes = true;
            gridView.AllowSorting = false;
            gridView.AllowPaging = false;
            this.Gr.ResolveObjectTypeIcon +=
                new EventHandler<ResolveObjectTypeIconEventArgs>(
                    Gr_ResolveObjectTypeIcon);
            // Without this registration ASP.NET does not call SaveControlState and
            // LoadControlState, so the row keys would be lost on postback and FetchSelectedObjects
            // would return nothing.
            this.Page.RegisterRequiresControlState(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The presenter loads after the base class has finished its own load.
            this.Presenter.Load();
        }

        protected override void LoadControlState(object savedState)
        {
            // Null means no state was saved, so both the base state and the row keys are left as
            // they are.
            if (savedState == null)
            {
                return;
            }
            // The state layout is Pair(base state, key array), as written by SaveControlState; the
            // two methods must change together.
            Pair stateToSave = (Pair)savedState;
            base.LoadControlState(stateToSave.First);
            this.lastDataSourceKeys = stateToSave.Second as Pair[];
        }

        protected override object SaveControlState()
        {
            // The key array is saved together with the base state so that selections can be
            // resolved on the next postback.
            return new Pair(base.SaveControlState(), this.lastDataSourceKeys);
        }

        /// <summary>
        /// Removal is left to the presenter, which acts on the grid's current selection.
        /// </summary>
        private void RemoveFromBasketLinkBtn_Click(
            object sender, EventArgs e)
        {
            ((BasketControlPresenter)this.Presenter).
                RemoveSelectedObjectFromBasket();
        }

        /// <summary>
        /// Gives rows of type adm-UnavailableObject their own icon and alt text; the type name is
        /// compared ordinally and with case.
        /// </summary>
        private static void Gr_ResolveObjectTypeIcon(
            object sender, ResolveObjectTypeIconEventArgs e)
        {
            if (StringComparer.Ordinal.Equals(
                    e.ObjectInfo.Type,
                    "adm-UnavailableObject"))
            {
                e.Icon = "object.unavailable.png";
                e.AlternateText = Strings.UnavailableObject;
            }
        }
    }
}
