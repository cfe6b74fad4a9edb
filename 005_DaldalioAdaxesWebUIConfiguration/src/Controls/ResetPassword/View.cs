/*
 * Binds the reset-password settings controls to a ViewModel through one BindingSource and shows
 * presenter validation errors as balloon tips. The constructor builds the designer controls, then
 * creates the BindingSource typed to ViewModel so every binding can be declared before any model
 * exists. Init later supplies the presenter, sets up the template box, maps error scopes to
 * controls and swaps the data source to the presenter's model. IsValid and ShowError both ask the
 * presenter for its error and treat a missing presenter as having none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Daldalio.Adaxes.WinForms.Common.Utils;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ResetPassword {
    partial class View : UserControl, IWinView<Presenter, ViewModel> {
        /// <summary>
        /// Turns a ViewModel property lambda into a property name string, used to build the keys of
        /// scopeControlMap.
        /// </summary>
        private static readonly Func<Expression<Func<ViewModel, object>>, string> scope = ViewModelBase.GetPropertyName;

        private Presenter presenter;
        /// <summary>
        /// Stays null until Init runs; ShowError returns before using it when no presenter is set,
        /// so the null map is never passed on.
        /// </summary>
        private Dictionary<string, Control> scopeControlMap;

        public View() {
            InitializeComponent();
            InitViewBindings();
        }

        protected override void Dispose( bool disposing ) {
            if (disposing && (components != null)) {
                // Bindings on all descendant controls are cleared before the BindingSource is torn
                // down, so no control keeps a binding to it.
                Control[] controls = this.FilterControls<Control>();
                foreach (Control control in controls) {
                    if (control.DataBindings != null)
                        control.DataBindings.Clear();
                }

                // Binding is suspended while the data source is moved off the presenter's model,
                // then the source is cleared and disposed.
                this.bs.SuspendBinding();
                this.bs.DataSource = typeof(MoveMailbox.ViewModel);
                this.bs.DataMember = "";
                this.bs.ResumeBinding();
                this.bs.Clear();
                this.bs.Dispose();

                this.toolTip.Active = false;
                this.toolTip.RemoveAll();

                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitViewBindings() {
            // The designer declares bs but never creates it, so this must run after
            // InitializeComponent; passing components means components.Dispose also covers it.
            this.bs = new BindingSource(this.components);
            ( (ISupportInitialize)( this.bs )).BeginInit();

            this.bs.AllowNew = false;
            // A type as DataSource gives the bindings the ViewModel's property list with no
            // instance yet; Init replaces it with the real model.
            this.bs.DataSource = typeof( ViewModel );
            
            Bind( this.defaultTemplateTb.EditBox,      c => c.Text,    vm => vm.DefaultTemplate,       this.bs);
            Bind( this.defaultTemplateReadonlyChk,     c => c.Checked, vm => vm.DefaultTemplateReadonly,   this.bs);
            // The same checkbox is bound twice, once for Checked and once for Enabled.
            Bind( this.defaultTemplateReadonlyChk,  c => c.Enabled,    vm => vm.DefaultTemplateReadonlyEnabled,    this.bs);
            Bind( this.generateChk,                 c => c.Checked, vm => vm.Generate,          this.bs);
            Bind( this.spelloutChk,                 c => c.Checked, vm => vm.Spellout,          this.bs);
            Bind( this.viewPasswordPolicyChk,       c => c.Checked, vm => vm.ViewPasswordPolicy, this.bs);
            Bind( this.mustChangePasswordAtNextLogonChk,    c => c.Checked, vm => vm.MustChangePasswordAtNextLogon, this.bs);
            Bind( this.cannotChangePasswordChk,     c => c.Checked, vm => vm.CannotChangePassword,  this.bs);
            Bind( this.passwordNeverExpiresChk,     c => c.Checked, vm => vm.PasswordNeverExpires,  this.bs);
            Bind( this.optionsVisibleChk,           c => c.Checked, vm => vm.OptionsVisible,        this.bs);
            Bind( this.optionsReadonlyChk,          c => c.Checked, vm => vm.OptionsReadonly,       this.bs);
            Bind( this.defaultOptionsForSingleUserChk, c => c.Checked, vm => vm.DefaultOptionsForSingleUser,  this.bs);
            Bind( this.unlockAccountChk,            c => c.Checked, vm => vm.UnlockAccount,         this.bs);
            Bind( this.sendSMSVerificationChk,      c => c.Checked, vm => vm.SendSMSVerification,   this.bs);
            

            ( (ISupportInitialize)( this.bs )).EndInit();
        }

        /// <summary>
        /// Fixes the model side to ViewModel so lambdas such as vm =&gt; vm.Generate type-check,
        /// then hands off to ViewModelBase.Bind.
        /// </summary>
        private static void Bind<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs) 
            where T : IBindableComponent {
            ViewModelBase.Bind(control, propA, propB, bs);
        }

        #region IWinView Members

        /// <summary>
        /// With no presenter yet, the view counts as valid.
        /// </summary>
        public bool IsValid() {
            if (this.presenter == null)
                return true;

            return this.presenter.GetError() == null;
        }

        public void ShowError() {
            if (this.presenter == null)
                return;

            IErrorInfo error = this.presenter.GetError();
            if (error == null)
                return;

            BalloonHelper.Show(this.toolTip, error, this.scopeControlMap);
        }

        #endregion

        #region IWinView<Presenter> Members

        /// <summary>
        /// Must be called after construction; a null presenter throws, so the other members can
        /// rely on one being set.
        /// </summary>
        public void Init( Presenter presenterInit ) {
            if (presenterInit == null)
                throw new ArgumentNullException( "presenterInit" );

            this.presenter = presenterInit;

            this.defaultTemplateTb.ConfigureAsSingleLine( presenter.ServiceSchema, 
                new string[] { "user" } );

            this.scopeControlMap = new Dictionary<string, Control>() 
                                         { 
                                            { scope( m => m.DefaultTemplate ), 
                                                this.defaultTemplateTb.EditBox }
                                         };

            // The model is refreshed before it becomes the data source, so the controls first show
            // the updated values.
            using (new WaitCursor()) {
                presenter.UpdateModel();
                this.bs.DataSource = presenter.Model;
            }

        }

        #endregion
    }
}
