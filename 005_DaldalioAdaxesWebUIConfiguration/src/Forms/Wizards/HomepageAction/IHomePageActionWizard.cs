/*
 * Declares the home page action wizard contract. It holds the action settings object, the action
 * type, name and texts, and groups of flags and values for selecting target objects, groups and
 * containers. Further members cover custom form and details view settings, SMS text and Exchange
 * properties. ConfigurationType, AdmService, CustomCommands, AllowedObjectTypes,
 * DefaultObjectTypes, AllowOtherObjectTypes and PredefinedFields are get-only, so only the
 * implementation sets them. Eight methods sit beside the properties: five bool queries, two object
 * type getters and ResetActionSettings.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal interface IHomePageActionWizard : IWizard
    {
        WebInterfaceHomeActionSettings ActionSettings { get; set; }

        string ConfigurationType { get; }

        IAdmService AdmService { get; }

        HomePageActionType ActionType { get; set; }

        string ActionName { get; set; }

        string ActionDescription { get; set; }

        string ActionConfirmation { get; set; }

        string ActionObjectType { get; set; }

        string LinkToURL { get; set; }

        bool OpenInNewWindow { get; set; }

        /// <summary>
        /// Get-only: callers can change the list's contents through IList but cannot swap in
        /// another list.
        /// </summary>
        IList<CustomCommandInfo> CustomCommands { get; }

        /// <summary>
        /// CustomCommandId is a Guid; CustomCommands above lists the CustomCommandInfo entries it
        /// can match.
        /// </summary>
        Guid CustomCommandId { get; set; }

        TargetObjectSelectionType TargetSelectionType { get; set; }

        bool AllowMultipleSelection { get; set; }

        bool AllowSelectingUnderSpecificObjectOnly { get; set; }

        string TargetObjectSpecificDN { get; set; }

        string TargetObjectBaseContainerDn { get; set; }

        bool AllowSelectingObjectsOfSpecificTypesOnly { get; set; }

        /// <summary>
        /// Each selection limit follows the same pattern of a bool flag plus the values it applies,
        /// here AllowSelectingObjectsOfSpecificTypesOnly with this get-only list.
        /// </summary>
        List<string> AllowedObjectTypes { get; }

        IList<string> DefaultObjectTypes { get; }

        /// <summary>
        /// Unlike the other Allow flags this has no setter, so only the implementation decides its
        /// value.
        /// </summary>
        bool AllowOtherObjectTypes { get; }

        bool AlwaysModifySpecifiedGroup { get; set; }

        string ForcedSelectedGroupDn { get; set; }

        bool AllowGroupMultipleSelection { get; set; }

        bool AllowSelectingGroupsUnderSpecificObjectOnly { get; set; }

        string TargetGroupBaseContainerDn { get; set; }

        bool AllowSelectingGroupsOfSpecificTypesOnly { get; set; }

        /// <summary>
        /// Group types and group scopes are separate values, so each limit is set on its own.
        /// </summary>
        SearchGroupTypes AllowedGroupTypes { get; set; }

        SearchGroupScopes AllowedGroupScopes { get; set; }


        bool AllowSelectingGroupsMatchingFilterOnly { get; set; }

        string TargetGroupSelectionFilter { get; set; }


        bool AllowSelectingObjectsMatchingFilterOnly { get; set; }

        string TargetObjectSelectionFilter { get; set; }

        bool AllowSelectingOUsOnly { get; set; }

        bool UseCustomForm { get; set; }

        bool UseCustomDetailsView { get; set; }

        WebInterfaceObjectFormViewSettings CustomFormSettings { get; set; }

        WebInterfaceObjectDetailsViewSettings CustomDetailsViewSettings { get; set; }

        /// <summary>
        /// Get-only dictionary of string keys to string values; entries are added or removed in
        /// place.
        /// </summary>
        IDictionary<string, string> PredefinedFields { get; }


        bool AllowSelectingOnlyUnderSubtree { get; set; }

        string RootContainerDn { get; set; }

        bool DisallowSelectingRootContainer { get; set; }

        bool SelectDefaultTargetContainer { get; set; }

        string TargetContainerDn { get; set; }

        bool AlwaysUseDefaultContainer { get; set; }

        bool SelectContainerMatchingFilterOnly { get; set; }

        string TargetContainerSelectionFilter { get; set; }


        string SmsDefaultText { get; set; }

        bool SmsForceUseDefaultText { get; set; }

        bool TargetContainerAutoStartSearch { get; set; }

        bool TargetGroupAutoStartSearch { get; set; }

        bool TargetObjectAutoStartSearch { get; set; }

        /// <summary>
        /// The five bool queries take no arguments; each answer comes from the implementation, not
        /// from the caller.
        /// </summary>
        bool CanPerformOnCurrentUser();

        bool CanPerformOnMultipleObjects();

        bool CanSelectObjectTypes();

        bool IsDefaultFormAvailable();

        bool IsDefaultDetailsViewAvailable();

        string GetCustomCommandObjectType();

        RecipientType ExchangePropRecipentType { get; set; }

        ControlData ExchangePropControlData { get; set; }

        void ResetActionSettings();

        string[] GetValRefObjectTypes();
    }
}
