/*
 * Lays out an operation as a one-row table with two cells: an icon cell holding an OperationIcon,
 * hidden until IsIconVisible is set, and a content cell filled from ContentTemplate. Child
 * controls are built lazily by CreateChildControls, and the accessors that touch icon, iconCell or
 * contentCell call EnsureChildControls first so those fields exist when read. At PreRender the
 * panel adds its CSS class, plus a second one when the content cell directly holds a RollupButton.
 * ParseChildren(true) makes inner markup set properties such as ContentTemplate rather than add
 * child controls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [ParseChildren(true), PersistChildren(false)]
    public class OperationPanel : Panel, INamingContainer, IOperationPanel
    {
        private const string defaultCssClass = "opPnl";
        private const string defaultWithRollupButtonCssClass = "opPnlWithRBtn";
        private const string iconCellCssClass = "opPnl-iconCell";
        private const string contentCellCssClass = "opPnl-content";

        #region Implementation of IOperationPanel
        public bool IsIconVisible
        {
            // Goes through IconCell so the table is built first; reading returns false while the
            // panel itself is hidden, because Control.Visible checks parents.
            get { return IconCell.Visible; }
            set { IconCell.Visible = value; }
        }

        public OperationIconInfo? IconInfo
        {
            get
            {
                EnsureChildControls();
                // A null IconType means no icon, so an index on its own never yields an IconInfo.
                OperationIconType? iconType = icon.IconType;
                if (iconType == null)
                {
                    return null;
                }
                return new OperationIconInfo(iconType.Value, icon.IconIndex);
            }
            set
            {
                EnsureChildControls();
                // Clearing also resets the index to 0, so a type set later without an index shows
                // the first sprite frame.
                if (value == null)
                {
                    icon.IconType = null;
                    icon.IconIndex = 0;
                }
                else
                {
                    icon.IconType = value.Value.IconType;
                    icon.IconIndex = value.Value.IconIndex;
                }
            }
        }

        public OperationParametersBaseElement ConfigurationParameters
        {
            get { return configurationParameters; }
            set { configurationParameters = value; }
        }

        #endregion

        #region Cntrol logic
        protected override void CreateChildControls()
        {
            Table tbl = new Table();
            Controls.Add(tbl);
            tbl.CellPadding = 0;
            tbl.CellSpacing = 0;

            TableRow row = new TableRow();
            tbl.Rows.Add(row);

            iconCell = new TableCell();
            row.Cells.Add(iconCell);
            iconCell.CssClass = OperationPanel.iconCellCssClass;
            // Starts hidden; only IsIconVisible shows it, whether or not IconInfo is set.
            iconCell.Visible = false;
            icon = new OperationIcon();
            iconCell.Controls.Add(icon);

            contentCell = new TableCell();
            row.Cells.Add(contentCell);
            contentCell.CssClass = OperationPanel.contentCellCssClass;

            // Runs last so the content cell already exists; subclasses may override
            // PopulateContentCell to fill the cell another way.
            PopulateContentCell();
        }

        /// <summary>
        /// InnerProperty lets the template be written as a nested element in markup; it must be
        /// assigned before child controls are created, because PopulateContentCell reads it only
        /// then.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate ContentTemplate
        {
            get { return contentTemplate; }
            set { contentTemplate = value; }
        }

        public TableCell ContentCell
        {
            get
            {
                EnsureChildControls();
                return contentCell;
            }
        }

        protected TableCell IconCell
        {
            get
            {
                EnsureChildControls();
                return iconCell;
            }
        }

        protected virtual void PopulateContentCell()
        {
            if (contentTemplate != null)
            {
                // Template contents become direct children of the content cell, which is what
                // ContainsRollupButton scans.
                contentTemplate.InstantiateIn(ContentCell);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Classes are decided at PreRender so controls added to the content cell after
            // creation are counted too.
            if (ContainsRollupButton())
            {
                // A panel with a rollup button gets both opPnl and opPnlWithRBtn.
                HtmlUtils.AddCssClass(this, OperationPanel.defaultCssClass + " " + OperationPanel.defaultWithRollupButtonCssClass);
            }
            else
            {
                HtmlUtils.AddCssClass(this, OperationPanel.defaultCssClass);
            }
        }

        private bool ContainsRollupButton()
        {
            EnsureChildControls();
            // Only direct children are checked; a RollupButton nested inside another control in
            // the cell is not found.
            foreach (Control curuentControl in contentCell.Controls)
            {
                if (curuentControl is RollupButton)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Implementation of IControl

        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Protected so subclasses can reach the icon; it is null until CreateChildControls runs.
        /// </summary>
        protected OperationIcon icon;
        private TableCell iconCell;

        private TableCell contentCell;
        private ITemplate contentTemplate;

        /// <summary>
        /// Stored and returned only; nothing in this class reads it.
        /// </summary>
        private OperationParametersBaseElement configurationParameters;
        #endregion
    }
}
