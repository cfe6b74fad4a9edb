namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn {
    #region Class SearchDnForm

    partial class SearchDnForm {
        #region Instance fields

        private System.ComponentModel.IContainer components = null;

        private SearcherViewControl view;
        private System.Windows.Forms.Panel panel;

        #endregion

        #region System.Windows.Forms.Form members.

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Implementation

        private void InitializeComponent() {
            this.view = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.SearcherViewControl();
            this.panel = new System.Windows.Forms.Panel();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // view
            // 
            this.view.CausesValidation = false;
            this.view.Dock = System.Windows.Forms.DockStyle.Fill;
            this.view.Location = new System.Drawing.Point(0, 0);
            this.view.Margin = new System.Windows.Forms.Padding(0);
            this.view.MinimumSize = new System.Drawing.Size(550, 0);
            this.view.Name = "view";
            this.view.Size = new System.Drawing.Size(550, 367);
            this.view.TabIndex = 0;
            // 
            // panel
            // 
            this.panel.Controls.Add(this.view);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(15, 15);
            this.panel.Margin = new System.Windows.Forms.Padding(0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(550, 367);
            this.panel.TabIndex = 1;
            // 
            // SearchDnForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(578, 396);
            this.Controls.Add(this.panel);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(594, 434);
            this.Name = "SearchDnForm";
            this.Padding = new System.Windows.Forms.Padding(15, 15, 13, 14);
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }


    #endregion
}
