/*
 * Hosts the removal view in a modal form, seeds it with the configurations held by
 * WebInterfaceConfigurationManager, and on OK confirms and carries out the removal. An OK close
 * passes through a chain of checks in the FormClosing handler: validation, a non-empty removed
 * set, a Yes/No/Cancel confirmation, and then either an immediate close or a background run of
 * AcceptDelegate. While that worker runs, the close is cancelled and the view is disabled.
 * OnWorkerCompleted then either closes with OK, having set WorkerCompleted so the second
 * FormClosing pass lets the close through, or shows the returned error and leaves the dialog open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.RemoveConfig
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Classic Dialog.")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Dialog", Justification = "<Pending>")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Dialog", Justification = "<Pending>")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Visual studio generated code.")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "DialogView", Justification = "More readable this way.")]

    internal class RemoveConfigDialogDesigner : GenericExecutorForm<RemoveConfigDialog.DialogData>
    {
    }
	internal class RemoveConfigDialog : RemoveConfigDialogDesigner
	{
		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

		private System.ComponentModel.IContainer components;
		private RemoveConfigDialogView view;

        /// <summary>
        /// Payload handed to AcceptDelegate: the configuration types collected in the model's
        /// RemovedConfigs.
        /// </summary>
        internal class DialogData : IData
        {
            public IList<string> RemovedTypes { get; internal set; }
        }

		public RemoveConfigDialog()
		{
			InitializeComponent();
			Initialize();

			// Escape maps to the view's Cancel button and Enter to its OK button. The view exists
			// only after InitializeComponent has run.
			CancelButton = view.CancelButton;
			AcceptButton = view.OkButton;
		}

		private void Initialize()
		{
			    // A configuration counts as standard when its type matches a member name of
			    // WebInterfaceConfigurationType, ignoring case.
			    string[] standardConfigTypes = Enum.GetNames(typeof(WebInterfaceConfigurationType));
			    var cm = WebInterfaceConfigurationManager.Instance;
			    var configs = cm.Configurations.ToArray();
				var list = new List<ConfigInfoItem>(configs.Length);
			    foreach (var config in configs)
			    {
			        list.Add(new ConfigInfoItem {Type = config.ConfigurationType, Title = config.Title, IsStandard = standardConfigTypes.Contains(config.ConfigurationType, cmp)});
			    }

			    // The first configuration's type is preselected as ConfigsToRemove, so the enable
			    // rules have a selection to evaluate before the user clicks anything.
			    var initFirstItem = string.Empty;
			    if (list.Count > 0)
			    {
			        initFirstItem = list[0].Type;
			    }

			    var viewModel = new ViewModel { ConfigsToRemove = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new string[] {initFirstItem}), ConfigInfoItems = new BindingList<ConfigInfoItem>(list) };
				var presenter = new Presenter(viewModel);
				// Init must run before UpdateModel. Init binds the view to this model and hooks
				// list changes; UpdateModel then computes the initial button states.
				view.Init(presenter);
				presenter.UpdateModel();
		}

		public RemoveConfigDialog.DialogData GetDialogData()
		{
		    // Copies RemovedConfigs into a fresh list, giving the worker a snapshot separate from
		    // the model's collection.
		    return new RemoveConfigDialog.DialogData
		    {
                RemovedTypes = new List<string>(view.GetRemovedConfig())
			};
		}

		private void RemoveConfigDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Blocks every close, including Cancel, while the accept worker is running.
			if (view.Worker.IsBusy)
			{
				e.Cancel = true;
				return;
			}
			if (DialogResult == DialogResult.OK)
			{
				// This is the second pass after a successful worker run. OnWorkerCompleted set the
				// flag before calling Close, so the form closes without asking again.
				if (view.WorkerCompleted)
					return;

				if (e.Cancel)
					return;

				if (!view.IsValid())
				{
					view.ShowError();
					e.Cancel = true;
					return;
				}

				var removedTypes = view.GetRemovedConfig();
				// Pressing OK before anything has been removed keeps the dialog open without a
				// message.
				if (removedTypes.Count < 1)
				{
					e.Cancel = true;
					return;
				}

				var confirmation = RemoveConfigDialogView.GetDeleteConfirmation(this, removedTypes);
				// Both No and Cancel in the confirmation keep the dialog open.
				if (confirmation != DialogResult.Yes)
				{
					e.Cancel = true;
					return;
				}
				
				if (this.AcceptDelegate == null)
				{
					e.Cancel = false;
					return;
				}

				// Closing is postponed here. The worker's completion handler closes the form once
				// AcceptDelegate reports no error.
				e.Cancel = true;
				this.StartAcceptWorkerAsync();
			}
		}

		private void StartAcceptWorkerAsync()
		{
			// Each handler is removed before it is added, so repeated OK attempts after an error
			// do not attach it twice.
			view.Worker.DoWork -= this.OnDoWork;
			view.Worker.DoWork += this.OnDoWork;

			view.Worker.ProgressChanged -= this.OnProgressChanged;
			view.Worker.ProgressChanged += this.OnProgressChanged;

			view.Worker.RunWorkerCompleted -= this.OnWorkerCompleted;
			view.Worker.RunWorkerCompleted += this.OnWorkerCompleted;
			view.WorkerCompleted = false;

			var data = this.GetDialogData();
			Cursor.Current = Cursors.WaitCursor;
			this.Cursor = Cursors.WaitCursor;
			view.Enabled = false;

			// Passes the DialogData snapshot as the worker argument. OnDoWork reads it back from
			// DoWorkEventArgs.Argument on a pool thread.
			view.Worker.RunWorkerAsync(data);
		}
		private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			view.Worker.DoWork -= this.OnDoWork;
			view.Worker.ProgressChanged -= this.OnProgressChanged;
			view.Worker.RunWorkerCompleted -= this.OnWorkerCompleted;

			IErrorInfo ei;
			try
			{
				// Reading Result rethrows if DoWork ended with an exception. Such a failure is
				// logged and turned into an error info here.
				ei = args.Result as IErrorInfo;
			}
			catch (Exception ex)
			{
				Utils.ConfiguratorLogger.Log(MessageType.Error, ex.Message);
				ei = ErrorInfo.CreateError("*", string.Empty, ex.Message);
			}

			// A null error info means success. Completion is marked before Close so that
			// FormClosing lets the OK close through.
			if (ei == null)
			{
				view.WorkerCompleted = true;
				DialogResult = DialogResult.OK;
				Close();
				view.Enabled = true;
				this.Cursor = Cursors.Default;
				Cursor.Current = Cursors.Default;
				return;
			}
			// On error the view is re-enabled and the dialog stays open, so the user can retry OK
			// or cancel.
			view.Enabled = true;
			this.Cursor = Cursors.Default;
			Cursor.Current = Cursors.Default;
			MessageBox.Show(this, ei.Text, ei.Title, MessageBoxButtons.OKCancel, GetIcon(ei.ErrorLevel), MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
		}

		private void OnProgressChanged(object sender, ProgressChangedEventArgs args)
		{
		}
		private void OnDoWork(object sender, DoWorkEventArgs args)
		{
			// Every ReportProgress call needs WorkerReportsProgress, which the view turns on for
			// this worker.
			BackgroundWorker worker = (BackgroundWorker)sender;
			DialogData data = (DialogData)args.Argument;
			worker.ReportProgress(10);
			try
			{
				try
				{
					// The returned sequence is enumerated one entry at a time. The first non-null
					// entry becomes Result and ends the work. An empty sequence, or one with only
					// null entries, leaves Result null, which OnWorkerCompleted treats as success.
					var erInfos = AcceptDelegate(data);
					foreach (var ei in erInfos)
					{
						worker.ReportProgress(10);
						if (ei != null)
						{
							args.Result = ei;
							return;
						}
					}
				}
				catch (Exception ex)
				{
					// An exception from AcceptDelegate or from enumerating its result becomes an
					// error info in Result, rather than surfacing through the worker's Error.
					var errInfo = ErrorInfo.CreateError(@"*", string.Empty, ex.Message);
					args.Result = errInfo;
				}
			}
			finally
			{
				// Reports 100 on every exit path, including the early return on an error.
				worker.ReportProgress(100);
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveConfigDialog));
			this.view = new RemoveConfigDialogView();
			this.SuspendLayout();
			// 
			// view
			// 
			resources.ApplyResources(this.view, "view");
			this.view.Name = "view";
			// 
			// RemoveConfigDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.view);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RemoveConfigDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RemoveConfigDialog_FormClosing);
			this.ResumeLayout(false);
		}
	}
}
