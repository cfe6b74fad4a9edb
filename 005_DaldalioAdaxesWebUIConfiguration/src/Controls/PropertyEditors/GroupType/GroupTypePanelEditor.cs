/*
 * Lets the user pick a group scope and a security or distribution type with two independent sets
 * of radio buttons. The settings are read from and written back as an integer string of ADSI group
 * type flags. SetData decodes the flags into the buttons. GetDataFromControls rebuilds the flags
 * from whichever buttons are checked. The line editor hosts this panel in a dialog and reads the
 * result after OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.GroupType
{
    /// <remarks>configurable</remarks>
    internal class GroupTypePanelEditor : BasePanelEditor
    {
        public GroupTypePanelEditor()
        {
            this.InitializeComponent();
        }

        #region LineEditor Overrides

        internal override void SetData(string configType, string objectType, string propertyName, string data)
        {            
            // An empty value checks only Distribution and leaves every scope button untouched.
            if (string.IsNullOrEmpty(data))
            {
                this.distributionRb.Checked = true;
                return;
            }
            int val;
            // Text that cannot be parsed becomes 0, which selects no scope and Distribution.
            if(!Int32.TryParse(data, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
            {
                val = 0;
            }

            var groupType = (ADS_GROUP_TYPE_ENUM)val;

            // As in the line editor's display text, local wins over global and global over
            // universal when more than one flag matches.
            if (groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_LOCAL_GROUP))
            {
                localRb.Checked = true;
            }
            else if (groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP))
            {
                globalRb.Checked = true;
            }
            else if(groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP))
            {
                universalRb.Checked = true;
            }

            if (groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED))
            {
                this.securityRb.Checked = true;
            }
            else
            {
                this.distributionRb.Checked = true;
            }
        }

        internal override string GetDataFromControls()
        {
            // Starts from 0, so the result carries no scope bit when no scope button is checked.
            var groupType = (ADS_GROUP_TYPE_ENUM)0;
            if (localRb.Checked)
            {
                groupType = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_LOCAL_GROUP;
            }
            else if (globalRb.Checked)
            {
                groupType = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
            }
            else if (universalRb.Checked)
            {
                groupType = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
            }

            if (securityRb.Checked)
            {
                // The security flag is OR-ed onto the scope. Example: Universal (8) with Security
                // (0x80000000) gives the int -2147483640, written as "-2147483640".
                groupType |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED;
            }

            var val = (int)groupType;

            var data = val.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return data;
        }

        internal override IEnumerable<IErrorInfo> GetErrors()
        {
            yield break;
        }

        internal override void ShowError(IErrorInfo error)
        {
        }

        internal override Control GetControlToFocus()
        {
            // Returns null when no scope button is checked, for example after SetData with an
            // empty value.
            return new RadioButton[] { localRb, globalRb, universalRb }.FirstOrDefault(c => c.Checked);
        }

        #endregion

        #region Designer autoggenerated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private Panel panel;
        private RadioButton universalRb;
        private RadioButton globalRb;
        private RadioButton localRb;
        private RadioButton distributionRb;
        private RadioButton securityRb;
        /// <summary>
        /// The two group boxes keep the scope buttons and the type buttons in separate radio
        /// groups.
        /// </summary>
        private System.Windows.Forms.GroupBox typeGBox;
        private System.Windows.Forms.GroupBox scopeGbox;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.typeGBox = new System.Windows.Forms.GroupBox();
            this.distributionRb = new System.Windows.Forms.RadioButton();
            this.securityRb = new System.Windows.Forms.RadioButton();
            this.scopeGbox = new System.Windows.Forms.GroupBox();
            this.universalRb = new System.Windows.Forms.RadioButton();
            this.globalRb = new System.Windows.Forms.RadioButton();
            this.localRb = new System.Windows.Forms.RadioButton();
            this.panel.SuspendLayout();
            this.typeGBox.SuspendLayout();
            this.scopeGbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Controls.Add(this.typeGBox);
            this.panel.Controls.Add(this.scopeGbox);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Margin = new System.Windows.Forms.Padding(0);
            this.panel.Name = "panel";
            this.panel.Padding = new System.Windows.Forms.Padding(11, 11, 11, 11);
            this.panel.Size = new System.Drawing.Size(349, 127);
            this.panel.TabIndex = 0;
            // 
            // typeGBox
            // 
            this.typeGBox.Controls.Add(this.distributionRb);
            this.typeGBox.Controls.Add(this.securityRb);
            this.typeGBox.Location = new System.Drawing.Point(180, 17);
            this.typeGBox.Name = "typeGBox";
            this.typeGBox.Size = new System.Drawing.Size(155, 103);
            this.typeGBox.TabIndex = 1;
            this.typeGBox.TabStop = false;
            this.typeGBox.Text = "Group Type";
            // 
            // distributionRb
            // 
            this.distributionRb.AutoSize = true;
            this.distributionRb.Location = new System.Drawing.Point(17, 49);
            this.distributionRb.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
            this.distributionRb.Name = "distributionRb";
            this.distributionRb.Size = new System.Drawing.Size(77, 17);
            this.distributionRb.TabIndex = 3;
            this.distributionRb.TabStop = true;
            this.distributionRb.Text = "Distribution";
            this.distributionRb.UseVisualStyleBackColor = true;
            // 
            // securityRb
            // 
            this.securityRb.AutoSize = true;
            this.securityRb.Location = new System.Drawing.Point(17, 27);
            this.securityRb.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
            this.securityRb.Name = "securityRb";
            this.securityRb.Size = new System.Drawing.Size(63, 17);
            this.securityRb.TabIndex = 2;
            this.securityRb.TabStop = true;
            this.securityRb.Text = "Security";
            this.securityRb.UseVisualStyleBackColor = true;
            // 
            // scopeGbox
            // 
            this.scopeGbox.Controls.Add(this.universalRb);
            this.scopeGbox.Controls.Add(this.globalRb);
            this.scopeGbox.Controls.Add(this.localRb);
            this.scopeGbox.Location = new System.Drawing.Point(13, 17);
            this.scopeGbox.Name = "scopeGbox";
            this.scopeGbox.Size = new System.Drawing.Size(151, 103);
            this.scopeGbox.TabIndex = 0;
            this.scopeGbox.TabStop = false;
            this.scopeGbox.Text = "Group Scope";
            // 
            // universalRb
            // 
            this.universalRb.AutoSize = true;
            this.universalRb.Location = new System.Drawing.Point(17, 71);
            this.universalRb.Margin = new System.Windows.Forms.Padding(22, 3, 3, 3);
            this.universalRb.Name = "universalRb";
            this.universalRb.Size = new System.Drawing.Size(69, 17);
            this.universalRb.TabIndex = 4;
            this.universalRb.TabStop = true;
            this.universalRb.Text = "Universal";
            this.universalRb.UseVisualStyleBackColor = true;
            // 
            // globalRb
            // 
            this.globalRb.AutoSize = true;
            this.globalRb.Location = new System.Drawing.Point(17, 49);
            this.globalRb.Margin = new System.Windows.Forms.Padding(22, 3, 3, 3);
            this.globalRb.Name = "globalRb";
            this.globalRb.Size = new System.Drawing.Size(55, 17);
            this.globalRb.TabIndex = 3;
            this.globalRb.TabStop = true;
            this.globalRb.Text = "Global";
            this.globalRb.UseVisualStyleBackColor = true;
            // 
            // localRb
            // 
            this.localRb.AutoSize = true;
            this.localRb.Location = new System.Drawing.Point(17, 27);
            this.localRb.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
            this.localRb.Name = "localRb";
            this.localRb.Size = new System.Drawing.Size(51, 17);
            this.localRb.TabIndex = 2;
            this.localRb.TabStop = true;
            this.localRb.Text = "Local";
            this.localRb.UseVisualStyleBackColor = true;
            // 
            // GroupTypePanelEditor
            // 
            this.Controls.Add(this.panel);
            this.Name = "GroupTypePanelEditor";
            this.Size = new System.Drawing.Size(349, 127);
            this.panel.ResumeLayout(false);
            this.typeGBox.ResumeLayout(false);
            this.typeGBox.PerformLayout();
            this.scopeGbox.ResumeLayout(false);
            this.scopeGbox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion Designer autoggenerated code
    }
}
