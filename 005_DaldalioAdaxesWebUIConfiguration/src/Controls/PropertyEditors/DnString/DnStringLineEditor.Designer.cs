namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.DnString
{
    internal sealed partial class DnStringLineEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ToolTip toolTip;
        private TextBoxWithDnValueRef valrefTBox;
        private ViewExamplesLinkButton examplesLink;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DnStringLineEditor));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.valrefTBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithDnValueRef(this.components);
            this.examplesLink = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.SuspendLayout();
            // 
            // valrefTBox
            // 
            resources.ApplyResources(this.valrefTBox, "valrefTBox");
            this.valrefTBox.Name = "valrefTBox";
            this.valrefTBox.ServiceSchema = null;
            // 
            // examplesLink
            // 
            resources.ApplyResources(this.examplesLink, "examplesLink");
            this.examplesLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
            this.examplesLink.Name = "examplesLink";
            this.examplesLink.TabStop = true;
            // 
            // DnStringLineEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.examplesLink);
            this.Controls.Add(this.valrefTBox);
            this.Name = "DnStringLineEditor";
            this.ResumeLayout(false);
        }
    }
}
