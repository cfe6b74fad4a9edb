/*
 * Edits a set of Exchange property values. Bag holds the working copy and the bound
 * ExchangePropertiesElement holds the stored one. Load and Save copy the whole set between them
 * with WinPropTree.Copy, and the two IsModified overloads compare them either fully or within a
 * given scope. Save creates an element when none is bound.
 */
using System;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceExchangePropertiesSettings : WebInterfaceSettingsImpl
    {
        ExchangePropertiesElement configurationObject = null;

        /// <summary>
        /// Owned working copy; Load, Save and CopyTo copy values into existing objects rather than
        /// swapping references.
        /// </summary>
        internal ExchangePropertiesElement Bag { get; set; }

        public WebInterfaceExchangePropertiesSettings(string configurationType)
            : base(configurationType)
        {
            Bag = new ExchangePropertiesElement();
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // A value that is not an ExchangePropertiesElement leaves the field null, and the
                // setter throws InvalidOperationException after the helper.
                configurationObject = value as ExchangePropertiesElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectExchangeSectionElement));
                    throw new InvalidOperationException();
                }
            }
        }

        public override bool IsModified()
        {
            if (configurationObject == null)
            {
                return true;
            }

            // An unbound element counts as modified; otherwise any difference between the stored
            // set and Bag does.
            if (WinPropTree.IsEqual(configurationObject, Bag)) return false;
            return true;
        }
        /// <summary>
        /// Scoped comparison that looks only at the properties within scope; a null scope falls
        /// back to WinPropTree.All.
        /// </summary>
        public bool IsModified(BNode scope)
        {
            if (configurationObject == null)
            {
                return true;
            }

            if (scope == null) scope = WinPropTree.All;
            if (WinPropTree.IsEqual(scope, configurationObject, Bag)) return false;
            return true;
        }
        /// <summary>
        /// Needs a bound element; its values are copied into the existing Bag.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            WinPropTree.Copy(configurationObject, Bag);
        }

        public override void Save()
        {
            if (configurationObject == null)
            {
                // The new element is kept in the field, so ConfigurationObject returns it
                // afterwards.
                configurationObject = new ExchangePropertiesElement();
            }

            WinPropTree.Copy(Bag, configurationObject);
        }

        public override void CopyTo(object copy)
        {
            if (copy == null) return;
            // Accepts a target whose runtime type is this object's type or one of its base types;
            // null and other targets are ignored without error.
            if (!copy.GetType().IsInstanceOfType(this)) return;
            WinPropTree.Copy(Bag, ((WebInterfaceExchangePropertiesSettings)copy).Bag);
        }
    }
}
