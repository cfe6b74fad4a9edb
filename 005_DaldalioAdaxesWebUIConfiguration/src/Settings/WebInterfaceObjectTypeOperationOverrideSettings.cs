/*
 * Holds the per-object-type Enabled override of a parent operation. Only a disable is stored: Save
 * writes false when the parent allows overriding and the local value is false, and writes null
 * otherwise, meaning the type inherits. Load reads null as true. IsModified compares whether the
 * local state would store an override with whether the element has one, and then compares the
 * values. The parent supplies the configuration type, the operation name and the
 * OverrideDefaultSettings switch.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps <see cref="DirectoryObjectOperationElement"/> class.
    /// </summary>
    internal class WebInterfaceObjectTypeOperationOverrideSettings : WebInterfaceSettingsImpl
    {
        protected bool enabled;
        /// <summary>
        /// The parent is read on every check and save, so changes to it affect this override's
        /// result later.
        /// </summary>
        protected WebInterfaceOperationSettings parentOperation;
        protected string objectType;
        private DirectoryObjectOperationElement objectOperationElement;

        public WebInterfaceObjectTypeOperationOverrideSettings(
            WebInterfaceOperationSettings parentOperation, string objectType)
            : base(parentOperation.ConfigurationType)
        {
            // Starts enabled, matching how Load reads a missing stored value.
            enabled = true;

            this.parentOperation = parentOperation;
            this.objectType = objectType;
        }

        public string ObjectType
        {
            get
            {
                return objectType;
            }
        }

        /// <summary>
        /// Indicates whether this operation is enabled for the owner grid view.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        /// <summary>
        /// Indicates whether default operation settings have been overridden
        /// for the owner grid view.
        /// </summary>
        /// <returns>
        /// <c>true</c> if default operation settings have been overridden;
        /// otherwise, <c>false</c>.
        /// </returns>
        public virtual bool DefaultSettingsOverridden()
        {
            // Only disabling counts. For example, enabled false with parent overrides on gives
            // true; enabled true gives false whatever the parent says.
            return enabled != true
                && parentOperation.OverrideDefaultSettings == true;
        }

        public override object ConfigurationObject
        {
            get
            {
                return objectOperationElement;
            }
            set
            {
                objectOperationElement = value as DirectoryObjectOperationElement;
                if (objectOperationElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectOperationElement));
                }
            }
        }

        public override bool IsModified()
        {
            // Unlike the subclass, this requires an assigned element before comparing.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectOperationElement);
            bool valueOverridden = DefaultSettingsOverridden();
            // Differs when only one side holds an override, for example locally disabled while the
            // element stores null.
            if (valueOverridden != objectOperationElement.Enabled.HasValue)
            {
                return true;
            }
            // When overridden, Enabled is false, so a stored explicit true is reported as a
            // change.
            if (valueOverridden &&
                NullableTypeHelper.GetValue(objectOperationElement.Enabled, true) != Enabled)
            {
                return true;
            }
            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectOperationElement);
            // A missing value reads as enabled.
            enabled = NullableTypeHelper.GetValue(objectOperationElement.Enabled, true);
        }

        public override void Save()
        {
            if (objectOperationElement == null)
            {
                objectOperationElement = new DirectoryObjectOperationElement();
            }
            // The Name is refreshed from the parent on every Save, not only when the element is
            // created.
            objectOperationElement.Name = this.parentOperation.Name;
            if (parentOperation.OverrideDefaultSettings == true && enabled == false)
            {
                objectOperationElement.Enabled = enabled;
            }
            else
            {
                // Null clears any earlier override, so the type falls back to the parent's
                // settings.
                objectOperationElement.Enabled = null;
            }

        }

        public override void CopyTo(object copy)
        {
            WebInterfaceObjectTypeOperationOverrideSettings settings = copy as WebInterfaceObjectTypeOperationOverrideSettings;
            if (settings == null)
            {
                return;
            }

            // Only the flag is copied; the target keeps its own parent operation and object type.
            settings.enabled = this.enabled;
        }
    }
}
