/*
 * Shows the reports component settings as a three-level checkable tree of report types, subtypes
 * and reports, and copies the check states back. SetData rebuilds the tree and stores each
 * settings object in its node's Tag. GetDataFromControls later walks the same nodes and writes
 * each node's check state into the object in its Tag, so it only has effect after SetData has
 * filled the tree. The disable check box is the inverse of the Enabled flag, and its handler greys
 * out the labels and the tree.
 */
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain.Reports
{
    internal sealed partial class ReportsTabPane : UserControl
    {
        internal ReportsTabPane()
        {
            // Designer fields must exist before InitControls sets their colour and menu texts.
            InitializeComponent();
            InitControls();
        }

        private void InitControls()
        {
            disableReportsLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            copyMenuItem.Text = Strings.Copy;
            toggleMenuItem.Text = Strings.ToggleCheckState;
        }

        /// <summary>
        /// Sets the data to the controls.
        /// </summary>
        /// <param name="data">The reports component settings.</param>
        internal void SetData(WebInterfaceReportsComponentSettings data)
        {
            if (data == null)
            {
                return;
            }

            // The check box means "disabled". Enabled = true leaves it unchecked. A change of
            // value fires disableCheck_CheckedChanged, which also sets the tree's enabled state.
            disableCheck.Checked = !data.Enabled;

            // Drawing is suspended and the tree hidden while all nodes are rebuilt. Clearing first
            // keeps repeated calls from adding a second copy of the nodes.
            treeView.BeginUpdate();
            treeView.Visible = false;
            treeView.Nodes.Clear();

            foreach (WebInterfaceReportTypeSettings reportType in data.ReportTypes)
            {
                var typeNode = new TreeNode(reportType.Name);
                // The Tag keeps a reference to the settings object, so GetDataFromControls can
                // write into it directly without looking it up.
                typeNode.Tag = reportType;
                treeView.Nodes.Add(typeNode);
                treeView.SetNodeState(typeNode, reportType.Visible);

                foreach (WebInterfaceReportSubtypeSettings reportSubtype in reportType.Subtypes)
                {
                    var subtypeNode = new TreeNode(reportSubtype.Name);
                    subtypeNode.Tag = reportSubtype;
                    typeNode.Nodes.Add(subtypeNode);
                    treeView.SetNodeState(subtypeNode, reportSubtype.Visible);

                    foreach (WebInterfaceReportSettings report in reportSubtype.Reports)
                    {
                        var reportNode = new TreeNode(report.Name);
                        reportNode.Tag = report;
                        subtypeNode.Nodes.Add(reportNode);
                        treeView.SetNodeState(reportNode, report.Visible);
                    }
                }
            }

            // Every level is expanded, then the first root node is scrolled into view.
            treeView.ExpandAll();
            if (treeView.Nodes.Count > 1)
            {
                treeView.Nodes[0].EnsureVisible();
            }
            // The tree is shown again before EndUpdate resumes drawing.
            treeView.Visible = true;
            treeView.EndUpdate();
        }

        /// <summary>
        /// Gets the data from the controls.
        /// </summary>
        /// <param name="data">The reports component settings.</param>
        internal void GetDataFromControls(WebInterfaceReportsComponentSettings data)
        {
            if (data == null)
            {
                return;
            }

            // The inverse mapping again: a checked box stores Enabled = false.
            data.Enabled = !disableCheck.Checked;

            foreach (TreeNode typeNode in treeView.Nodes)
            {
                var reportType = typeNode.Tag as WebInterfaceReportTypeSettings;
                // A type node without a report type Tag is skipped together with all of its
                // subtypes and reports.
                if (reportType == null)
                {
                    continue;
                }

                reportType.Visible = TreeViewEx.GetNodeState(typeNode);

                foreach (TreeNode subtypeNode in typeNode.Nodes)
                {
                    var reportSubtype = subtypeNode.Tag as WebInterfaceReportSubtypeSettings;
                    if (reportSubtype == null)
                    {
                        continue;
                    }

                    reportSubtype.Visible = TreeViewEx.GetNodeState(subtypeNode);

                    foreach (TreeNode reportNode in subtypeNode.Nodes)
                    {
                        var report = reportNode.Tag as WebInterfaceReportSettings;
                        // Report nodes whose Tag is not a report are skipped one by one, and their
                        // siblings are still processed.
                        if (report != null)
                        {
                            report.Visible = TreeViewEx.GetNodeState(reportNode);
                        }
                    }
                }
            }
        }

        private void disableCheck_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on each change of the check box. When it is checked, both labels and the tree
            // are disabled.
            bool enabled = !disableCheck.Checked;
            disableReportsLabel.Enabled = enabled;
            reportsTreeLabel.Enabled = enabled;
            treeView.Enabled = enabled;
        }

        private void containerPanel_SizeChanged(object sender, EventArgs e)
        {
            // The label is kept no wider than the panel, and its current height is kept as the
            // limit.
            disableReportsLabel.MaximumSize = new Size(containerPanel.Width, disableReportsLabel.Height);
        }
    }
}
