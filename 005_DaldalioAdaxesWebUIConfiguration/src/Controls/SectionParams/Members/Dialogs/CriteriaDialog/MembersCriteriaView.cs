/*
 * A WinForms user control that edits a members criteria view model through data binding. The
 * constructor builds the controls and binds the check boxes, panels and filter text box to a
 * BindingSource whose data source starts as the model type. Init then swaps that data source for
 * the presenter's model instance, so the controls show and edit its values. IsValid and ShowError
 * both ask the presenter for its current error, and ShowError places balloons using a map from
 * view-model property names to controls. Dispose clears the controls' bindings and resets the
 * binding source before releasing the components.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;

#region Referenced namespaces

using model = Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog.ViewModel;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog
{
    [System.ComponentModel.Localizable(true)]
    [System.ComponentModel.Description("Members Section Parameters view")]
    internal partial class MembersCriteriaView : UserControl, IWinView<Presenter, model>
    {
        #region Private Fields

        private BindingSource bs;
        private Presenter presenter;
        /// <summary>
        /// Maps a view-model property name to the control that shows its error balloon. It stays
        /// null until Init builds it.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.Forms.Control> scopeControlMap;

        #endregion

        #region c'tors
        /// <summary>
        /// Initializes the new instance of <see cref="MembersCriteriaView"/>.
        /// </summary>
        public MembersCriteriaView()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because it uses the components container and the
            // controls created there.
            this.InitViewBindings();
            // No schema is supplied here. Init configures the box again with the presenter's
            // schema and "user".
            this.filterTb.ConfigureAsSingleLine(null);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                // Bindings on the child controls are removed first, so no control still reads from
                // the model while the source is reset below.
                foreach (var inputLine in this.FilterControls<System.Windows.Forms.Control>())
                {
                    if (inputLine.DataBindings != null)
                    {
                        inputLine.DataBindings.Clear();
                    }
                }

                // Setting the data source back to the model type, between Suspend and Resume,
                // detaches the model instance before the source is cleared and disposed.
                this.bs.SuspendBinding();
                this.bs.DataSource = typeof(model);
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
        #endregion

        #region Private Methods

        private void InitViewBindings()
        {
            this.bs = new BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.bs)).BeginInit();

            this.bs.AllowNew = false;
            // Until Init supplies an instance, the source is bound to the model type, so bindings
            // can be created against its property list.
            this.bs.DataSource = typeof(model);

            Bind(this.showSelectedRb, c => c.Checked, vm => vm.ShowSelected, this.bs);
            BindROM(this.selectedPanel, c => c.Enabled, vm => vm.SelectedPaneEnabled, this.bs);

            // The users box binds CheckState instead of Checked, so it can carry Indeterminate as
            // well as Checked and Unchecked.
            Bind(this.usersChk, c => c.CheckState, vm => vm.UsersCheckState, this.bs);
            Bind(this.usersEnabledChk, c => c.Checked, vm => vm.UsersEnabledChecked, this.bs);
            Bind(this.usersDisabledChk, c => c.Checked, vm => vm.UsersDisabledChecked, this.bs);

            Bind(this.groupsChk, c => c.Checked, vm => vm.GroupsChecked, this.bs);

            Bind(this.contactsChk, c => c.Checked, vm => vm.ContactsChecked, this.bs);

            Bind(this.computersChk, c => c.Checked, vm => vm.ComputersChecked, this.bs);

            Bind(this.showLdapFilterRb, c => c.Checked, vm => vm.ShowLdapFilter, this.bs);
            BindROM(this.filterPanel, c => c.Enabled, vm => vm.FilterPaneEnabled, this.bs);
            // The bound control is EditBox, the same control that Init registers for LdapFilter
            // errors.
            Bind(this.filterTb.EditBox, c => c.Text, vm => vm.LdapFilter, this.bs);

            ((System.ComponentModel.ISupportInitialize)(this.bs)).EndInit();
        }

        /// <summary>
        /// Fixes the source type to the view model, so lambdas such as vm =&gt; vm.ShowSelected are
        /// checked against its properties.
        /// </summary>
        private static void Bind<T>(T control, Expression<Func<T, object>> propA, Expression<Func<model, object>> propB, BindingSource bs)
            where T : System.Windows.Forms.IBindableComponent
        {
            ViewModelBase.Bind(control, propA, propB, bs);
        }

        private static void BindROM<T>(T control, Expression<Func<T, object>> propA, Expression<Func<model, object>> propB, BindingSource bs)
            where T : System.Windows.Forms.IBindableComponent
        {
            ViewModelBase.BindReadOnlyModel(control, propA, propB, bs);
        }

        #endregion

        #region IWinView<Presenter,model> Members

        /// <summary>
        /// Attaches the view to the <param name="presenterInit" /> object.
        /// </summary>
        public void Init(Presenter presenterInit)
        {
            if (presenterInit == null) { throw new ArgumentNullException("presenterInit"); }
            using (var waitCursor = new WaitCursor())
            {
                this.presenter = presenterInit;
                this.filterTb.ConfigureAsSingleLine(presenter.ServiceSchema, "user");

                model model = this.presenter.Model;

                // Turns a property lambda into its name, so the map keys match the property names
                // that errors are matched against.
                Func<Expression<Func<ViewModel, object>>, string> getPropName = ViewModelBase.GetPropertyName;
                this.scopeControlMap = new System.Collections.Generic.Dictionary<string, System.Windows.Forms.Control>
                {
                    { getPropName(m => m.ShowSelected), this.showSelectedRb },
                    { getPropName(m => m.LdapFilter), this.filterTb.EditBox },
                };

                // The model is updated before it becomes the data source, so the controls pick up
                // the updated values when they bind.
                presenter.UpdateModel();
                // change binding src
                this.bs.DataSource = model;

                // update captions if the model provides custom text
                if (!String.IsNullOrEmpty(model.ShowSelectedText)) { this.showSelectedRb.Text = model.ShowSelectedText; }
                // A caption is replaced only when the model text is non-empty. An empty or null
                // text keeps the caption from the designer resources.
                if (!String.IsNullOrEmpty(model.ShowLdapFilterText)) { this.showLdapFilterRb.Text = model.ShowLdapFilterText; }
            } // disposal of wait cursor
        }

        /// <summary>
        /// Returns true if form is valid.
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Before Init attaches a presenter, the view reports itself valid, and ShowError shows
            // nothing.
            if (this.presenter == null) { return true; }
            return this.presenter.GetError() == null;
        }

        /// <summary>
        /// Shows balloon tooltips with error information.
        /// </summary>
        public void ShowError()
        {
            if (this.presenter == null) { return; }

            var error = this.presenter.GetError();
            if (error == null) { return; }

            // The error is passed with scopeControlMap, which links a property name to the control
            // for its balloon.
            BalloonHelper.Show(this.toolTip, error, this.scopeControlMap);
        }
        #endregion
    }
}
