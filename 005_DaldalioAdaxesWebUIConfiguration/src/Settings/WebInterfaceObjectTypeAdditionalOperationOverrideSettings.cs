/*
 * Extends the per-object-type operation override with a DisplayInOther flag. The flag is stored
 * relative to the parent operation. Save writes a value only when the parent allows overrides and
 * the local flag differs from the parent's; otherwise it writes null. Load reads a null as the
 * parent's value. Enabled is handled by the base class on the same element, which this class
 * shares with it. IsModified checks whether an override exists both locally and in the element,
 * and then whether their values agree.
 */
using System;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryObjectAdditionalOperationElement"/> class.
    /// </summary>
    internal class WebInterfaceObjectTypeAdditionalOperationOverrideSettings :
        WebInterfaceObjectTypeOperationOverrideSettings
    {
        /// <summary>
        /// Indicates whether this operation is displayed in the 'Other' drop-down list.
        /// </summary>
        private bool displayInOther;
        /// <summary>
        /// Shadows the base's private field; the setter and Save also hand the element to the base,
        /// so both refer to the same element.
        /// </summary>
        private DirectoryObjectAdditionalOperationElement objectOperationElement;

        public WebInterfaceObjectTypeAdditionalOperationOverrideSettings(
            WebInterfaceOperationSettings parentOperation, string objectType)
            : base(parentOperation, objectType)
        {
        }

        public bool DisplayInOther
        {
            get
            {
                return displayInOther;
            }
            set
            {
                displayInOther = value;
            }
        }

        /// <summary>
        /// True only when the parent allows overrides and either the flag differs from the parent's
        /// or the base reports Enabled as false. Example: parent overrides on, parent
        /// DisplayInOther false, local true gives true.
        /// </summary>
        public override bool DefaultSettingsOverridden()
        {
            return parentOperation.OverrideDefaultSettings
                && (parentOperation.DisplayInOther != this.DisplayInOther
                    || base.DefaultSettingsOverridden());
        }

        public override object ConfigurationObject
        {
            get
            {
                return objectOperationElement;
            }
            set
            {
                objectOperationElement = value as DirectoryObjectAdditionalOperationElement;
                if (objectOperationElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectAdditionalOperationElement));
                }
                // The base keeps its own reference, which it uses for Enabled in Load and Save.
                base.ConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            // Computed first because it is needed both without an element and for comparing with
            // the stored state.
            bool valueOverridden = DefaultSettingsOverridden();
            if (objectOperationElement == null)
            {
                // With no element, any local override counts as a change and its absence does not.
                return valueOverridden;
            }
            // The element holds an override if either nullable value is set.
            bool effectiveOverride =
                objectOperationElement.DisplayInOther.HasValue ||
                objectOperationElement.Enabled.HasValue;

            // The local state and the element disagree on whether an override exists at all.
            if (valueOverridden != effectiveOverride)
            {
                return true;
            }
            // A null stored flag means the flag is inherited from the parent operation.
            bool displayInOtherValue = objectOperationElement.DisplayInOther.HasValue
                ? objectOperationElement.DisplayInOther.Value
                : parentOperation.DisplayInOther;
            if (valueOverridden)
            {
                // Both sides hold an override, so the values are compared; a missing stored
                // Enabled is treated as true.
                if (displayInOtherValue != this.DisplayInOther ||
                    NullableTypeHelper.GetValue(objectOperationElement.Enabled, true) != Enabled)
                {
                    return true;
                }
            }
            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectOperationElement);
            // Null falls back to the parent's current flag, so an unset override follows the
            // parent.
            this.displayInOther = objectOperationElement.DisplayInOther.HasValue
                ? objectOperationElement.DisplayInOther.Value
                : parentOperation.DisplayInOther;
            base.Load();
        }

        public override void Save()
        {
            if (objectOperationElement == null)
            {
                objectOperationElement = new DirectoryObjectAdditionalOperationElement();
                // The Name is copied from the parent operation. The element is then handed to the
                // base, so base.Save fills Enabled into this same element instead of creating its
                // own.
                objectOperationElement.Name = this.parentOperation.Name;
                base.ConfigurationObject = objectOperationElement;
            }
            // Example: parent DisplayInOther true and local true stores null, so the type keeps
            // following any later parent change.
            if (parentOperation.OverrideDefaultSettings == true
                    && displayInOther != parentOperation.DisplayInOther)
            {
                objectOperationElement.DisplayInOther = displayInOther;
            }
            else
            {
                objectOperationElement.DisplayInOther = null;
            }
            base.Save();
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceObjectTypeAdditionalOperationOverrideSettings settings = copy as WebInterfaceObjectTypeAdditionalOperationOverrideSettings;
            if (settings == null)
            {
                return;
            }

            // Copies only the flag here; base.CopyTo then copies Enabled.
            settings.displayInOther = this.displayInOther;

            base.CopyTo(copy);
        }
    }
}
