/*
 * Wraps a form-view control element by delegating all work to one nested form-view settings
 * object, which the constructor creates. Assigning the configuration object or the default passes
 * that element's FormView child to the nested object, so IsModified, Load and Save simply forward
 * to it. The setter must run before Load. Save can run without it: a new control element is then
 * created and its FormView is wired into the nested settings before saving.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryObjectFormViewControlElement"/> class.
    /// </summary>
    internal class WebInterfaceObjectFormViewControlSettings : WebInterfaceSettingsImpl
    {
        private WebInterfaceObjectFormViewSettings formViewSettings;
        private DirectoryObjectFormViewControlElement objectFormViewControlElement;

        public WebInterfaceObjectFormViewControlSettings(string configurationType)
            : base(configurationType)
        {
            // The nested settings exists from construction on, so FormView is never null and the
            // setters below can forward to it.
            formViewSettings = new WebInterfaceObjectFormViewSettings(configurationType);
        }

        public WebInterfaceObjectFormViewSettings FormView
        {
            get
            {
                return formViewSettings;
            }
        }

        public override object ConfigurationObject
        {
            get
            {
                return objectFormViewControlElement;
            }
            set
            {
                objectFormViewControlElement = value as DirectoryObjectFormViewControlElement;
                if (objectFormViewControlElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectFormViewControlElement));
                }
                // The nested settings works directly on the child element, so the changes it saves
                // land inside this control element.
                formViewSettings.ConfigurationObject = objectFormViewControlElement.FormView;
            }
        }

        public override object DefaultConfigurationObject
        {
            set
            {
                DirectoryObjectFormViewControlElement objectFormViewControlElement = value as DirectoryObjectFormViewControlElement;
                if (objectFormViewControlElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectFormViewControlElement));
                }
                // The default element is split the same way: its FormView child goes to the nested
                // settings, and the whole element goes to the base.
                formViewSettings.DefaultConfigurationObject = objectFormViewControlElement.FormView;
                base.DefaultConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            // Only the form view's state decides modification; the control element has no fields
            // of its own to compare.
            return formViewSettings.IsModified();
        }

        /// <summary>
        /// Updates local properties using data of the <see cref="ConfigurationObject"/>.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectFormViewControlElement);
            formViewSettings.Load();
        }

        /// <summary>
        /// Updates the <see cref="ConfigurationObject"/>
        /// using data of the local properties.
        /// </summary>
        public override void Save()
        {
            if (objectFormViewControlElement == null)
            {
                objectFormViewControlElement = new DirectoryObjectFormViewControlElement();
                // The new element's FormView is wired in before the nested Save. Without this, the
                // nested Save would create its own detached form-view element, and the new control
                // element would stay empty.
                formViewSettings.ConfigurationObject = objectFormViewControlElement.FormView;
            }
            formViewSettings.Save();
        }

        public override void CopyTo(object copy)
        {
        }
    }
}
