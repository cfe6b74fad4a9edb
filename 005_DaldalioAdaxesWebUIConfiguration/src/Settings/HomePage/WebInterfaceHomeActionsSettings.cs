/*
 * Edits an ordered list of home-page actions backed by a configuration element collection. Load
 * turns each configured action element into a settings object of a matching kind, chosen by
 * CreateActionSettings from the element's runtime type, then binds and loads it. Save empties the
 * collection and refills it from the working list after saving each action. IsModified compares
 * counts, per-action changes, and names and IDs in order. The same class serves both the panel's
 * loose actions and each group's actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebConfiguration = Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.O365;
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceHomeActionsSettings : WebInterfaceSettingsImpl
    {
        /// <summary>
        /// The bound collection. IsModified, Load and Save pass it to the null-check helper before
        /// use.
        /// </summary>
        private WebConfiguration.Home.HomeActionElementCollection _actionsElement;

        /// <summary>
        /// Working list exposed through Items. Callers may add, remove and reorder entries, and
        /// Save writes them back in this order.
        /// </summary>
        private List<WebInterfaceHomeActionSettings> _actions;

        public WebInterfaceHomeActionsSettings(string configurationType)
            : base(configurationType)
        {
            _actions = new List<WebInterfaceHomeActionSettings>();
        }

        public IList<WebInterfaceHomeActionSettings> Items
        {
            get { return _actions; }
        }

        /// <summary>
        /// Reports a change when the counts differ, when any action reports its own change, or when
        /// the ordered lists of names or IDs differ.
        /// </summary>
        private bool ActionsModified(IList<WebInterfaceHomeActionSettings> settingsActions, WebConfiguration.Home.HomeActionElementCollection configurationActions)
        {
            if (settingsActions.Count != configurationActions.Count)
            {
                return true;
            }

            List<string> confNames = new List<string>();
            List<Guid> confIds = new List<Guid>();

            foreach (WebConfiguration.Home.HomeActionElement confActionElem in configurationActions)
            {
                // Names are resolved through the resource helper so they compare with the resolved
                // Name each action holds after Load.
                confNames.Add(ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, confActionElem.Name));
                confIds.Add(confActionElem.Id);
            }

            List<string> currentNames = new List<string>();
            List<Guid> currentIds = new List<Guid>();

            foreach (WebInterfaceHomeActionSettings actionSettings in settingsActions)
            {
                // Each action checks only against its own element, so a reordering passes this
                // test and is caught by the sequence checks below.
                if (actionSettings.IsModified())
                {
                    return true;
                }

                currentNames.Add(actionSettings.Name);
                currentIds.Add(actionSettings.ActionId);
            }

            // Both comparisons are by position. Configured IDs [g1, g2] against working IDs [g2,
            // g1] count as modified even though the same actions are present.
            if (!confNames.SequenceEqual(currentNames))
            {
                return true;
            }

            // IDs are checked as well as names, so swapping two actions that share a display name
            // still counts as a change.
            if (!confIds.SequenceEqual(currentIds))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks the settings class for an action element by testing its runtime type against each
        /// known element type in turn. The first match wins, and an element matching none gets a
        /// plain WebInterfaceHomeActionSettings. Only an empty settings object is created here;
        /// Load binds it and reads the values. For example, a ModifyO365PropertiesHomeActionElement
        /// that matches none of the earlier checks yields an HPASettings.
        /// </summary>
        private WebInterfaceHomeActionSettings CreateActionSettings(WebConfiguration.Home.HomeActionElement actionElement)
        {
            if (actionElement is WebConfiguration.Home.CreateObjectHomeActionElement)
            {
                return new WebInterfaceCreateObjectHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.ModifyObjectHomeActionElement)
            {
                return new WebInterfaceModifyObjectHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.CopyObjectHomeActionElement)
            {
                return new WebInterfaceCopyObjectHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.ViewObjectHomeActionElement)
            {
                return new WebInterfaceViewObjectsHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.ResetPasswordHomeActionElement)
            {
                return new WebInterfaceResetPasswordHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.ChangePasswordHomeActionElement)
            {
                return new WebInterfaceChangePasswordHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.EnableAccountHomeActionElement)
            {
                return new WebInterfaceEnableAccountHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.DisableAccountHomeActionElement)
            {
                return new WebInterfaceDisableAccountHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.UnlockAccountHomeActionElement)
            {
                return new WebInterfaceUnlockAccountHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.MoveObjectHomeActionElement)
            {
                return new WebInterfaceMoveObjectHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.AddGroupMemberHomeActionElement)
            {
                return new WebInterfaceAddGroupMemberHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.RemoveGroupMemberHomeActionElement)
            {
                return new WebInterfaceRemoveGroupMemberHomeActionSettings(this.ConfigurationType);
            }
            
            if (actionElement is WebConfiguration.Home.ManageGroupMembershipHomeActionElement)
            {
                return new WebInterfaceManageGroupMembershipHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.DeleteObjectHomeActionElement)
            {
                return new WebInterfaceDeleteObjectHomeActionSettings(this.ConfigurationType);
            }
            
            if (actionElement is WebConfiguration.Home.CreateExchangeMailboxHomeActionElement)
            {
                return new WebInterfaceCreateMailboxHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.CustomCommandHomeActionElement)
            {
                return new WebInterfaceCustomCommandHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.ExternalLinkHomeActionElement)
            {
                return new WebInterfaceExternalLinkHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.SendSmsHomeActionElement)
            {
                return new WebInterfaceSendSmsHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.MoveExchangeMailboxHomeActionElement)
            {
                return new WebInterfaceMoveMailboxHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.ModifyExchangePropertiesHomeActionElement)
            {
                return new WebInterfaceModifyExchangePropertiesHomeActionSettings(this.ConfigurationType);
            }

            if (actionElement is WebConfiguration.Home.ModifyO365PropertiesHomeActionElement)
            {
                return new HPASettings(this.ConfigurationType);
            }

            // Fallback for any other element type, so Load never receives null from this method.
            return new WebInterfaceHomeActionSettings(this.ConfigurationType);
        }
        
        /// <summary>
        /// Get/Set work object
        /// </summary>
        public override object ConfigurationObject
        {
            get { return _actionsElement; }
            set
            {
                // A null value, or one of another type, leaves the field null and reaches the
                // helper call.
                _actionsElement = value as WebConfiguration.Home.HomeActionElementCollection;

                if (_actionsElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.Home.HomeActionElementCollection));
                }
            }
        }

        /// <summary>
        /// Indicates whether a settings was modified.
        /// </summary>
        /// <returns>if settings modified TRUE, otherwise FALSE</returns>
        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_actionsElement);

            return ActionsModified(_actions, _actionsElement);
        }

        /// <summary>
        /// Load Settings
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_actionsElement);

            // Clearing first makes Load rebuild the working list from the element, discarding
            // unsaved edits and avoiding duplicates on a repeated call.
            _actions.Clear();

            foreach (WebConfiguration.Home.HomeActionElement confElem in _actionsElement)
            {
                WebInterfaceHomeActionSettings actionSettings = CreateActionSettings(confElem);
                
                // Binding comes before Load because each action's Load reads its bound element.
                actionSettings.ConfigurationObject = confElem;
                actionSettings.Load();

                _actions.Add(actionSettings);
            }
        }

        /// <summary>
        /// Save Settings
        /// </summary>
        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_actionsElement);

            // The collection is rebuilt rather than updated, so removed actions disappear and the
            // saved order is the order of Items.
            _actionsElement.Clear();

            foreach (WebInterfaceHomeActionSettings actionSettings in _actions)
            {
                // Each action is saved before its element is read back, so its values are already
                // written into the element being added.
                actionSettings.Save();

                WebConfiguration.Home.HomeActionElement confElem = actionSettings.ConfigurationObject as WebConfiguration.Home.HomeActionElement;

                // An action whose ConfigurationObject is not a HomeActionElement is left out of
                // the rebuilt collection.
                if (confElem != null)
                {
                    _actionsElement.Add(confElem);
                }
            }
        }

        public override void CopyTo(object copy)
        {
        }
    }

}
