/*
 * Editable form of a move-mailbox home action: target-object settings from the base class plus a
 * nested HPAParametersSettings for the action's Parameters element. The ConfigurationObject setter
 * binds the nested settings to that child before the base. Load, Save and IsModified handle the
 * nested settings first and then the base, while CopyTo runs the base first.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.MoveMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceMoveMailboxHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
    {
        MoveExchangeMailboxHomeActionElement configurationObject = null;

        public WebInterfaceMoveMailboxHomeActionSettings(string configurationType)
            : base(configurationType)
        {
            // The nested parameters are created once here and rebound to each new element in the
            // setter.
            ParametersSettings = new HPAParametersSettings(configurationType);
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // A wrong type goes to the throw helper and then InvalidOperationException, before
                // anything is bound.
                configurationObject = value as MoveExchangeMailboxHomeActionElement;

                if (configurationObject == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(MoveExchangeMailboxHomeActionElement));
                    throw new InvalidOperationException();
                }

                // Binding the child here keeps the nested settings working on the same element as
                // this action.
                ParametersSettings.ConfigurationObject = configurationObject.Parameters;

                base.ConfigurationObject = value;
            }
        }

        public HPAParametersSettings ParametersSettings { get; set; }

        public override bool IsModified()
        {
            if (configurationObject == null)
            {
                return true;
            }

            if (ParametersSettings.IsModified())
            {
                return true;
            }

            return base.IsModified();
        }

        public override void Load()
        {
            // The bound element is checked through ThrowIfConfigElementIsNull before nested and
            // base values are read.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            ParametersSettings.Load();

            base.Load();
        }

        public override void Save()
        {
            // Assigning a new element through the property also binds the nested settings and the
            // base, so both Save calls below write into it.
            if (ConfigurationObject == null)
            {
                ConfigurationObject = new MoveExchangeMailboxHomeActionElement();
            }

            ParametersSettings.Save();

            base.Save();
        }

        public override void CopyTo(object copy)
        {
            base.CopyTo(copy);

            // Direct cast, so a target of another type throws InvalidCastException after the base
            // copy has already run.
            WebInterfaceMoveMailboxHomeActionSettings setting = (WebInterfaceMoveMailboxHomeActionSettings)copy;

            ParametersSettings.CopyTo(setting.ParametersSettings);
        }
    }
}
