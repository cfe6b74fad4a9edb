/*
 * User control that shows two check boxes and a criteria button, bound through one BindingSource
 * to a ViewModel. The constructor binds against the ViewModel type; Init must then be called with
 * a presenter, which syncs the button flag and points the source at the live model. Clicking the
 * filter check box opens the criteria dialog and derives FilterDisplayed from its choices. The
 * presenter reacts by enabling the button. Dispose unhooks the bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control
{
	[Description("Members Section Parameters view")]
	[Localizable(true)]
	internal class View : UserControl, IWinView<Presenter, ViewModel>
	{
		private BindingSource bs;
		private Presenter presenter;
		private bool isMinimalView;

		public View()
		{
			InitializeComponent();
			HandleIsMinimalView();
			InitViewBindings();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				// Bindings on every child control are cleared before the BindingSource is torn
				// down, so no control keeps reading from it.
				System.Windows.Forms.Control[] ctrls = this.FilterControls<System.Windows.Forms.Control>();
				foreach (System.Windows.Forms.Control ctrl in ctrls)
				{
					if (ctrl.DataBindings != null)
					{
						ctrl.DataBindings.Clear();
					}
				}

				bs.SuspendBinding();
				// Pointing the source back at the type drops its reference to the model before it
				// is cleared and disposed.
				bs.DataSource = typeof(ViewModel);
				bs.DataMember = "";
				bs.ResumeBinding();
				bs.Clear();
				bs.Dispose();

				toolTip.Active = false;
				toolTip.RemoveAll();
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		[Browsable(true)]
		[Category("Misc")]
		public bool IsMinimalView
		{
			get
			{
				return isMinimalView;
			}
			set
			{
				isMinimalView = value;
				HandleIsMinimalView();
			}
		}
		
		/// <summary>
		/// In minimal mode, the group box is dropped and its three controls move into its parent.
		/// allowEditingChk lands at the origin and the others keep their offsets from it: (10,20)
		/// and (10,45) become (0,0) and (0,25).
		/// </summary>
		private void HandleIsMinimalView()
		{
			if (!IsMinimalView)
			{
				return;
			}

			var container = groupBox.Parent;
			// After a first run the group box has no parent, so later calls do nothing here.
			if (container == null)
			{
				return;
			}

			var toAllowCh = allowEditingChk;
			var toFilterCh = filterDisplayedChk;
			var toCriteriaCb = specifyCriteriaBtn;

			var pt = toAllowCh.Location;

			container.Controls.Remove(groupBox);
			container.Controls.Add(toAllowCh);
			container.Controls.Add(toFilterCh);
			container.Controls.Add(toCriteriaCb);

			toAllowCh.Location = Point.Empty;
			toFilterCh.Location = new Point(toFilterCh.Location.X - pt.X, toFilterCh.Location.Y - pt.Y);
			toCriteriaCb.Location = new Point(toCriteriaCb.Location.X - pt.X, toCriteriaCb.Location.Y - pt.Y);
		}

		private void InitViewBindings()
		{
			// Registering the source in components lets components.Dispose release it as well.
			bs = new BindingSource(components);

			((System.ComponentModel.ISupportInitialize)bs).BeginInit();
			bs.AllowNew = false;
			// Binding to the type lets the bindings exist before a model does; Init swaps in the
			// real instance.
			bs.DataSource = typeof(ViewModel);

			Bind(allowEditingChk, c => c.Checked, vm => vm.AllowEditing, bs);
			Bind(filterDisplayedChk, c => c.Checked, vm => vm.FilterDisplayed, bs);
			Bind(specifyCriteriaBtn, c => c.Enabled, vm => vm.SpecifyCriteriaEnabled, bs);

			((System.ComponentModel.ISupportInitialize)bs).EndInit();
		}

		private static void Bind<T>(
			T control, 
			Expression<Func<T, object>> propA,
			Expression<Func<ViewModel, object>> propB,
			BindingSource bs) where T : IBindableComponent
		{
			ViewModel.Bind<T, ViewModel>(control, propA, propB, bs);
		}

		#region IView Members

		public void Init(Presenter presenterInit)
		{
			if (presenterInit == null)
			{
				throw new ArgumentNullException("presenterInit");
			}

			WinForms.Common.Utils.WaitCursor wc = new WinForms.Common.Utils.WaitCursor();
			try
			{
				presenter = presenterInit;
				ViewModel model = presenter.Model;

				// The button flag is synced before the model is attached, so the first binding
				// read already shows the right Enabled state.
				presenter.UpdateModel();
				bs.DataSource = model;
			}
			finally
			{
				if (wc != null)
				{
					wc.Dispose();
				}
			}
		}

		#region IWinView Members

		public bool IsValid()
		{
			// With no presenter attached the view counts as valid.
			if (presenter == null) return true;
			return presenter.GetError() == null;
		}

		public void ShowError()
		{
			if (presenter == null) return;
			IErrorInfo err = presenter.GetError();
		}

		#endregion IWinView Members

		#endregion IView Members

		private void specifyCriteriaBtn_Click(object sender, EventArgs e)
		{
			// The button does nothing while the filter check box is unchecked.
			if (!filterDisplayedChk.Checked)
			{
				return;
			}

			using (var dialog = new MembersCriteriaDialog(presenter.ConfigurationType))
			{
				dialog.SetData(presenter.Model.CriteriaDialogModel);
				DialogResult result = dialog.ShowDialog(this);

				if (result != DialogResult.OK)
				{
					return;
				}

				// Results are copied back only on OK; FilterDisplayed is not recomputed on this
				// path.
				dialog.GetDataFromControls(presenter.Model.CriteriaDialogModel);
			}
		}

		private void filterDisplayedChk_Click(object sender, EventArgs e)
		{
			// The dialog opens on every click, whether the box was just checked or unchecked; the
			// flag is then set from the dialog's result.
			using (var dialog = new MembersCriteriaDialog(presenter.ConfigurationType))
			{
				Dialogs.CriteriaDialog.ViewModel criteriaModel = presenter.Model.CriteriaDialogModel;

				dialog.SetData(criteriaModel);
				DialogResult result = dialog.ShowDialog(this);

				if (DialogResult.OK == result)
				{
					dialog.GetDataFromControls(criteriaModel);
				}

				// The flag is true if either option is on: ShowLdapFilter false and ShowSelected
				// true gives true. After Cancel it is recomputed from the unchanged criteria.
				presenter.Model.FilterDisplayed = criteriaModel.ShowLdapFilter | criteriaModel.ShowSelected;
			}
		}

		#region Windows Forms Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel containerPanel;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.Button specifyCriteriaBtn;
		private System.Windows.Forms.CheckBox filterDisplayedChk;
		private System.Windows.Forms.CheckBox allowEditingChk;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.containerPanel = new System.Windows.Forms.Panel();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.specifyCriteriaBtn = new System.Windows.Forms.Button();
			this.filterDisplayedChk = new System.Windows.Forms.CheckBox();
			this.allowEditingChk = new System.Windows.Forms.CheckBox();
			this.containerPanel.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// containerPanel
			// 
			resources.ApplyResources(this.containerPanel, "containerPanel");
			this.containerPanel.Controls.Add(this.groupBox);
			this.containerPanel.Name = "containerPanel";
			this.toolTip.SetToolTip(this.containerPanel, resources.GetString("containerPanel.ToolTip"));
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.specifyCriteriaBtn);
			this.groupBox.Controls.Add(this.filterDisplayedChk);
			this.groupBox.Controls.Add(this.allowEditingChk);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox, resources.GetString("groupBox.ToolTip"));
			// 
			// specifyCriteriaBtn
			// 
			resources.ApplyResources(this.specifyCriteriaBtn, "specifyCriteriaBtn");
			this.specifyCriteriaBtn.Name = "specifyCriteriaBtn";
			this.toolTip.SetToolTip(this.specifyCriteriaBtn, resources.GetString("specifyCriteriaBtn.ToolTip"));
			this.specifyCriteriaBtn.UseVisualStyleBackColor = true;
			this.specifyCriteriaBtn.Click += new System.EventHandler(this.specifyCriteriaBtn_Click);
			// 
			// filterDisplayedChk
			// 
			resources.ApplyResources(this.filterDisplayedChk, "filterDisplayedChk");
			this.filterDisplayedChk.Name = "filterDisplayedChk";
			this.toolTip.SetToolTip(this.filterDisplayedChk, resources.GetString("filterDisplayedChk.ToolTip"));
			this.filterDisplayedChk.UseVisualStyleBackColor = true;
			this.filterDisplayedChk.Click += new System.EventHandler(this.filterDisplayedChk_Click);
			// 
			// allowEditingChk
			// 
			resources.ApplyResources(this.allowEditingChk, "allowEditingChk");
			this.allowEditingChk.Name = "allowEditingChk";
			this.toolTip.SetToolTip(this.allowEditingChk, resources.GetString("allowEditingChk.ToolTip"));
			this.allowEditingChk.UseVisualStyleBackColor = true;
			// 
			// View
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.containerPanel);
			this.Name = "View";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.containerPanel.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
