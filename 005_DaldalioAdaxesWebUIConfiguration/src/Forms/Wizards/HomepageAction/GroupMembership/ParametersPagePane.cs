/*
 * Edits the parameters of the group membership home page action by turning the wizard's settings
 * object into a ViewModel for the members view, then turning the edited model back into settings.
 * SetData must run first, because UpdateData, Translate and UpdateControls all read the wizard it
 * stores. UpdateData(false) builds a new Presenter from the wizard's parameters and binds the view
 * to it. UpdateData(true) reads that presenter's model, so a load has to come before any save.
 * ValidateData defers to the view and shows the view's error when input is invalid.
 */
#region Using

using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control;
using CriteriaDialog = Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.GroupMembership
{
/// <summary>
/// Page for fine tuning of the 'Manage membership' home action
/// </summary>
internal sealed partial class ParametersPagePane : WizardPaneControl, IWizardPage
    {
    /// <summary>
    /// Assigned only in SetData and null until then.
    /// </summary>
    private HomePageActionWizard wizard;
    /// <summary>
    /// Replaced on every load; it stays null until the first UpdateData(false).
    /// </summary>
    private Presenter presenter;

    public ParametersPagePane ()
        {
        InitializeComponent ();
        }

    #region Implementation of IWizardPage

    /// <summary>
    /// Page title for panel
    /// </summary>
    public string Title
        {
        get
            {
            return PageTitle;
            }
        }

    /// <summary>
    /// Page Subtitle for panel
    /// </summary>
    public string Subtitle
        {
        get
            {
            return PageSubtitle;
            }
        }

    /// <summary>
    /// Update page from controls...
    /// </summary>
    public void UpdateData (bool fromControls)
        {
        if (fromControls)
            {
            // A new settings object is built and then copied into the wizard's existing instance,
            // so the wizard keeps the same reference.
            WebInterfaceManageGroupMembershipHomeActionParametersSettings translatedSettings = Translate (presenter.Model);
            translatedSettings.CopyTo (wizard.GroupMembershipParameters);
            }
        else
            {
            // The finally block disposes the wait cursor even when building the presenter or
            // initializing the view throws.
            var waitCursor = new WaitCursor ();
            try
                {
                var models = Translate(wizard.GroupMembershipParameters);
                // Each load makes a fresh presenter, so the view always starts from the wizard's
                // current parameters.
                presenter = new Presenter (models, wizard.ConfigurationType);
                view.Init (presenter);
                UpdateControls ();
                }
            finally
                {
                if (null != waitCursor)
                    {
                    waitCursor.Dispose ();
                    }
                }
            }
        }

    private static ViewModel Translate (WebInterfaceManageGroupMembershipHomeActionParametersSettings parameters)
        {
        var model = new ViewModel();
        model.AllowEditing = parameters.AllowEditing;
        // The filter is treated as displayed, and criteria editing is enabled, when an LDAP filter
        // or at least one object type is set; ObjectType None with an empty or null filter gives
        // false.
        model.FilterDisplayed = IsAnyFilterDefined(parameters);
        model.SpecifyCriteriaEnabled = model.FilterDisplayed;

        var criteriaDialogModel = new CriteriaDialog.ViewModel();
        criteriaDialogModel.UsersEnabledChecked  = parameters.ObjectType.Has (SearchObjectTypes.UsersEnabled);
        criteriaDialogModel.UsersDisabledChecked = parameters.ObjectType.Has (SearchObjectTypes.UsersDisabled);
        criteriaDialogModel.GroupsChecked        = parameters.ObjectType.Has (SearchObjectTypes.Groups);
        criteriaDialogModel.ContactsChecked      = parameters.ObjectType.Has (SearchObjectTypes.Contacts);
        criteriaDialogModel.ComputersChecked     = parameters.ObjectType.Has (SearchObjectTypes.Computers);
        criteriaDialogModel.LdapFilter           = parameters.LdapFilter;
        criteriaDialogModel.ShowSelected         = parameters.FilterSelection.Has(MemberFilterSelection.Selected);
        criteriaDialogModel.ShowLdapFilter       = parameters.FilterSelection.Has(MemberFilterSelection.Ldap);
        model.CriteriaDialogModel = criteriaDialogModel;
        return model;
        }

    private static bool IsAnyFilterDefined (WebInterfaceManageGroupMembershipHomeActionParametersSettings parameters)
        {
        if (!string.IsNullOrEmpty (parameters.LdapFilter))
            {
            return true;
            }

        if (parameters.ObjectType != SearchObjectTypes.None)
            {
            return true;
            }

        return false;
        }

    internal WebInterfaceManageGroupMembershipHomeActionParametersSettings Translate (ViewModel model)
        {
        var settings = new WebInterfaceManageGroupMembershipHomeActionParametersSettings (wizard.ConfigurationType);

        CriteriaDialog.ViewModel criteriaModel = model.CriteriaDialogModel;
        var searchObjectTypes = SearchObjectTypes.None;
        var ldapFilter = string.Empty;

        // Object types and the LDAP filter are kept only when the filter is displayed; otherwise
        // they are saved as None and an empty string, whatever the dialog model still holds.
        if (model.FilterDisplayed)
            {
            Set (ref searchObjectTypes, SearchObjectTypes.UsersEnabled,  criteriaModel.UsersEnabledChecked);
            Set (ref searchObjectTypes, SearchObjectTypes.UsersDisabled, criteriaModel.UsersDisabledChecked);
            Set (ref searchObjectTypes, SearchObjectTypes.Groups,         criteriaModel.GroupsChecked);
            Set (ref searchObjectTypes, SearchObjectTypes.Contacts,       criteriaModel.ContactsChecked);
            Set (ref searchObjectTypes, SearchObjectTypes.Computers,      criteriaModel.ComputersChecked);
            ldapFilter = criteriaModel.LdapFilter;
            }

        settings.ObjectType = searchObjectTypes;
        settings.LdapFilter = ldapFilter;
        settings.AllowEditing = model.AllowEditing;
        // Filter selection flags come from the dialog model whether or not the filter is
        // displayed; ShowSelected and ShowLdapFilter both true give Selected | Ldap.
        settings.FilterSelection = MemberFilterSelection.None;
        if (criteriaModel.ShowSelected)
            {
            settings.FilterSelection |= MemberFilterSelection.Selected;
            }
        if (criteriaModel.ShowLdapFilter)
            {
            settings.FilterSelection |= MemberFilterSelection.Ldap;
            }

        return settings;
        }

    /// <summary>
    /// Adds the flag when needSet is true and removes it otherwise; since Translate starts from
    /// None, calling it for each type yields exactly the checked ones, e.g. UsersEnabled and Groups
    /// checked give UsersEnabled | Groups.
    /// </summary>
    private static void Set (ref SearchObjectTypes options, SearchObjectTypes option, bool needSet)
        {
        if (needSet)
            {
            options |= option;
            }
        else
            {
            options &= ~option;
            }
        }

    private void UpdateControls ()
        {
        // This page enables every wizard button except Back.
        wizard.SetWizardButtons((int)(WizardButtons.All & ~WizardButtons.Back));
        }

    /// <summary>
    /// Validate data: all data was entered, can move to next page
    /// </summary>
    public bool ValidateData ()
        {
        // When this returns false the wizard should stay on the page, and the view reports the
        // problem itself.
        if (view.IsValid())
            {
            return true;
            }
        view.ShowError();
        return false;
        }

    /// <summary>
    /// called Next/Prev when the wizard is moving to next/prev page
    /// after ValidateData returns true
    /// </summary>
    public void OnNextPage(CancelEventArgs e)
        {}
    /// <summary>
    /// called Next/Prev when the wizard is moving to next/prev page
    /// after ValidateData returns true
    /// </summary>
    public void OnPrevPage(CancelEventArgs e)
        {}

    /// <summary>
    /// Finishing needs no extra work here; values reach the wizard through UpdateData(true).
    /// </summary>
    public void OnWizardFinish (CancelEventArgs e)
        {}

    public void OnBeforeShow(CancelEventArgs e)
        {}

    /// <summary>
    /// Sets instance of the owner wizard
    /// </summary>
    /// <param name="iWizard"></param>
    public void SetData (IWizard iWizard)
        {
        // The cast throws if the owner is not a HomePageActionWizard, since this page reads its
        // GroupMembershipParameters and ConfigurationType.
        wizard = (HomePageActionWizard) iWizard;
        }

    #endregion
    }
}
