namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs.CriteriaDialog
{
	using System;
	using System.Windows.Forms;
	using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
	using Common = Daldalio.Adaxes.WinForms.Common;

	[System.ComponentModel.Localizable(true)]
	[System.ComponentModel.Description("MemberOf Section Parameters view")]
	internal class View : UserControl, Common.MVP.IWinView<Presenter, ViewModel>
	{
		private System.ComponentModel.IContainer components;
		private Presenter presenter;

		private System.Windows.Forms.Panel containerPanel;

		private Label lineLabel;
		internal Button OkButton;
		internal Button CancelButton;

		private Panel selectedPanel;
		private CheckBox distributionChk;
		private CheckBox localChk;
		private CheckBox securityChk;
		private RadioButton showSelectedRb;

		private System.Windows.Forms.ToolTip toolTip;
		private CheckBox globalChk;
		private CheckBox universalChk;

		private Panel filterPanel;
		private RadioButton showLdapFilterRb;
		private Panel aliasValuePanel;
		private Label filterLabel;
		private TextBoxWithValueRef filterTb;
		private ViewExamplesLinkButton filterExamplesLink;
		private BindingSource bs;

		private System.Collections.Generic.Dictionary<string, Control> scopeControlMap;

		public View()
		{
			this.InitializeComponent();
			this.InitViewBindings();
			this.filterTb.ConfigureAsSingleLine(null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				Control[] cTrls = this.FilterControls<Control>();
				foreach (Control c in cTrls)
				{
					if (c.DataBindings != null)
					{
						c.DataBindings.Clear();
					}
				}
				
				this.bs.SuspendBinding();
				this.bs.DataSource = typeof(ViewModel);
				this.bs.DataMember = "";
				this.bs.ResumeBinding();
				this.bs.Clear();
				this.bs.Dispose();
				
				this.toolTip.Active = false;
				this.toolTip.RemoveAll();
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitViewBindings()
		{
			this.bs = new BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.bs)).BeginInit();

			this.bs.AllowNew = false;
			this.bs.DataSource = typeof(ViewModel);
			

			Bind(this.showSelectedRb, c => c.Checked, vm => vm.ShowSelected, this.bs);
			Bind(this.selectedPanel, c => c.Enabled, vm => vm.SelectedPaneEnabled, this.bs);

			Bind(this.localChk, c => c.Checked, vm => vm.DomainLocalChecked, this.bs);
			Bind(this.globalChk, c => c.Checked, vm => vm.GlobalChecked, this.bs);
			Bind(this.universalChk, c => c.Checked, vm => vm.UniversalChecked, this.bs);
			Bind(this.securityChk, c => c.Checked, vm => vm.SecurityChecked, this.bs);
			Bind(this.distributionChk, c => c.Checked, vm => vm.DistributionChecked, this.bs);

			Bind(this.showLdapFilterRb, c => c.Checked, vm => vm.ShowLdapFilter, this.bs);
			Bind(this.filterPanel, c => c.Enabled, vm => vm.FilterPaneEnabled, this.bs);
			Bind(this.filterTb.EditBox, c => c.Text, vm => vm.LdapFilter, this.bs);

			((System.ComponentModel.ISupportInitialize)(this.bs)).EndInit();
		}

		private static void Bind<T>(T control, System.Linq.Expressions.Expression<Func<T, object>> propA, System.Linq.Expressions.Expression<Func<ViewModel, object>> propB, BindingSource bs)
			 where T : System.Windows.Forms.IBindableComponent
		{
			
			Common.MVP.ViewModelBase.Bind<T, ViewModel>(control, propA, propB, bs);
		}

		#region IWinView Members

		public void Init(Presenter presenterInit)
		{
			if (presenterInit == null) { throw new ArgumentNullException("presenterInit"); }

			using (Common.Utils.WaitCursor waitCursor = new Daldalio.Adaxes.WinForms.Common.Utils.WaitCursor())
			{
				this.presenter = presenterInit;
				this.filterTb.ConfigureAsSingleLine(this.presenter.ServiceSchema);

				ViewModel vmod = this.presenter.Model;

				Func<System.Linq.Expressions.Expression<Func<ViewModel, Object>>, String> getPname = Common.MVP.ViewModelBase.GetPropertyName<ViewModel>;
				this.scopeControlMap = new System.Collections.Generic.Dictionary<string, Control>()
				{
					{getPname(m => m.ShowSelected), this.showSelectedRb},
					{getPname(m => m.LdapFilter), this.filterTb.EditBox},
				};

				this.presenter.UpdateModel();
				this.bs.DataSource = vmod;
			}

		}

		public bool IsValid()
		{
			if (this.presenter == null) { return true; }
			if (this.presenter.GetError() == null) { return true; }

			return false;
		}

		public void ShowError()
		{
			if (this.presenter == null) { return; }
			
			Common.MVP.IErrorInfo error = this.presenter.GetError();
			if (error == null) { return; }

			Common.Utils.BalloonHelper.Show(this.toolTip, error, this.scopeControlMap);
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
			this.containerPanel = new System.Windows.Forms.Panel();
			this.lineLabel = new System.Windows.Forms.Label();
			this.CancelButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.filterPanel = new System.Windows.Forms.Panel();
			this.aliasValuePanel = new System.Windows.Forms.Panel();
			this.filterExamplesLink = new ViewExamplesLinkButton();
			this.filterTb = new TextBoxWithValueRef(this.components);
			this.filterLabel = new System.Windows.Forms.Label();
			this.selectedPanel = new System.Windows.Forms.Panel();
			this.distributionChk = new System.Windows.Forms.CheckBox();
			this.localChk = new System.Windows.Forms.CheckBox();
			this.securityChk = new System.Windows.Forms.CheckBox();
			this.globalChk = new System.Windows.Forms.CheckBox();
			this.universalChk = new System.Windows.Forms.CheckBox();
			this.showLdapFilterRb = new System.Windows.Forms.RadioButton();
			this.showSelectedRb = new System.Windows.Forms.RadioButton();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.containerPanel.SuspendLayout();
			this.filterPanel.SuspendLayout();
			this.aliasValuePanel.SuspendLayout();
			this.selectedPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// containerPanel
			// 
			this.containerPanel.Controls.Add(this.lineLabel);
			this.containerPanel.Controls.Add(this.CancelButton);
			this.containerPanel.Controls.Add(this.OkButton);
			this.containerPanel.Controls.Add(this.filterPanel);
			this.containerPanel.Controls.Add(this.selectedPanel);
			this.containerPanel.Controls.Add(this.showLdapFilterRb);
			this.containerPanel.Controls.Add(this.showSelectedRb);
			resources.ApplyResources(this.containerPanel, "containerPanel");
			this.containerPanel.Name = "containerPanel";
			// 
			// lineLabel
			// 
			resources.ApplyResources(this.lineLabel, "lineLabel");
			this.lineLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lineLabel.Name = "lineLabel";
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
			// 
			// filterPanel
			// 
			resources.ApplyResources(this.filterPanel, "filterPanel");
			this.filterPanel.Controls.Add(this.aliasValuePanel);
			this.filterPanel.Name = "filterPanel";
			// 
			// aliasValuePanel
			// 
			resources.ApplyResources(this.aliasValuePanel, "aliasValuePanel");
			this.aliasValuePanel.Controls.Add(this.filterExamplesLink);
			this.aliasValuePanel.Controls.Add(this.filterTb);
			this.aliasValuePanel.Controls.Add(this.filterLabel);
			this.aliasValuePanel.Name = "aliasValuePanel";
			// 
			// filterExamplesLink
			// 
			resources.ApplyResources(this.filterExamplesLink, "filterExamplesLink");
			this.filterExamplesLink.LinkColor = System.Drawing.Color.FromArgb(100, 139, 203);
			this.filterExamplesLink.Name = "filterExamplesLink";
			((Label)this.filterExamplesLink).TabStop = true;
			// 
			// filterTb
			// 
			resources.ApplyResources(this.filterTb, "filterTb");
			this.filterTb.Name = "filterTb";
			this.filterTb.ServiceSchema = null;
			this.filterTb.TabStop = true;
			// 
			// filterLabel
			// 
			resources.ApplyResources(this.filterLabel, "filterLabel");
			this.filterLabel.Name = "filterLabel";
			// 
			// selectedPanel
			// 
			resources.ApplyResources(this.selectedPanel, "selectedPanel");
			this.selectedPanel.Controls.Add(this.distributionChk);
			this.selectedPanel.Controls.Add(this.localChk);
			this.selectedPanel.Controls.Add(this.securityChk);
			this.selectedPanel.Controls.Add(this.globalChk);
			this.selectedPanel.Controls.Add(this.universalChk);
			this.selectedPanel.Name = "selectedPanel";
			// 
			// distributionChk
			// 
			resources.ApplyResources(this.distributionChk, "distributionChk");
			this.distributionChk.Name = "distributionChk";
			this.distributionChk.UseVisualStyleBackColor = true;
			// 
			// localChk
			// 
			resources.ApplyResources(this.localChk, "localChk");
			this.localChk.Name = "localChk";
			this.localChk.UseVisualStyleBackColor = true;
			// 
			// securityChk
			// 
			resources.ApplyResources(this.securityChk, "securityChk");
			this.securityChk.Name = "securityChk";
			this.securityChk.UseVisualStyleBackColor = true;
			// 
			// globalChk
			// 
			resources.ApplyResources(this.globalChk, "globalChk");
			this.globalChk.Name = "globalChk";
			this.globalChk.UseVisualStyleBackColor = true;
			// 
			// universalChk
			// 
			resources.ApplyResources(this.universalChk, "universalChk");
			this.universalChk.Name = "universalChk";
			this.universalChk.UseVisualStyleBackColor = true;
			// 
			// showLdapFilterRb
			// 
			resources.ApplyResources(this.showLdapFilterRb, "showLdapFilterRb");
			this.showLdapFilterRb.Name = "showLdapFilterRb";
			this.showLdapFilterRb.TabStop = true;
			this.showLdapFilterRb.UseVisualStyleBackColor = true;
			// 
			// showSelectedRb
			// 
			resources.ApplyResources(this.showSelectedRb, "showSelectedRb");
			this.showSelectedRb.Name = "showSelectedRb";
			this.showSelectedRb.TabStop = true;
			this.showSelectedRb.UseVisualStyleBackColor = true;
			// 
			// View
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.containerPanel);
			this.Name = "View";
			this.containerPanel.ResumeLayout(false);
			this.containerPanel.PerformLayout();
			this.filterPanel.ResumeLayout(false);
			this.aliasValuePanel.ResumeLayout(false);
			this.selectedPanel.ResumeLayout(false);
			this.selectedPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
