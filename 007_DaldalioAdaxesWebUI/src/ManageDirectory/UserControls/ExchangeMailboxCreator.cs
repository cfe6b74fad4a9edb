/*
 * Form control for creating Exchange mailboxes for one or more selected users, driven by the
 * ExchangeMailboxCreatorPresenter made in CreatePresenter. The presenter reads the alias, the
 * selected mailbox storages, the storage selection type and the storage pattern item through
 * members that delegate to the alias and storage editors. Configuration parameters sit in a field
 * set from outside, and Confirmation passes straight through to the form view. The title, the
 * section remark and the storage editor's label differ between one target and several.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Utils;
using WebControls = System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    public class ExchangeMailboxCreator :
        ExchangeTaskFormViewBaseControl, ExchangeMailboxCreatorPresenter._IExchangeMailboxCreator, IExchangeMailboxCreator
    {
        #region public members

        public CreateMailboxParametersElement ConfigurationParameters
        {
            get
            {
                return this.configurationParameters;
            }
            set
            {
                this.configurationParameters = value;
            }
        }

        public string Alias
        {
            get
            {
                return AliasEditor.AliasValue;
            }
        }

        public IList<Guid> AllowedMailboxStorageGuids
        {
            get
            {
                return this.StorageEditor.MailboxStorageEditor.SelectedStorages;
            }
        }

        public ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM SelectMailboxStorageType
        {
            get
            {
                return this.StorageEditor.MailboxStorageEditor.MailboxSelectionType;
            }
        }

        public MailboxStoragePropertyPatternItemInfo MailboxStoragePropertyPatternItem
        {
            get
            {
                // Null when the editor has no property info or pattern item; a pattern item of
                // another type also gives null through the as cast.
                if (this.StorageEditor.PropertyInfo == null
                    || this.StorageEditor.PropertyInfo.PropertyPatternItemInfo == null)
                {
                    return null;
                }

                return (this.StorageEditor.PropertyInfo.PropertyPatternItemInfo as MailboxStoragePropertyPatternItemInfo);
            }
        }

        public string Confirmation
        {
            get
            {
                // Goes through the FormView override, which returns FV.
                return this.FormView.Confirmation;
            }
            set
            {
                this.FormView.Confirmation = value;
            }
        }

        #endregion // public members

        #region private members

        private CreateMailboxParametersElement configurationParameters;
        #endregion //private members

        #region public layout controls

        protected WebControls.Localize TitleLocalize;

        protected DirectoryObjectFormView FV;

        protected DirectoryObjectFormViewPropertiesSection GeneralSection;

        protected AliasPropertyEditor AliasEditor;

        protected ExchangeMailboxStoragePropertyEditor StorageEditor;

        protected PendingOperationPanel POPanel;

        protected OperationInfoViewer ResultViewer;

        #endregion

        #region ExchangeMailboxCreatorPresenter._IExchangeMailboxCreator

        ISmartPropertyEditor ExchangeMailboxCreatorPresenter._IExchangeMailboxCreator.AliasPropertyEditor
        {
            get { return AliasEditor; }
        }

        IPropertyEditor ExchangeMailboxCreatorPresenter._IExchangeMailboxCreator.MailboxDatabasePropertyEditor
        {
            get { return StorageEditor; }
        }

        #endregion

        #region events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.AliasEditor.PropertyNameCellCssClass = HtmlUtils.AddCssClass(
                this.AliasEditor.PropertyNameCellCssClass, "bold");
            this.StorageEditor.PropertyNameCellCssClass = HtmlUtils.AddCssClass(
                this.StorageEditor.PropertyNameCellCssClass, "bold");

            // The save button and its loading-panel text are relabelled for creation.
            this.FV.SaveButtonText = Strings.Create;
            this.FV.FormSubmitComponentLoadingPanelSubmitText = Strings.Creating;

            ResultViewer.Visualizer = new ExchangeOperationInfoTargetObjectVisualizer();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Page.Title = string.Format(
                CultureInfo.CurrentCulture,
                Strings.TitleTemplate,
                this.TitleLocalize.Text);
        }
        #endregion // events

        #region properties

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.FV;
            }
        }

        protected override PendingOperationPanel PendingOperationPanel
        {
            get
            {
                return this.POPanel;
            }
        }

        protected override OperationInfoViewer OperationResultsViewer
        {
            get
            {
                return this.ResultViewer;
            }
        }

        #endregion // properties

        #region overridden members

        protected override IPresenter CreatePresenter()
        {
            return new ExchangeMailboxCreatorPresenter(this);
        }

        protected override void LoadControlForMultipleObjects()
        {
            TitleLocalize.Text = ManageDirectoryStrings.CreateNewMailbox;

            // Remark carries the number of selected users, e.g. five users fill the template with
            // 5.
            this.GeneralSection.Remark = string.Format(
                CultureInfo.CurrentCulture,
                ManageDirectoryStrings.UsersSelectedTemplate,
                this.FV.TargetObjects.Count);

            // With several users the storage editor is labelled as a set of allowed stores; a
            // single user gets the single-store label instead.
            this.StorageEditor.PropertyDisplayName = ManageDirectoryStrings.AllowedMailboxStores;
        }

        protected override void LoadControlForSingleObject()
        {
            // Single-target title names TargetObjects[0].
            TitleLocalize.Text = string.Format(
                CultureInfo.CurrentCulture,
                ManageDirectoryStrings.CreateNewMailBoxTemplate,
                this.FV.TargetObjects[0].Name); 

            this.StorageEditor.PropertyDisplayName = ManageDirectoryStrings.MailboxStore;
        }

        #endregion // overridden members
    }
}
