/*
 * Holds the visibility, more-actions placement and custom display name of a grid view operation
 * element, and moves them between the element and editable fields. Load and Save both require the
 * element to be set. The custom display name is not stored in the element itself but read and
 * written through ConfigurationResourceHelper, keyed by ConfigurationType and the element's
 * CustomDisplayName. The protected fields let derived operation settings read and extend this
 * state.
 */
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceBaseGridViewOperationSettings : WebInterfaceSettingsImpl
    {
        private DirectoryGridViewOperationBaseElement operationBaseElement;

        protected bool displayInOther;
        protected bool enabled;
        protected string customDisplayName;

        public WebInterfaceBaseGridViewOperationSettings(string configurationType) : base(configurationType)
        {
            // New settings start enabled, which Save writes as Visible unless it is changed.
            this.enabled = true;
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool DisplayInOther
        {
            get { return displayInOther; }
            set { displayInOther = value; }
        }

        public override object ConfigurationObject
        {
            get
            {
                return operationBaseElement;
            }
            set
            {
                operationBaseElement = value as DirectoryGridViewOperationBaseElement;
                if (operationBaseElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryGridViewOperationBaseElement));
            }
        }

        public override bool IsModified()
        {
            // Only the Visible flag is compared, and a missing element yields false instead of
            // going through the null check the other members use.
            return operationBaseElement != null && (operationBaseElement.Visible != enabled);
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(operationBaseElement);

            this.enabled = operationBaseElement.Visible;
            this.displayInOther = operationBaseElement.DisplayedInMoreActions;

            // The element's CustomDisplayName serves as the resource key; the text itself comes
            // from the resource helper.
            this.customDisplayName = ConfigurationResourceHelper.GetResourceString(ConfigurationType,
                        operationBaseElement.CustomDisplayName);
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(operationBaseElement);

            operationBaseElement.Visible = this.enabled;
            operationBaseElement.DisplayedInMoreActions = this.displayInOther;

            ConfigurationResourceHelper.SetResourceString(ConfigurationType,
                operationBaseElement.CustomDisplayName, this.customDisplayName);
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceBaseGridViewOperationSettings otherData = copy as WebInterfaceBaseGridViewOperationSettings;
            if (otherData == null)
            {
                return;
            }
            otherData.enabled = this.enabled;
            // Fields are copied by value; the element reference is not, so the copy keeps its own
            // element.
            otherData.displayInOther = displayInOther;
            otherData.customDisplayName = this.customDisplayName;
        }
    }
}
