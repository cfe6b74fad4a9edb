namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.GroupMembership
{
partial class ParametersPagePane
    {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose (bool disposing)
        {
        if (disposing && (components != null))
            {
            components.Dispose ();
            }
        base.Dispose (disposing);
        }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent ()
        {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (ParametersPagePane));
        this.panel1 = new System.Windows.Forms.Panel ();
        this.view = new Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control.View ();
        this.panel1.SuspendLayout ();
        this.SuspendLayout ();
        //
        // panel1
        //
        this.panel1.Controls.Add (this.view);
        resources.ApplyResources (this.panel1, "panel1");
        this.panel1.Name = "panel1";
        //
        // view
        //
        resources.ApplyResources (this.view, "view");
        this.view.IsMinimalView = true;
        this.view.Name = "view";
        //
        // ParametersPagePane
        //
        resources.ApplyResources (this, "$this");
        this.Controls.Add (this.panel1);
        this.Name = "ParametersPagePane";
        this.panel1.ResumeLayout (false);
        this.ResumeLayout (false);
        }

    #endregion

    private System.Windows.Forms.Panel panel1;
    private Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control.View view;
    }
}
