/*
 * Adapts a change-password home action element for editing. The ConfigurationObject setter keeps a
 * typed reference to the element and also passes the value to the base class, which does the
 * loading and saving. Load needs an element to be present. Save creates a new element and
 * registers it with the base class first when none was set, and IsModified reports true in that
 * case so the new element gets written.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceChangePasswordHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
    {
        ChangePasswordHomeActionElement changePasswordActionElement;

        public WebInterfaceChangePasswordHomeActionSettings(string configurationType)
            : base(configurationType)
        {
            
        }

        public override object ConfigurationObject
        {
            get
            {
                return changePasswordActionElement;
            }
            set
            {
                changePasswordActionElement = value as Daldalio.Adaxes.Web.Configuration.Home.ChangePasswordHomeActionElement;
                if (changePasswordActionElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Daldalio.Adaxes.Web.Configuration.Home.ChangePasswordHomeActionElement));
                base.ConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            if (changePasswordActionElement == null)
            {
                return true;
            }
            return base.IsModified();
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(changePasswordActionElement);

            base.Load();
        }

        public override void Save()
        {
            if (changePasswordActionElement == null)
            {
                // Assigned through base.ConfigurationObject rather than this class's setter, so
                // the base class works on the same new element that base.Save then fills.
                changePasswordActionElement = new ChangePasswordHomeActionElement();
                base.ConfigurationObject = changePasswordActionElement;
            }

            base.Save();
        }
    }
}
