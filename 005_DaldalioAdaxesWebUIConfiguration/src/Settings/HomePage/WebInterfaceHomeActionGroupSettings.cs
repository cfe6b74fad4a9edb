/*
 * Edits one titled, switchable group of home-page actions by wrapping a group configuration
 * element and a child settings object for the group's action list. Binding an element also binds
 * the child to the element's Actions collection. Load, Save and IsModified each handle the title
 * and enabled flag, then delegate to the child. The title is read and written through
 * ConfigurationResourceHelper, with the element's Title as the lookup value.
 */
using System;
using WebConfiguration = Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceHomeActionGroupSettings : WebInterfaceSettingsImpl
    {
        WebConfiguration.Home.HomeActionGroupElement _groupElement;

        string _title;
        bool _enabled;
        WebInterfaceHomeActionsSettings _actions;

        public WebInterfaceHomeActionGroupSettings(string configurationType)
            : base(configurationType)
        {    
            // A new group starts enabled. Its action list uses the same configuration type, so
            // resource lookups for action names match the group's.
            _enabled = true;
            _actions = new WebInterfaceHomeActionsSettings(configurationType);
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public WebInterfaceHomeActionsSettings Actions
        {
            get { return _actions; }
        }

        /// <summary>
        /// Get/Set work object
        /// </summary>
        public override object ConfigurationObject
        {
            get { return _groupElement; }
            set
            {
                _groupElement = value as WebConfiguration.Home.HomeActionGroupElement;

                if (_groupElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.Home.HomeActionGroupElement));
                }

                // Keeps the child action settings pointed at this element's collection so that the
                // child's later Load and Save calls read and write it.
                _actions.ConfigurationObject = _groupElement.Actions;
            }
        }

        /// <summary>
        /// Get/Set default work object
        /// </summary>
        public override object DefaultConfigurationObject
        {
            set
            {
                // if you need - cast an configuration object to concrete type
                WebConfiguration.Home.HomeActionGroupElement groupElement = value as WebConfiguration.Home.HomeActionGroupElement;

                if (groupElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.Home.HomeActionGroupElement));
                }
                
                // Defaults are passed down the same way: the child gets the default element's
                // Actions before this object stores the whole default element.
                _actions.DefaultConfigurationObject = groupElement.Actions;

                base.DefaultConfigurationObject = value;
            }
        }

        /// <summary>
        /// Indicates whether a settings was modified.
        /// </summary>
        /// <returns>if settings modified TRUE, otherwise FALSE</returns>
        public override bool IsModified()
        {
            if (_groupElement == null)
            {
                return true;
            }

            // The stored title is resolved through the resource helper before comparing, so it is
            // checked against the resolved text that Title holds after Load.
            if (!StringComparer.Ordinal.Equals(ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, _groupElement.Title), this.Title))
            {
                return true;
            }

            // The action list is consulted only after the title and enabled flag match.
            return _groupElement.Enabled != this.Enabled || this.Actions.IsModified();
        }

        /// <summary>
        /// Load Settings
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_groupElement);

            _title = ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, _groupElement.Title);
            _enabled = _groupElement.Enabled;
            _actions.Load();
        }

        /// <summary>
        /// Save Settings
        /// </summary>
        public override void Save()
        {
            // A group saved without an element gets a new one. The child is rebound to that
            // element's Actions so the nested Save below fills its collection.
            if (_groupElement == null)
            {
                _groupElement = new WebConfiguration.Home.HomeActionGroupElement();
                _actions.ConfigurationObject = _groupElement.Actions;
            }

            // The title text is stored through the resource helper under the element's existing
            // Title value; the element's Title itself is not changed here.
            ConfigurationResourceHelper.SetResourceString(this.ConfigurationType, _groupElement.Title, _title);
            _groupElement.Enabled = _enabled;
            _actions.Save();
        }

        public override void CopyTo(object copy)
        {
            // The direct cast requires the target to be this class. Enabled and Title are copied,
            // and the target's action list is left empty.
            var dst = (WebInterfaceHomeActionGroupSettings)copy;

            dst.Enabled = this.Enabled;
            dst.Title = this.Title;
            dst.Actions.Items.Clear();
        }
    }
}
