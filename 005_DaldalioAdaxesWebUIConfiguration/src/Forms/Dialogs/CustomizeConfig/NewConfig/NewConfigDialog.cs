/*
 * Builds the add-configuration dialog around the deferred-configuration view and presenter,
 * seeding the model with the website list, the existing configurations sorted for display, and a
 * default for each choice. Closing with OK is routed through FormClosing: the close is cancelled,
 * the view is checked, and the collected DialogData runs through AcceptDelegate on a
 * BackgroundWorker. When the worker finishes without an error, the dialog closes itself again with
 * OK. Otherwise it shows the error and stays open with the view re-enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.MVP;

using DeferredPresenter = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig.Presenter;
using DeferredViewModel = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig.ViewModel;
using NewConfigView = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig.NewDeferredConfigDialogView;
using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewConfig
{
    /// <summary>
    /// Adds a web interface configuration: its type, the website that hosts it and the
    /// configuration it starts as a copy of, picked in the view the deferred configuration dialog
    /// shows (with no deferred configurations). On OK the valid choice is handed to AcceptDelegate
    /// on a background worker, as the remove configuration dialog does; the dialog closes with OK
    /// once every step of it reports no error.
    /// </summary>
    internal class NewConfigDialog : NewConfigDialogDesigner
    {
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        private readonly NewConfigView view;
        private readonly BackgroundWorker worker;
        private DeferredPresenter presenter;
        /// <summary>
        /// Reset before each run and set only after a successful one.
        /// </summary>
        private bool workerCompleted;

        public NewConfigDialog()
        {
            this.view = new NewConfigView { Dock = DockStyle.Fill, Name = "view" };
            this.worker = new BackgroundWorker { WorkerReportsProgress = true };

            this.SuspendLayout();
            this.ClientSize = new Size(460, 260);
            this.Controls.Add(this.view);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewConfigDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormClosing += this.NewConfigDialog_FormClosing;
            this.ResumeLayout(false);

            // The view's OK and Cancel buttons become the form's accept and cancel buttons, so
            // Enter and Esc act on them.
            this.Initialize();
            this.CancelButton = this.view.CancelButton;
            this.AcceptButton = this.view.OkButton;
        }

        private void Initialize()
        {
            var standardNames = Enum.GetNames(typeof(WebInterfaceConfigurationType));
            // Standard configurations come first, then the list is ordered by type; titles are
            // computed against the full list of types.
            var configInfos = Helper.GetConfigInfos()
                .OrderByDescending(c => c.IsStandard).ThenBy(c => c.Type).ToArray();
            var configsTypeList = configInfos.Select(c => c.Type).ToList();
            foreach (var item in configInfos)
            {
                item.Title = WebInterfaceConfiguration.GetConfigurationTitle(item.Type, configsTypeList);
            }

            var sitesInfo = AuthSettingIISHelper.GetSiteInfos();
            // Defaults are an empty name to type, the first website or -1 when none exists, the
            // first configuration in sorted order or an empty string when there is none, and no
            // deferred configurations.
            var model = new DeferredViewModel
            {
                ConfigurationType = string.Empty,
                SiteId = sitesInfo.Length > 0 ? sitesInfo[0].Id : -1,
                BaseConfigurationType = configInfos.Length > 0 ? configInfos[0].Type : string.Empty,
                SiteInfos = sitesInfo,
                ConfigInfos = configInfos,
                DeferredConfigs = new List<string>(),
            };
            this.presenter = new DeferredPresenter(model);
            this.view.Init(this.presenter);
        }

        /// <summary>
        /// Returns null before a presenter exists; the typed name is trimmed and null is read as
        /// empty, so " Sales " becomes "Sales".
        /// </summary>
        internal DialogData GetDialogData()
        {
            if (this.presenter == null || this.presenter.Model == null)
            {
                return null;
            }

            return new DialogData
            {
                ConfigurationType = (this.presenter.Model.ConfigurationType ?? string.Empty).Trim(),
                SiteId = this.presenter.Model.SiteId,
                BaseConfigurationType = this.presenter.Model.BaseConfigurationType,
            };
        }

        private void NewConfigDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close while the worker runs is refused, so the dialog can't vanish mid-accept.
            if (this.worker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            // Cancel and other results close without checks, as does the close that follows a
            // successful run.
            if (this.DialogResult != DialogResult.OK || this.workerCompleted)
            {
                return;
            }

            if (!this.view.IsValid())
            {
                this.view.ShowError();
                e.Cancel = true;
                return;
            }

            // With no accept step set, a valid OK closes straight away.
            if (this.AcceptDelegate == null)
            {
                return;
            }

            // This close is cancelled; the worker's completion closes the dialog again if the
            // accept succeeds.
            e.Cancel = true;
            this.StartAcceptWorker();
        }

        private void StartAcceptWorker()
        {
            // Removing before adding keeps exactly one subscription however many times OK is
            // pressed.
            this.worker.DoWork -= this.OnDoWork;
            this.worker.DoWork += this.OnDoWork;
            this.worker.RunWorkerCompleted -= this.OnWorkerCompleted;
            this.worker.RunWorkerCompleted += this.OnWorkerCompleted;
            this.workerCompleted = false;

            // The values are copied into DialogData on the UI thread before the worker starts, and
            // the view is disabled so they can't change during the run.
            var data = this.GetDialogData();
            this.Cursor = Cursors.WaitCursor;
            this.view.Enabled = false;
            this.worker.RunWorkerAsync(data);
        }

        /// <summary>
        /// Runs on the worker thread and leaves Result null when every step reports no error.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs args)
        {
            var data = (DialogData)args.Argument;
            try
            {
                // Stops at the first step that reports an error.
                foreach (var errorInfo in this.AcceptDelegate(data))
                {
                    if (errorInfo != null)
                    {
                        args.Result = errorInfo;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from the accept step becomes an error with scope "*" and an empty
                // title, carrying the exception's message.
                args.Result = ErrorInfo.CreateError("*", string.Empty, ex.Message);
            }
        }

        /// <summary>
        /// Runs back on the UI thread, so the view and cursor can be restored directly.
        /// </summary>
        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            this.view.Enabled = true;
            this.Cursor = Cursors.Default;

            IErrorInfo errorInfo;
            try
            {
                // Reading Result rethrows if DoWork ended with an unhandled exception; that case
                // is logged and turned into an error like the ones OnDoWork produces.
                errorInfo = args.Result as IErrorInfo;
            }
            catch (Exception ex)
            {
                ConfiguratorLogger.Log(MessageType.Error, ex.Message);
                errorInfo = ErrorInfo.CreateError("*", string.Empty, ex.Message);
            }

            // No error means success: the flag is set before Close so that FormClosing lets this
            // close through.
            if (errorInfo == null)
            {
                this.workerCompleted = true;
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }

            // The error is shown and the dialog stays open, so the user can correct the choice and
            // press OK again.
            MessageBox.Show(this, errorInfo.Text, errorInfo.Title, MessageBoxButtons.OK, GetIcon(errorInfo.ErrorLevel),
                MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
        }
    }
}
