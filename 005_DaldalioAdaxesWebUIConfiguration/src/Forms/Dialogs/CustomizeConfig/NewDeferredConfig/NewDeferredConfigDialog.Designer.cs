using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig
{
    internal class NewDeferredConfigDialog : Form
    {
        private Presenter presenter;
        private System.ComponentModel.IContainer components;
        private NewDeferredConfigDialogView view;
        private System.Windows.Forms.Panel panel1;
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        List<string> deferredConfigs = new List<string>();

        public NewDeferredConfigDialog(IEnumerable<string> deferredConfigsInit)
        {
            deferredConfigs = deferredConfigsInit.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            InitializeComponent();
            Initialize();
            CancelButton = view.CancelButton;
            AcceptButton = view.OkButton;
        }

        private void Initialize()
        {
            var standardNames = Enum.GetNames(typeof(WebInterfaceConfigurationType));
            var shallowComparer = new ShallowComparer<ConfigInfoItem>((a, b) => cmp.Equals(a.Type, b.Type), (c) => c.Type.GetHashCode());
            var configInfos = Helper.GetConfigInfos().Union(deferredConfigs.Select(d => new ConfigInfoItem{Type = d, IsStandard = standardNames.Contains(d, cmp)}), shallowComparer)
                .OrderByDescending(c => c.IsStandard).ThenBy(c => c.Type).ToArray();
            
            var configsTypeList = configInfos.Select(c => c.Type).ToList();
            foreach (var item in configInfos)
            {
                item.Title = WebInterfaceConfiguration.GetConfigurationTitle(item.Type, configsTypeList);
            }

            var sitesInfo = AuthSettingIISHelper.GetSiteInfos();
            var model = new ViewModel
            {
                ConfigurationType = string.Empty,
                SiteId = sitesInfo[0].Id,
                BaseConfigurationType = configInfos[0].Type,

                SiteInfos = sitesInfo,
                ConfigInfos = configInfos,
                DeferredConfigs = deferredConfigs
            };
            presenter = new Presenter(model);
            view.Init(presenter);

            // Prevents visual elements flickering
            view.Dock = DockStyle.None;
            view.Dock = DockStyle.Fill;
        }

        internal DialogData GetDialogData()
        {
            if (presenter == null || presenter.Model == null)
            {
                return null;
            }

            return new DialogData
            {
                ConfigurationType = presenter.Model.ConfigurationType.Trim(),
                SiteId = presenter.Model.SiteId,
                BaseConfigurationType = presenter.Model.BaseConfigurationType
            };
        }

        private void NewDeferredConfigDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            if (view.IsValid())
            {
                return;
            }

            e.Cancel = true;
            view.ShowError();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewDeferredConfigDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.view = new NewDeferredConfigDialogView();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.view);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // view
            // 
            resources.ApplyResources(this.view, "view");
            this.view.Name = "view";
            // 
            // NewDeferredConfigDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewDeferredConfigDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewDeferredConfigDialog_FormClosing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
