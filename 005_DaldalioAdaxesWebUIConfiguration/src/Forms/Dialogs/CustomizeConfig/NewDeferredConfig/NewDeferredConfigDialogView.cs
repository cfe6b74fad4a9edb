/*
 * User control that edits a new deferred configuration's name and target site for the hosting
 * NewDeferredConfigDialog. The constructor binds the text box and site combo to the ViewModel type
 * through one BindingSource. Init must come next: it stores the presenter, fills the site list and
 * only then points the BindingSource at the real model. IsValid and ShowError both ask the
 * presenter for its current error, and the OK click adds a confirmation when the site already
 * holds a virtual directory of that name. Dispose tears the bindings down before the container is
 * released.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig
{
    [Description("New configuration dialog view")]
    [Localizable(true)]
    internal class NewDeferredConfigDialogView : UserControl, IWinView<Presenter, ViewModel>
    {
        /// <summary>
        /// Invariant culture for formatting the overwrite warning text.
        /// </summary>
        private readonly static CultureInfo ic = CultureInfo.InvariantCulture;
        /// <summary>
        /// Created against the ViewModel type so bindings exist before a model does; Init later
        /// repoints it at the model instance.
        /// </summary>
        private BindingSource bs;
        private Presenter presenter;

        /// <summary>
        /// Maps a validation scope (a ViewModel property name) to the control that shows its
        /// balloon; only ConfigurationType has an entry, so other scopes have no target control.
        /// </summary>
        private Dictionary<string, Control> scopeControlMap;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Internal so the hosting dialog can use this button and OkButton as its Cancel and Accept
        /// buttons.
        /// </summary>
        internal System.Windows.Forms.Button CancelButton;
        internal System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.ComboBox SitesCmb;
        private System.Windows.Forms.Label siteLbl;
        private System.Windows.Forms.TextBox configurationTBox;
        private System.Windows.Forms.Label nameLabel;

        /// <summary>
        /// Constructor.
        /// </summary>
        public NewDeferredConfigDialogView()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Must follow InitializeComponent, because the BindingSource is created in the
            // components container and binds the controls built there.
            InitViewBindings();
            OkButton.Text = Strings.Ok;
            CancelButton.Text = Strings.Cancel;
        }

        /// <summary>
        /// Disposes used resources. Prevents deadlock in a modal dialog.
        /// </summary>
        /// <param name="disposing">True when called by the object itself, false when by GC.</param>
        protected override void Dispose(bool disposing)
        { 
            // Every control's bindings are cleared first, so no binding can still read or write
            // the model while the BindingSource is being detached below.
            if (disposing && components != null)
            {
                var controls = this.FilterControls<Control>();
                foreach (var control in controls)
                {
                    if (control.DataBindings == null)
                    {
                        continue;
                    }

                    control.DataBindings.Clear();
                }

                // With binding suspended, the source is reset to the bare type, so the model
                // instance is released before the BindingSource is cleared and disposed.
                bs.SuspendBinding();
                bs.DataSource = typeof(ViewModel);
                bs.DataMember = "";
                bs.ResumeBinding();
                bs.Clear();
                bs.Dispose();
                // Deactivates the tooltip and drops its texts, so no balloon from ShowError stays
                // on screen.
                toolTip.Active = false;
                toolTip.RemoveAll();
                components.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Binds the text box to ConfigurationType and the combo's SelectedValue to SiteId;
        /// BaseConfigurationType has no control and keeps whatever value the dialog set.
        /// </summary>
        private void InitViewBindings()
        {
            bs = new BindingSource(components);
            ((System.ComponentModel.ISupportInitialize)bs).BeginInit();

            bs.AllowNew = false;
            bs.DataSource = typeof(ViewModel);
            Bind(configurationTBox, c => c.Text, vm => vm.ConfigurationType, bs);
            Bind(SitesCmb, c => c.SelectedValue, vm => vm.SiteId, bs);

            ((System.ComponentModel.ISupportInitialize)bs).EndInit();
        }

        /// <summary>
        /// Narrows ViewModelBase.Bind so the model side of every binding is written as a ViewModel
        /// property expression.
        /// </summary>
        private static void Bind<T>(T control, System.Linq.Expressions.Expression<Func<T, object>> propA, System.Linq.Expressions.Expression<Func<ViewModel, object>> propB, BindingSource bs)
            where T : IBindableComponent
        {
            ViewModelBase.Bind(control, propA, propB, bs);
        }

        /// <summary>
        /// Initializes view by provided presenter.
        /// </summary>
        /// <param name="presenterInit">Presenter</param>
        /// <exception cref="ArgumentNullException">Throws when presenter is null.</exception>
        public void Init(Presenter presenterInit)
        {
            // Precondition: a presenter is required, and Init must run before IsValid or ShowError
            // can report anything.
            if (presenterInit == null)
                throw new ArgumentNullException("presenterInit");

            using (var wait = new WaitCursor())
            {
                this.presenter = presenterInit;
                ViewModel model = this.presenter.Model;

                // Scope keys come from the same property-name helper the presenter uses to
                // register its rule, so the error's scope finds configurationTBox.
                Func<System.Linq.Expressions.Expression<Func<ViewModel, object>>, string> getPropertyName = ViewModelBase.GetPropertyName;
                scopeControlMap = new Dictionary<string, Control>
                {
                    {getPropertyName(m => m.ConfigurationType), configurationTBox}
                };

                SitesCmb.SuspendLayout();
                SitesCmb.BeginUpdate();
                // ValueMember names the ListItem's Id, so SelectedValue is the site id as a long,
                // matching the bound SiteId property.
                SitesCmb.ValueMember = "Id";
                SitesCmb.DisplayMember = "Text";
                SitesCmb.DataSource = model.SiteInfos.Select(v => new ListItem<long>(v.Id, v.Text)).ToArray();
                SitesCmb.EndUpdate();
                SitesCmb.ResumeLayout();

                // Assigned last so that, with the combo already filled, the bound controls pick up
                // the model's initial name and site.
                bs.DataSource = model;
            }
        }

        /// <summary>
        /// Validates controls.
        /// </summary>
        /// <returns>Returns true, when controls has valid data.</returns>
        public bool IsValid()
        {
            // Without a presenter there is nothing to check, so the dialog is allowed to close.
            if (presenter == null)
            {
                return true;
            }

            if (presenter.GetError() == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows error.
        /// </summary>
        public void ShowError()
        {
            // No-op without a presenter or an error; otherwise the balloon is placed on the
            // control mapped to the error's scope.
            if (presenter == null)
            {
                return;
            }

            IErrorInfo error = presenter.GetError();
            if (error == null)
            {
                return;
            }

            BalloonHelper.Show(this.toolTip, error, scopeControlMap);
        }

        /// <summary>
        /// Runs after the button has set the form's DialogResult to OK, so resetting it to None
        /// here keeps the dialog open.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // Invalid input is left alone: the hosting form's closing handler cancels the close
            // and shows the error.
            if (!IsValid() || presenter == null || presenter.Model == null)
            {
                return;
            }

            var model = presenter.Model;
            // Example: site 1 already has a directory for "Helpdesk"; Yes lets the dialog close
            // with OK, while No or Cancel keeps it open.
            if (Helper.IsConfigVDirExists(model.SiteId, model.ConfigurationType))
            {
                IWin32Window owner = ParentForm;
                // Fallback caption used only when the control has no parent form.
                string caption = Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.AlreadyExistsWarningCaptionText;
                if (ParentForm != null)
                {
                    caption = ParentForm.Text;
                }
                string adaxesVDirName = AuthSettingIISHelper.GetAdaxesVDirName(model.ConfigurationType);
                string text = string.Format(ic, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.WebAppAlreadyExistsWarningText, adaxesVDirName);
                DialogResult result = MessageBox.Show(owner, text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, MainForm.CurrentCultureMessageBoxOptions);
                if (result != DialogResult.Yes)
                {
                    // Without a parent form there is no DialogResult to reset, so the warning has
                    // no effect.
                    if (ParentForm == null)
                    {
                        return;
                    }
                    ParentForm.DialogResult = DialogResult.None;
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewDeferredConfigDialogView));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.CancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.SitesCmb = new System.Windows.Forms.ComboBox();
            this.siteLbl = new System.Windows.Forms.Label();
            this.configurationTBox = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.CancelButton);
            this.panel1.Controls.Add(this.OkButton);
            this.panel1.Controls.Add(this.SitesCmb);
            this.panel1.Controls.Add(this.siteLbl);
            this.panel1.Controls.Add(this.configurationTBox);
            this.panel1.Controls.Add(this.nameLabel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // OkButton
            // 
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Name = "OkButton";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // SitesCmb
            // 
            resources.ApplyResources(this.SitesCmb, "SitesCmb");
            this.SitesCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SitesCmb.FormattingEnabled = true;
            this.SitesCmb.Name = "SitesCmb";
            // 
            // siteLbl
            // 
            resources.ApplyResources(this.siteLbl, "siteLbl");
            this.siteLbl.Name = "siteLbl";
            // 
            // configurationTBox
            // 
            resources.ApplyResources(this.configurationTBox, "configurationTBox");
            this.configurationTBox.Name = "configurationTBox";
            // 
            // nameLabel
            // 
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            // 
            // NewDeferredConfigDialogView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "NewDeferredConfigDialogView";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
