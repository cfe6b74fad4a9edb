/*
 * Adapts the target-object home action settings to an unlock-account action element. It keeps a
 * typed reference to that element and hands the same object to the base class, so the base logic
 * reads and writes it. Load and IsModified add a null check on the typed element before deferring
 * to the base, and Save creates a new element when none exists.
 */
using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceUnlockAccountHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
    {

        public WebInterfaceUnlockAccountHomeActionSettings(string configurationType)
            : base(configurationType)
        {
        }

        #region IWebInterfaceSettings Members

        public override object ConfigurationObject
        {
            get
            {
                return unlockAccountActionElement;
            }
            set
            {
                unlockAccountActionElement = value as UnlockAccountHomeActionElement;
                if (unlockAccountActionElement == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof (UnlockAccountHomeActionElement));
                }
                // This is reached only after the type check passes, so the base receives the same
                // object held in the typed field.
                base.ConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            if (unlockAccountActionElement == null)
            {
                return true;
            }
            return base.IsModified();
        }

        public override void Load()
        {
            Utils.ExceptionThrowHelper.ThrowIfConfigElementIsNull(unlockAccountActionElement);
            base.Load();
        }

        public override void Save()
        {
            if (unlockAccountActionElement == null)
            {
                unlockAccountActionElement = new UnlockAccountHomeActionElement();
                // The new element is handed to the base before base.Save so that the base writes
                // into the same object this class now holds.
                base.ConfigurationObject = unlockAccountActionElement;
            }
            base.Save();
        }

        #endregion

        private UnlockAccountHomeActionElement unlockAccountActionElement;
    }
}
