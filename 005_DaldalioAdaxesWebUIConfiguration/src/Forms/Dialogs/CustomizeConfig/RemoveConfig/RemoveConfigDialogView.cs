/*
 * Shows the configuration list for removal and binds it to the presenter's model. The Remove and
 * OK buttons' Enabled state and the list's data source follow model properties through one
 * BindingSource. Selection changes in the multi-select list are pushed into ConfigsToRemove, which
 * the presenter turns into button states; both the Remove button and the Delete key call
 * RemoveSelected. Init must receive the presenter before the view works. The hosting dialog then
 * uses IsValid, ShowError, GetRemovedConfig and the exposed Worker to finish the removal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.RemoveConfig
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Classic Dialog.")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Dialog", Justification = "<Pending>")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Dialog", Justification = "<Pending>")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Visual studio generated code.")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "DialogView", Justification = "More readable this way.")]
	internal class RemoveConfigDialogView : UserControl, IWinView<Presenter, ViewModel>
	{
		private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
		private BindingSource bs;
		private Presenter presenter;
		/// <summary>
		/// Set by the hosting dialog once its accept worker succeeds. It blocks further removals
		/// and lets the closing OK pass.
		/// </summary>
		internal bool WorkerCompleted { get; set; }
		/// <summary>
		/// Maps a model property name to the control that ShowError hands to BalloonHelper along
		/// with the error.
		/// </summary>
		private Dictionary<string, Control> scopeControlMap;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListBox list;
		internal System.Windows.Forms.Button CancelButton;
		internal System.Windows.Forms.Button RemoveButton;
		private System.Windows.Forms.Label NameLabel;
		internal System.Windows.Forms.Button OkButton;
		internal System.ComponentModel.BackgroundWorker Worker;

		public RemoveConfigDialogView()
		{
			InitializeComponent();
			InitViewBindings();
			WorkerCompleted = false;
			RemoveButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Remove;
			CancelButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Cancel;
		}


		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "components", Justification = "Generated code.")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// Data bindings are cleared and the binding source is pointed back at the
				// ViewModel type before disposal. This detaches the controls from the model
				// instance set in Init.
				var controls = this.FilterControls<Control>();
				foreach (var c in controls)
				{
					if (c.DataBindings != null)
						c.DataBindings.Clear();
				}

				bs.SuspendBinding();
				bs.DataSource = typeof(ViewModel);
				bs.DataMember = string.Empty;
				bs.ResumeBinding();
				bs.Clear();
				bs.Dispose();

				toolTip.Active = false;
				toolTip.RemoveAll();

				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitViewBindings()
		{
			bs = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(bs)).BeginInit();
			bs.AllowNew = false;
			// Until Init assigns a model instance, the source is bound to the ViewModel type, so
			// the bindings below can be created against its properties.
			bs.DataSource = typeof(ViewModel);

			Bind(RemoveButton, c => c.Enabled, vm => vm.RemoveButtonEnabled, bs);
			Bind(OkButton, c => c.Enabled, vm => vm.OkButtonEnabled, bs);
			Bind(list, c => c.DataSource, vm => vm.ConfigInfoItems, bs);
			// Items display their Title, and ListSelectedIndexChanged reads each selected item's
			// Type.
			list.DisplayMember = ViewModelBase.GetPropertyName<ConfigInfoItem>(i => i.Title);
			list.ValueMember = ViewModelBase.GetPropertyName<ConfigInfoItem>(i => i.Type);
			list.SelectedIndexChanged += ListSelectedIndexChanged;
			((System.ComponentModel.ISupportInitialize)(bs)).EndInit();
		}

		private void ListSelectedIndexChanged(object sender, EventArgs e)
		{
			if (list == null)
				return;

			if (presenter == null)
				return;

			if (presenter.Model == null)
				return;

			// An empty selection becomes an empty collection rather than null. The presenter's
			// Count checks keep working, and Remove is disabled.
			if (list.SelectedItems.Count < 1)
			{
				presenter.Model.ConfigsToRemove = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new List<string>());
				return;
			}

			// Example: selecting the second and third items yields their Type values in list
			// order, replacing the previous ConfigsToRemove as a whole.
			presenter.Model.ConfigsToRemove = new System.Collections.ObjectModel.ReadOnlyCollection<string>(list.SelectedItems.Cast<ConfigInfoItem>().Select(i => i.Type).ToList());
		}

		private static void Bind<T>(T control, System.Linq.Expressions.Expression<System.Func<T, object>> propA, 
			System.Linq.Expressions.Expression<System.Func<ViewModel, object>> propB, BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.Bind(control, propA, propB, bs);
		}


		public void Init(Presenter presenterInit)
		{
			if (presenterInit == null)
				throw new ArgumentNullException("presenterInit");
			using (var wait = new WaitCursor())
			{
				presenter = presenterInit;
				var vm = presenter.Model;
				Func<System.Linq.Expressions.Expression<System.Func<ViewModel, object>>, string> expr = ViewModelBase.GetPropertyName<ViewModel>;
				// Only ConfigsToRemove has a control in this map.
				scopeControlMap = new Dictionary<string, Control>
				                  	{
				                  		{expr.Invoke(m => m.ConfigsToRemove), list}
				                  	};

				// Changes inside the current item list rerun the enable rules even when no model
				// property changes.
				vm.ConfigInfoItems.ListChanged += (s, e) => { presenter.UpdateModel();};
				// Assigning the model instance activates the bindings built in InitViewBindings.
				bs.DataSource = vm;
				// Selection is cleared after binding, so the list box starts with nothing chosen.
				list.SelectedIndex = -1;
				list.SelectedIndices.Clear();
				list.SelectedItems.Clear();
			}
		}

		internal static DialogResult GetDeleteConfirmation(IWin32Window owner, IList<string> types)
		{
			// Titles are looked up per type. Callers must pass at least one type, because a list
			// with fewer than two entries takes the single template and reads confs[0]; the
			// dialog's FormClosing check ensures this.
			var confs = new List<string>(types.Count);
			foreach (string configType in types)
			{
				confs.Add(WebInterfaceConfiguration.GetConfigurationTitle(configType, null));
			}

		    string text = string.Empty;
			if (confs.Count < 2)
			{
				text = string.Format(ic, Strings.ConfirmDeletionSingleTextTemplate, confs[0]);
			}
			else
			{
				// Example: two types titled A and B build two lines, each a newline followed by
				// four spaces, a dash and the title. That text then fills the multiple template.
				foreach (string conf in confs)
				{
					text += Environment.NewLine + "    - " + conf;
				}
				text = string.Format(ic, Strings.ConfirmDeletionMultipleTextTemplate, text);
			}

			// No is the default button, so pressing Enter does not confirm the deletion.
			var dialogResult = MessageBox.Show(owner, text, Strings.ConfirmDeletionCaptionText, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, MainForm.CurrentCultureMessageBoxOptions);
			return dialogResult;
		}

		public bool IsValid()
		{
			// Without a presenter there is nothing to check, so the view counts as valid.
			if (presenter == null)
				return true;

			if (presenter.GetError() == null)
				return true;

			return false;
		}

		public void ShowError()
		{
			if (presenter == null)
				return;

			var error = presenter.GetError();
			if (error == null)
				return;

			BalloonHelper.Show(toolTip, error, scopeControlMap);
		}

		/// <summary>
		/// Gets removed configs.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public IList<string> GetRemovedConfig()
		{
			// Returns null before Init. Otherwise it returns a new list copied from
			// RemovedConfigs.
			if (presenter == null)
				return null;

			if (presenter.Model == null)
				return null;
			
			return presenter.Model.RemovedConfigs.ToList();
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Controls always pass non-null value.")]
		private void RemoveButton_Click(object sender, EventArgs e)
		{
			if (!presenter.Model.RemoveButtonEnabled)
				return;

			// No removals are allowed while the accept worker runs or after it has finished.
			if (Worker.IsBusy || WorkerCompleted)
				return;

			presenter.RemoveSelected();

		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Controls always pass non-null value.")]
		private void list_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Controls always pass non-null value.")]
		private void list_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData != Keys.Delete)
				return;

			if (list.SelectedIndices.Count < 1)
				return;

			// The lowest selected index is kept so the selection can move to the item that takes
			// its place after removal.
			var minInd = list.SelectedIndices.Cast<int>().Min();
			var itemsCount = list.Items.Count;
			RemoveButton.PerformClick();
			// An unchanged count means the removal was refused, so the selection is left as it
			// was.
			if (list.Items.Count == itemsCount)
				return;
			
			list.SelectedIndex = -1;
			list.SelectedIndices.Clear();
			list.SelectedItems.Clear();

			// Example: with 5 items and indices 3 and 4 removed, 3 items remain. minInd 3 exceeds
			// the last index 2, so index 2 is selected. Removing index 1 alone would select the
			// new index 1.
			if (minInd > list.Items.Count - 1)
			{
				list.SelectedIndex = list.Items.Count - 1;
				return;
			}
			list.SelectedIndex = minInd;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveConfigDialogView));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.OkButton = new System.Windows.Forms.Button();
			this.list = new System.Windows.Forms.ListBox();
			this.CancelButton = new System.Windows.Forms.Button();
			this.RemoveButton = new System.Windows.Forms.Button();
			this.NameLabel = new System.Windows.Forms.Label();
			this.Worker = new System.ComponentModel.BackgroundWorker();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.OkButton);
			this.panel1.Controls.Add(this.list);
			this.panel1.Controls.Add(this.CancelButton);
			this.panel1.Controls.Add(this.RemoveButton);
			this.panel1.Controls.Add(this.NameLabel);
			this.panel1.Name = "panel1";
			this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
			// 
			// OkButton
			// 
			resources.ApplyResources(this.OkButton, "OkButton");
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Name = "OkButton";
			this.toolTip.SetToolTip(this.OkButton, resources.GetString("OkButton.ToolTip"));
			this.OkButton.UseVisualStyleBackColor = true;
			// 
			// list
			// 
			resources.ApplyResources(this.list, "list");
			this.list.Name = "list";
			this.list.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.toolTip.SetToolTip(this.list, resources.GetString("list.ToolTip"));
			this.list.KeyDown += new System.Windows.Forms.KeyEventHandler(this.list_KeyDown);
			this.list.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.list_KeyPress);
			// 
			// CancelButton
			// 
			resources.ApplyResources(this.CancelButton, "CancelButton");
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.Name = "CancelButton";
			this.toolTip.SetToolTip(this.CancelButton, resources.GetString("CancelButton.ToolTip"));
			this.CancelButton.UseVisualStyleBackColor = true;
			// 
			// RemoveButton
			// 
			resources.ApplyResources(this.RemoveButton, "RemoveButton");
			this.RemoveButton.Name = "RemoveButton";
			this.toolTip.SetToolTip(this.RemoveButton, resources.GetString("RemoveButton.ToolTip"));
			this.RemoveButton.UseVisualStyleBackColor = true;
			this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
			// 
			// NameLabel
			// 
			resources.ApplyResources(this.NameLabel, "NameLabel");
			this.NameLabel.Name = "NameLabel";
			this.toolTip.SetToolTip(this.NameLabel, resources.GetString("NameLabel.ToolTip"));
			// 
			// Worker
			// 
			this.Worker.WorkerReportsProgress = true;
			this.Worker.WorkerSupportsCancellation = true;
			// 
			// RemoveConfigDialogView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Name = "RemoveConfigDialogView";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
