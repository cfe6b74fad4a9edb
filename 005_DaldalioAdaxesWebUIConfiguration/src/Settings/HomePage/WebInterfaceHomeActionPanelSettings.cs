/*
 * Edits the home page's action panel, which consists of a list of loose actions, an ordered list
 * of action groups and a session cache flag, all backed by one panel configuration element.
 * Binding the element also binds the loose-action child to its Actions. Load then builds one group
 * settings object per configured group, binding and loading each. Save writes the children back
 * and rebuilds the element's group collection from the working list, so the saved order follows
 * Groups. IsModified checks the cache flag, then the groups, then the loose actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebConfiguration = Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceHomeActionPanelSettings : WebInterfaceSettingsImpl
    {
        #region fields

        WebConfiguration.Home.HomeActionPanelElement _homeActionPanelElement;

        WebInterfaceHomeActionsSettings _actions;
        List<WebInterfaceHomeActionGroupSettings> _groups;
        bool _actionsSessionCacheEnabled;

        #endregion

        public WebInterfaceHomeActionPanelSettings(string configurationType)
            : base(configurationType)
        {
            _actions = new WebInterfaceHomeActionsSettings(configurationType);
            _groups = new List<WebInterfaceHomeActionGroupSettings>();
            // A new panel starts with the session cache enabled and no groups.
            _actionsSessionCacheEnabled = true;
        }

        public WebInterfaceHomeActionsSettings Actions
        {
            get { return _actions; }
        }

        public IList<WebInterfaceHomeActionGroupSettings> Groups
        {
            get { return _groups; }
        }

        public bool ActionsSessionCacheEnabled
        {
            get { return _actionsSessionCacheEnabled; }
            set { _actionsSessionCacheEnabled = value; }
        }

        /// <summary>
        /// Decides whether the group list differs from the configured one: a different count, any
        /// group reporting its own change, or a different title order.
        /// </summary>
        private bool GroupsModified(IList<WebInterfaceHomeActionGroupSettings> settingsGroups, WebConfiguration.Home.HomeActionGroupElementCollection configurationGroups)
        {
            // An added or removed group is detected here without resolving any titles.
            if (settingsGroups.Count != configurationGroups.Count)
            {
                return true;
            }

            // Titles are resolved through the resource helper so they match the resolved text each
            // group's Title holds after Load.
            List<string> confTitles = new List<string>();

            foreach (WebConfiguration.Home.HomeActionGroupElement confGroup in configurationGroups)
            {
                confTitles.Add(ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, confGroup.Title));
            }

            List<string> curTitles = new List<string>();

            foreach (WebInterfaceHomeActionGroupSettings groupSettings in settingsGroups)
            {
                // Each group compares itself only with its own bound element, so this catches
                // edits inside a group but not a change of order.
                if (groupSettings.IsModified())
                {
                    return true;
                }

                curTitles.Add(groupSettings.Title);
            }

            // SequenceEqual is order-sensitive. Configured titles [A, B] against working titles
            // [B, A] have equal counts and unchanged groups, yet count as modified here.
            if (!confTitles.SequenceEqual(curTitles))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Get/Set work object
        /// </summary>
        public override object ConfigurationObject
        {
            get { return _homeActionPanelElement; }
            set
            {
                _homeActionPanelElement = value as WebConfiguration.Home.HomeActionPanelElement;

                if (_homeActionPanelElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.Home.HomeActionPanelElement));
                }

                _actions.ConfigurationObject = _homeActionPanelElement.Actions;
            }
        }

        /// <summary>
        /// Get/Set default work object
        /// </summary>
        public override object DefaultConfigurationObject
        {
            set
            {
                WebConfiguration.Home.HomeActionPanelElement homeActionPanelElement = value as WebConfiguration.Home.HomeActionPanelElement;

                if (homeActionPanelElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.Home.HomeActionPanelElement));
                }

                _actions.DefaultConfigurationObject = homeActionPanelElement.Actions;

                base.DefaultConfigurationObject = value;
            }
        }

        /// <summary>
        /// Indicates whether a settings was modified.
        /// </summary>
        /// <returns>if settings modified TRUE, otherwise FALSE</returns>
        public override bool IsModified()
        {
            // Unlike the group and group-selection settings, which return true when no element is
            // bound, this passes the element to the null-check helper.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_homeActionPanelElement);

            if (_homeActionPanelElement.ActionsSessionCacheEnabled != this.ActionsSessionCacheEnabled)
            {
                return true;
            }

            if (GroupsModified(_groups, _homeActionPanelElement.Groups))
            {
                return true;
            }

            return _actions.IsModified();
        }

        /// <summary>
        /// Load Settings
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_homeActionPanelElement);

            _actions.Load();

            // Clearing first makes repeated Load calls rebuild the group list from the element
            // instead of appending duplicates.
            _groups.Clear();

            foreach (WebConfiguration.Home.HomeActionGroupElement confElem in _homeActionPanelElement.Groups)
            {
                WebInterfaceHomeActionGroupSettings groupSettings = new WebInterfaceHomeActionGroupSettings(this.ConfigurationType);

                // Each group is bound before its Load, because that Load reads from the bound
                // element.
                groupSettings.ConfigurationObject = confElem;
                groupSettings.Load();

                _groups.Add(groupSettings);
            }

            this.ActionsSessionCacheEnabled = _homeActionPanelElement.ActionsSessionCacheEnabled;
        }

        /// <summary>
        /// Save Settings
        /// </summary>
        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_homeActionPanelElement);

            _actions.Save();

            // The element's group collection is emptied and refilled from the working list, so
            // removed groups disappear and the configured order becomes the working order.
            _homeActionPanelElement.Groups.Clear();

            foreach (WebInterfaceHomeActionGroupSettings groupSettings in _groups)
            {
                // Saving first lets a group without an element create one, so its
                // ConfigurationObject is set when it is read below.
                groupSettings.Save();

                WebConfiguration.Home.HomeActionGroupElement confElem = groupSettings.ConfigurationObject as WebConfiguration.Home.HomeActionGroupElement;

                if (confElem != null)
                {
                    _homeActionPanelElement.Groups.Add(confElem);
                }
            }

            _homeActionPanelElement.ActionsSessionCacheEnabled = this.ActionsSessionCacheEnabled;
        }

        public override void CopyTo(object copy)
        {
        }
    }
}
