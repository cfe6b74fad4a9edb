/*
 * A WinForms editor for the parameters of a DN-string field: a base container DN, a set of object
 * types, an LDAP filter and a no-auto-search flag. SetData turns the field's string dictionary
 * into a ViewModel through Translator, wraps it in a Presenter and calls Init. Init configures the
 * text boxes and points the BindingSource at the model. GetData translates the model back into a
 * dictionary. Controls are bound to the ViewModel type once in the constructor, so later only the
 * data source changes. Validation asks the presenter for an error and shows it as a balloon at the
 * control mapped to that property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Properties.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString
{
    internal partial class DnStringEditorView: AbstractSectionFieldParamsEditor, IWinView<Presenter, ViewModel>
    {
        /// <summary>
        /// Fallback list for the object-type dialog in the designer part, used when DataFactory
        /// returns no types for the current property.
        /// </summary>
        private static readonly string[] defaultTypes = new[] { "builtinDomain", "computer", "contact", "container", "domainDns", "group", "inetOrgPerson", "user", "organizationalUnit" };
        /// <summary>
        /// Passed to the object-type dialog as ExcludeObjectTypes.
        /// </summary>
        private static readonly string[] excludeTypes = new[] { "computer", "contact", "group", "user" };

        /// <summary>
        /// Stays null until SetData or Init runs. IsValid, ShowError and ShowSpecificError treat a
        /// null presenter as having no error.
        /// </summary>
        private Presenter presenter;
        /// <summary>
        /// Maps ViewModel property names to the controls that edit them, so BalloonHelper can
        /// anchor an error balloon at the right control. It is built in Init.
        /// </summary>
        private Dictionary<string, Control> scopeControlMap;
        /// <summary>
        /// Set by SetData. The designer's link handler reads it to ask DataFactory for the object
        /// types of this property.
        /// </summary>
        private string propertyName;

        public DnStringEditorView()
        {
            // InitializeComponent must run first, because it creates bs and the controls that
            // InitViewBindings binds.
            this.InitializeComponent();
            InitControls();
            InitViewBindings();
        }

        public void Init( Presenter presenterInit )
        {
            // Init is public, so it rejects a null presenter before any state is replaced.
            if( presenterInit == null )
                throw new ArgumentNullException( "presenterInit" );

            using( new WaitCursor() )
            {
                this.presenter = presenterInit;

                // The DN box gets the container-DN search configuration for the presenter's
                // configuration type, plus the examples link it works with.
                this.specificDnTBox.Configure( global::Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.Config.ContainerDn( presenter.ConfigurationType ), new[] { "user" }, specificDnExamplesLink );
                this.ldapFilterTbox.ConfigureAsSingleLine( presenter.ServiceSchema, new[] { "user" } );

                // The method group is cast to a delegate so that lambdas can name ViewModel
                // properties. The map keys then follow property renames instead of hard-coded
                // strings.
                var propertyName = ( Func<Expression<Func<ViewModel, object>>, string> )ViewModelBase.GetPropertyName<ViewModel>;
                this.scopeControlMap = new Dictionary<string, Control>
                    {
                        { propertyName( m => m.BaseContainerDN ), this.specificDnTBox.EditBox },
                        { propertyName( m => m.ObjectTypesChecked ), this.objectTypesChk },
                        { propertyName( m => m.LdapFilter ), this.ldapFilterTbox.EditBox }
                    };
                // The model is updated before it becomes the data source, so the bound controls
                // show current values on the first bind.
                this.presenter.UpdateModel();
                this.bs.DataSource = this.presenter.Model;
            }
        }

        public override bool IsValid()
        {
            if( presenter == null )
                return true;

            // Valid exactly when the presenter reports no error.
            return ( presenter.GetError() == null );
        }

        public void ShowError()
        {
            if( presenter == null )
                return;

            var error = this.presenter.GetError();
            if( error == null )
                return;

            // Shows the error in a tooltip balloon, using scopeControlMap to find the control it
            // belongs to.
            BalloonHelper.Show( this.toolTip, error, this.scopeControlMap );
        }

        [SuppressMessage( "Microsoft.Design", "CA1062:ConditionallyRemoveValidatedArguments", MessageId = "configurationType", Justification = "ContainerDn property accepts Null" )]
        [SuppressMessage( "Microsoft.Design", "CA1062:ConditionallyRemoveValidatedArguments", MessageId = "propertyNameArg", Justification = "Method is DEMOnized" )]
        [SuppressMessage( "Microsoft.Design", "CA1062:ConditionallyRemoveValidatedArguments", MessageId = "propertyDispalyName", Justification = "Method is DEMOnized" )]
        internal override void SetData( Control host, string configurationType, string propertyNameArg, string objectType, string propertyDispalyName,
            Dictionary<string, string> fieldData, IList<WebInterfaceSectionSettings> sections, WebInterfaceObjectControlType objectControlType )
        {
            base.SetData( host, configurationType, propertyNameArg, objectType, propertyDispalyName, fieldData, sections, objectControlType );
            // Kept for the "more object types" dialog, which runs later and needs the property
            // name.
            this.propertyName = propertyNameArg;

            // The resource text for promptLabel is a format string. The field's display name is
            // inserted into its placeholder.
            this.promptLabel.Text = String
                .Format( CultureInfo.InvariantCulture, this.promptLabel.Text, propertyDispalyName );

            this.objectTypesTBox.HideCaret();
            // Each SetData call builds a new model and presenter from fieldData, replacing any
            // earlier ones.
            var model = Translator.Translate( fieldData );
            this.presenter = new Presenter( model, configurationType );
            this.Init( this.presenter );

            this.presenter.UpdateModel();
        }

        [SuppressMessage( "Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString.Translator.Translate(Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString.ViewModel)" )]
        internal override Dictionary<string, string> GetData()
        {
            // Reverse of the translation in SetData: it reads the presenter's current model, which
            // two-way bindings keep in step with the controls.
            Dictionary<string, string> result = Translator.Translate( presenter.Model );
            return result;
        }

        internal override bool ShowSpecificError()
        {
            if( presenter == null )
                return false;

            var error = this.presenter.GetError();
            if( error == null )
                return false;

            // Returns true only after an error balloon has actually been shown.
            this.ShowError();
            return true;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) ) {
                // Bindings are cleared on every control before the BindingSource is reset.
                // Otherwise controls would still reference the model while bs is torn down.
                var controls = this.FilterControls<Control>();
                foreach( var control in controls ) {
                    if( control.DataBindings != null )
                        control.DataBindings.Clear();
                }

                this.bs.SuspendBinding();
                // Pointing bs back at the ViewModel type drops its reference to the model instance
                // before Clear and Dispose.
                this.bs.DataSource = typeof( ViewModel );
                this.bs.DataMember = "";
                this.bs.ResumeBinding();
                this.bs.Clear();
                this.bs.Dispose();

                this.toolTip.Active = false;
                this.toolTip.RemoveAll();
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private static void InitControls()
        {
        }

        private void InitViewBindings()
        {
            ((ISupportInitialize)this.bs).BeginInit();

            this.bs.AllowNew = false;
            // Binding against the type lets the bindings exist before any model instance is
            // present; Init later sets the real instance.
            this.bs.DataSource = typeof( ViewModel );
            Bind( this.specificDnChk, c => c.Checked, vm => vm.BaseContainerDNChecked, this.bs );
            // BindROM gives one-way bindings: each panel's Enabled follows its checkbox's model
            // flag.
            BindROM( this.specificDnPanel, c => c.Enabled, vm => vm.BaseContainerDNChecked, this.bs );
            Bind( this.specificDnTBox.EditBox, c => c.Text, vm => vm.BaseContainerDN, this.bs );

            Bind( this.objectTypesChk, c => c.Checked, vm => vm.ObjectTypesChecked, this.bs );
            BindROM( this.objectTypesPanel, c => c.Enabled, vm => vm.ObjectTypesChecked, this.bs );

            // Users and groups bind CheckState rather than Checked, so the model can also set the
            // Indeterminate state.
            Bind( this.usersChk, c => c.CheckState, vm => vm.UsersCheckState, this.bs );
            Bind( this.usersEnabledChk, c => c.Checked, vm => vm.UsersEnabledChecked, this.bs );
            Bind( this.usersDisabledChk, c => c.Checked, vm => vm.UsersDisabledChecked, this.bs );
            Bind( this.groupsChk, c => c.CheckState, vm => vm.GroupsCheckState, this.bs );
            Bind( this.securityChk, c => c.Checked, vm => vm.SecurityChecked, this.bs );
            Bind( this.distributionChk, c => c.Checked, vm => vm.DistributionChecked, this.bs );
            Bind( this.contactsChk, c => c.Checked, vm => vm.ContactsChecked, this.bs );
            Bind( this.computersChk, c => c.Checked, vm => vm.ComputersChecked, this.bs );
            // The read-only summary box shows the model's ObjectTypesString.
            BindROM( objectTypesTBox, c => c.Text, vm => vm.ObjectTypesString, this.bs );

            Bind( this.ldapFilterChk, c => c.Checked, vm => vm.LdapFilterChecked, this.bs );
            BindROM( this.ldapFilterPanel, c => c.Enabled, vm => vm.LdapFilterChecked, this.bs );
            Bind( this.ldapFilterTbox.EditBox, c => c.Text, vm => vm.LdapFilter, this.bs );

            Bind( this.allowPendingDisplayCheckBox, c => c.Checked, vm => vm.DoNotAutoSearch, this.bs );

            ((ISupportInitialize)this.bs).EndInit();
        }

        /// <summary>
        /// A thin wrapper that fixes the model type to ViewModel for two-way binding.
        /// </summary>
        private static void Bind<T>( T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs ) where T : IBindableComponent
        {
            ViewModelBase.Bind( control, propA, propB, bs );
        }

        /// <summary>
        /// A thin wrapper for ViewModelBase.BindReadOnlyModel, used where the model drives the
        /// control's state.
        /// </summary>
        private static void BindROM<T>( T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs ) where T : IBindableComponent
        {
            ViewModelBase.BindReadOnlyModel( control, propA, propB, bs );
        }
    }
}
