/*
 * A WinForms user control edits a member-of criterion: two checkboxes choose between the
 * group-type options and an LDAP filter, five checkboxes pick group scope (domain local, global,
 * universal) and kind (security, distribution), and a text box holds the filter. The constructor
 * binds every control to a ViewModel property through one BindingSource whose data source is only
 * the ViewModel type, so the bindings exist before any data does. Init then supplies the
 * presenter, points the BindingSource at the presenter's model instance and builds the
 * error-to-control map. IsValid and ShowError ask the presenter for its error, so they report
 * nothing until Init has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs.CriteriaDialog
{
    #region View

    [Localizable(true)]
    [Description("MemberOf Section Parameters view")]
    internal partial class MemberOfCriteriaView : UserControl, IWinView<Presenter, ViewModel>
    {
        #region Init

        public MemberOfCriteriaView()
        {
            // InitializeComponent must come first, because InitViewBindings uses the
            // designer-created controls and the components container.
            InitializeComponent();
            InitViewBindings();

            // No schema exists yet, so null is passed here; Init configures the box again with the
            // presenter's ServiceSchema and "user".
            this.filterTb.ConfigureAsSingleLine(null);

        }
        #endregion Init

        #region Binding

        private void InitViewBindings()
        {
            // The BindingSource is added to the components container, and Dispose in the designer
            // file clears and disposes it along with the controls' bindings.
            bs = new BindingSource(this.components);
            ((ISupportInitialize)bs).BeginInit();
            bs.AllowNew = false;
            // Binding to the type lets every binding be declared now; Init later swaps in the real
            // model instance.
            bs.DataSource = typeof(ViewModel);

            Bind(showSelectedRb, c => c.Checked, vm => vm.ShowSelected, bs);
            // Pane Enabled states use BindROM, whereas checked states and text use Bind.
            BindROM(selectedPanel, c => c.Enabled, vm => vm.SelectedPaneEnabled, bs);
            
            Bind(localChk, c => c.Checked, vm => vm.DomainLocalChecked, bs);
            Bind(globalChk, c => c.Checked, vm => vm.GlobalChecked, bs);
            Bind(universalChk, c => c.Checked, vm => vm.UniversalChecked, bs);

            Bind(securityChk, c => c.Checked, vm => vm.SecurityChecked, bs);
            Bind(distributionChk, c => c.Checked, vm => vm.DistributionChecked, bs);
         
            Bind(showLdapFilterRb, c => c.Checked, vm => vm.ShowLdapFilter, bs);
            BindROM(filterPanel, c => c.Enabled, vm => vm.FilterPaneEnabled, bs);
            // The binding targets the inner EditBox's Text, not the TextBoxWithValueRef wrapper
            // itself.
            Bind(filterTb.EditBox, c => c.Text, vm => vm.LdapFilter, bs);

            ((ISupportInitialize)bs).EndInit();
        }

        /// <summary>
        /// propA selects the control property and propB the ViewModel property; the
        /// IBindableComponent constraint limits this to controls that carry DataBindings.
        /// </summary>
        private static void Bind<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs)
            where T : IBindableComponent
        {
            ViewModelBase.Bind(control, propA, propB, bs);
        }

        private static void BindROM<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs)
            where T : IBindableComponent
        {
            ViewModelBase.BindReadOnlyModel(control, propA, propB, bs);
        }

        /// <exception cref="ArgumentNullException"><paramref name="presenterInit"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The ViewModel Type is not compatible with the Presenter.</exception>
        public void Init(Presenter presenterInit)
        {
            // Throws before any state changes, so a failed call leaves presenter still null.
            if (presenterInit == null)
                throw new ArgumentNullException("presenterInit");

            // The wait cursor lasts until the using block ends, covering the model update and the
            // first data push.
            using (new WaitCursor())
            {
                this.presenter = presenterInit;

                this.filterTb.ConfigureAsSingleLine(this.presenter.ServiceSchema, "user");

                var m = this.presenter.Model;

                // Property names come from expressions, so renaming a ViewModel property keeps the
                // map keys in step.
                Func<Expression<Func<ViewModel, object>>, string> pi = ViewModelBase.GetPropertyName;

                // Only ShowSelected and LdapFilter get entries, tying errors to the selected-types
                // checkbox or the filter edit box.
                this.scopeControlMap = new Dictionary<string, System.Windows.Forms.Control>
                    {
                        {pi(mm => mm.ShowSelected), this.showSelectedRb},
                        {pi(mm => mm.LdapFilter), this.filterTb.EditBox},
                    };

                // The update runs before the BindingSource gets the instance, so the controls'
                // first read sees the updated values.
                this.presenter.UpdateModel();
                // Replacing the type with the instance makes every binding read its property from
                // this model.
                this.bs.DataSource = m;
            }
        }
        #endregion Binding

        #region State

        private Presenter presenter;

        ///<summary>
        /// The dictionary is used to display ballon at the relevant control by it's field name.
        /// </summary>
        private Dictionary<string, System.Windows.Forms.Control> scopeControlMap;

        /// <summary>
        /// Valid means either Init was never called or the presenter reports no error; any non-null
        /// error makes this false.
        /// </summary>
        public bool IsValid()
        {
            // null -- no Validate, no View, Empty dialogs should be considered valid
            if (presenter == null)
                return true;

            if (presenter.GetError() == null)
                return true;

            return false;
        }

        public void ShowError()
        {
            // Before Init, or when there is no error, nothing is shown.
            if (presenter == null)
                return;

            var error = presenter.GetError();
            if (error == null)
                return;

            // BalloonHelper gets the map built in Init so it can place the balloon on the control
            // that matches the error.
            BalloonHelper.Show(toolTip, error, scopeControlMap);
        }

        #endregion State
    }

    #endregion View
    #region ViewModel

    /// <summary>
    /// Bindable state for MemberOfCriteriaView; each setter passes its field by ref and a cached
    /// event args object to Set from ViewModelBase.
    /// </summary>
    internal class ViewModel : ViewModelBase, IViewModel, IWinModel
    {
        #region IViewModel
        private bool showSelected;
        public bool ShowSelected
        {
            get { return this.showSelected; }
            set { Set(ref showSelected, value, showSelectedChangedArgs); }
        }

        private bool showLdapFilter;
        public bool ShowLdapFilter
        {
            get { return this.showLdapFilter; }
            set { Set(ref showLdapFilter, value, showLdapFilterChangedArgs); }
        }

        /// <summary>
        /// The view binds this and FilterPaneEnabled only through BindROM, and nothing in the view
        /// writes them.
        /// </summary>
        private bool selectedPaneEnabled;
        public bool SelectedPaneEnabled
        {
            get { return this.selectedPaneEnabled; }
            set { Set(ref selectedPaneEnabled, value, selectedPaneEnabledChangedArgs); }
        }

        private bool filterPaneEnabled;
        public bool FilterPaneEnabled
        {
            get { return this.filterPaneEnabled; }
            set { Set(ref filterPaneEnabled, value, filterPaneEnabledChangedArgs); }
        }

        private bool domainLocalChecked;
        public bool DomainLocalChecked
        {
            get { return this.domainLocalChecked; }
            set { Set(ref domainLocalChecked, value, domainLocalCheckedChangedArgs); }
        }

        private bool globalChecked;
        public bool GlobalChecked
        {
            get { return this.globalChecked; }
            set { Set(ref globalChecked, value, globalCheckedChangedArgs); }
        }

        private bool universalChecked;
        public bool UniversalChecked
        {
            get { return this.universalChecked; }
            set { Set(ref universalChecked, value, universalCheckedChangedArgs); }
        }

        private bool securityChecked;
        public bool SecurityChecked
        {
            get { return this.securityChecked; }
            set { Set(ref securityChecked, value, securityCheckedChangedArgs); }
        }

        private bool distributionChecked;
        public bool DistributionChecked
        {
            get { return this.distributionChecked; }
            set { Set(ref distributionChecked, value, distributionCheckedChangedArgs); }
        }

        /// <summary>
        /// Starts as null until the model is filled, and the filter edit box's Text binds to it.
        /// </summary>
        private string ldapFilter;
        public string LdapFilter
        {
            get { return this.ldapFilter; }
            set { Set(ref ldapFilter, value, ldapFilterChangedArgs); }
        }
        #endregion IViewModel

        #region Init
        /// <summary>
        /// Args are built once per type from IViewModel members, so each property name here has to
        /// match the ViewModel property it signals for the bound controls to refresh.
        /// </summary>
        static readonly PropertyChangedEventArgs showSelectedChangedArgs =
            CreateArgs((IViewModel m) => m.ShowSelected);

        static readonly PropertyChangedEventArgs showLdapFilterChangedArgs =
            CreateArgs((IViewModel m) => m.ShowLdapFilter);

        static readonly PropertyChangedEventArgs selectedPaneEnabledChangedArgs =
            CreateArgs((IViewModel m) => m.SelectedPaneEnabled);

        static readonly PropertyChangedEventArgs filterPaneEnabledChangedArgs =
            CreateArgs((IViewModel m) => m.FilterPaneEnabled);

        static readonly PropertyChangedEventArgs domainLocalCheckedChangedArgs =
            CreateArgs((IViewModel m) => m.DomainLocalChecked);

        static readonly PropertyChangedEventArgs globalCheckedChangedArgs =
            CreateArgs((IViewModel m) => m.GlobalChecked);

        static readonly PropertyChangedEventArgs universalCheckedChangedArgs =
            CreateArgs((IViewModel m) => m.UniversalChecked);

        static readonly PropertyChangedEventArgs securityCheckedChangedArgs =
            CreateArgs((IViewModel m) => m.SecurityChecked);

        static readonly PropertyChangedEventArgs distributionCheckedChangedArgs =
            CreateArgs((IViewModel m) => m.DistributionChecked);

        static readonly PropertyChangedEventArgs ldapFilterChangedArgs =
            CreateArgs((IViewModel m) => m.LdapFilter);
        #endregion Init

    }
    #endregion ViewModel
}
