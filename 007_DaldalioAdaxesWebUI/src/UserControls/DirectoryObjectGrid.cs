/*
 * Shows the results of a directory search in a grid backed by a DirectoryDataSource, exposing the
 * search base, filter, scope and display options as pass-through properties. It supplies the
 * concrete panels, links, balloons and export button that DirectoryObjectGridBase declares as
 * abstract. The list of properties the data source loads is kept in line with the visible columns
 * and the client-serialized properties. This happens when the grid raises ColumnsChoose and when
 * the base calls RebuildRequeredProperties. Data source errors are turned into an OperationResult
 * and shown through DisplayResult, and the presenter is loaded during OnLoad.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Export;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Views;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    [ClientScriptComponentType("Daldalio.Adaxes.DirectoryObjectGridControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/DirectoryObjectGridControl.js")]
    public class DirectoryObjectGrid : DirectoryObjectGridBase
    {
        /// <summary>
        /// Child controls declared in the markup and bound by their IDs; the grid links to
        /// DataSource by the ID "DataSource".
        /// </summary>
        protected DirectoryDataSource DataSource;
        protected Panel GridViewPnl;
        protected Panel SelectObjectActionsPanel;
        protected Label ObjectsTitleLabel;
        protected Panel SelectedObjectActionsPnl;
        protected LinkButton AddToBasketLinkBtn;
        protected LinkButton DeleteObjectsLinkBtn;
        protected HyperLink PrintObjectsLnk;
        protected HyperLink SendMailLnk;
        protected ExportRollupButton ExportRollupBtn;
        protected BalloonExtender AddToBasketLinkBalloon;
        protected BalloonExtender DeleteObjectsLinkBalloon;
        protected BalloonExtender PrintObjectsLinkBalloon;
        protected BalloonExtender SendMailLinkBalloon;
        protected GridContainer Gr;
        protected Panel NoObjectsPnl;
        protected Label NoObjectLabel;

        #region Component Properties

        /// <summary>
        /// Each property from here to the end of the region forwards directly to the data source,
        /// the grid container or a child control, so it holds no state of its own.
        /// </summary>
        public bool RetrieveWellKnownSidsObject
        {
            get { return DataSource.RetrieveWellKnownSidsObject; }
            set { DataSource.RetrieveWellKnownSidsObject = value; }
        }

        public string SearchBaseObjectPath
        {
            get { return DataSource.SearchBaseObjectPath; }
            set { DataSource.SearchBaseObjectPath = value; }
        }

        /// <summary>
        /// Gets or sets the object that defines the root of the Active Directory object search.
        /// </summary>
        public IAdmTop SearchBaseObject
        {
            get { return DataSource.SearchBaseObject; }
            set { DataSource.SearchBaseObject = value; }
        }

        public string SearchFilter
        {
            get { return DataSource.SearchFilter; }
            set { DataSource.SearchFilter = value; }
        }

        public ADS_SCOPEENUM SearchScope
        {
            get { return DataSource.SearchScope; }
            set { DataSource.SearchScope = value; }
        }


        public string NoObjectsMessage
        {
            get { return NoObjectLabel.Text; }
            set { NoObjectLabel.Text = value; }
        }

        public string ObjectsTitleString
        {
            get { return ObjectsTitleLabel.Text; }
            set { ObjectsTitleLabel.Text = value; }
        }

        public bool ShowCursorAsPointer
        {
            get { return Gr.ShowCursorAsPointer; }
            set { Gr.ShowCursorAsPointer = value; }
        }

        public bool ShowObjectTypeIcons
        {
            get { return Gr.ShowObjectTypeIcons; }
            set { Gr.ShowObjectTypeIcons = value; }
        }

        public bool ShowObjectNameAsLink
        {
            get { return Gr.ShowObjectNameAsLink; }
            set { Gr.ShowObjectNameAsLink = value; }
        }

        /// <summary>
        /// Hides or shows the whole selected-object actions panel; MakeForPrintView turns it off.
        /// </summary>
        public bool ShowSelectedObjectActionLinks
        {
            get { return SelectObjectActionsPanel.Visible; }
            set { SelectObjectActionsPanel.Visible = value; }
        }
        #endregion

        #region Overrides

        protected override LinkButton AddToBasketLinkButton
        {
            get { return AddToBasketLinkBtn; }
        }

        protected override BalloonExtender AddToBasketLinkBalloonExtender
        {
            get { return AddToBasketLinkBalloon; }
        }

        protected override LinkButton DeleteObjectsLinkButton
        {
            get { return DeleteObjectsLinkBtn; }
        }

        protected override BalloonExtender DeleteObjectsLinkBalloonExtender
        {
            get { return DeleteObjectsLinkBalloon; }
        }

        protected override ExportRollupButton ExportRollupButton
        {
            get { return ExportRollupBtn; }
        }

        protected override BalloonExtender ExportBalloonExtender
        {
            // The export balloon is not a field; it is looked up by the ID "ExportBalloon" inside
            // the export rollup button.
            get { return (BalloonExtender)ExportRollupBtn.FindControl("ExportBalloon"); }
        }

        protected override ScriptGridView GridView
        {
            get { return Gr.GridView; }
        }

        protected override Panel GridViewPanel
        {
            get { return GridViewPnl; }
        }

        protected override Panel NoObjectsPanel
        {
            get { return NoObjectsPnl; }
        }

        protected override HyperLink PrintObjectsLink
        {
            get { return PrintObjectsLnk; }
        }

        protected override BalloonExtender PrintObjectsLinkBalloonExtender
        {
            get { return PrintObjectsLinkBalloon; }
        }

        protected override Panel SelectedObjectActionsPanel
        {
            get { return SelectedObjectActionsPnl; }
        }

        protected override HyperLink SendMailLink
        {
            get { return SendMailLnk; }
        }

        protected override BalloonExtender SendMailLinkBalloonExtender
        {
            get { return SendMailLinkBalloon; }
        }

        /// <summary>
        /// Adds to the base print view by turning off name links and the action links panel.
        /// </summary>
        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();
            ShowObjectNameAsLink = false;
            ShowSelectedObjectActionLinks = false;
        }

        /// <summary>
        /// base.OnInit already assigns PropertyNamesSerializedToClientSide, which calls
        /// RebuildRequeredProperties and so pushes an initial property list to DataSource before
        /// the handlers below are attached.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            DirectoryGridView grid = (DirectoryGridView)GridView;
            grid.DataSourceID = "DataSource";
            // When the user changes columns, the property list is rebuilt with the auxiliary
            // properties and pushed to the data source, the same way RebuildRequeredProperties
            // does.
            grid.ColumnsChoose +=
                delegate(object gridSender, EventArgs gridArgs)
                    {
                        ICollection<string> requiredProperties
                            = GetRequiredProperties(true);
                        string[] properties = new string[requiredProperties.Count];
                        requiredProperties.CopyTo(properties, 0);
                        DataSource.SetPropertiesToLoad(properties);
                    };

            // The data source's search page count follows the pager's page button count.
            DataSource.SearchPageCount = GridView.PagerSettings.PageButtonCount;
            DataSource.Error +=
                delegate(object sendedr, DirectoryErrorEventArgs directoryErrorArgs)
                    {
                        OperationResult result;

                        COMException ce = directoryErrorArgs.Exception as COMException;
                        // Replaced only when the error is a COMException, a search base path is
                        // set, and the code is one of the two Win32 codes shown. The replacement
                        // message names the search base by its full name, and the original
                        // exception is kept as the inner exception.
                        if (ce != null &&
                            !string.IsNullOrEmpty(DataSource.SearchBaseObjectPath) &&
                            (ce.ErrorCode == ComHresult.FromWin32(8240) ||
                             ce.ErrorCode == ComHresult.FromWin32(8202)))
                        {
                            // Two possible cases: search base was deleted, user has no permission.
                            AdsPath searchBase = new AdsPath(DataSource.SearchBaseObjectPath);
                            string objectFullName = AdsiHelper.GetObjectFullName(searchBase);
                            string strippedMessage = ExceptionHelper.FormatMessage(
                                global::Resources.Strings.NotAllowedToSearchObjectTemplate,
                                objectFullName);
                            DirectoryComException dce = new DirectoryComException(
                                strippedMessage,
                                -2147024891,
                                ce);
                            result = new OperationResult(dce, null);
                        }
                        else
                        {
                            result = new OperationResult(directoryErrorArgs.Exception, null);
                        }

                        // The error is marked handled so the data source does not rethrow it; it
                        // is then shown through DisplayResult.
                        directoryErrorArgs.ExceptionHandled = true;
                        DisplayResult(result);
                    };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The presenter loads only after the base load has finished.
            Presenter.Load();
        }
        #endregion

        /// <summary>
        /// Rebuilds the full property list, auxiliary ones included, and hands it to the data
        /// source as an array. The base calls this after the serialized property names or the
        /// visible columns change.
        /// </summary>
        protected override void RebuildRequeredProperties()
        {
            base.RebuildRequeredProperties();
            IList<string> requiredProperties = GetRequiredProperties(true);
            string[] temp = new string[requiredProperties.Count];
            requiredProperties.CopyTo(temp, 0);
            DataSource.SetPropertiesToLoad(temp);
        }
    }
}
