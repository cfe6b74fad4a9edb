/*
 * Holds the settings of the web UI change-password operation as a serializable object whose fields
 * are set only in the constructor. The custom message and password-change parameters sit beside
 * the shared operation settings, which go to the base class. The operation type is fixed. Changing
 * visibility customizations or the enabled flag yields a new instance instead of altering this
 * one.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;
    using System;

    [Serializable]
    public class ChangePasswordOperationConfiguration : OperationConfiguration
    {
        private readonly CustomMessage customMessage;
        private readonly ChangePasswordSettings parameters;

        public ChangePasswordOperationConfiguration(bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, CustomMessage customMessage, ChangePasswordSettings parameters) : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
        {
            this.customMessage = customMessage;
            this.parameters = parameters;
        }

        public CustomMessage CustomMessage
        {
            get
            {
                return this.customMessage;
            }
        }

        public ChangePasswordSettings Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Always reports the change-password operation type, whatever the constructor received.
        /// </summary>
        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
        {
            get
            {
                return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CHANGE_PASSWORD;
            }
        }

        /// <summary>
        /// Copies the group index, order priority, custom message and parameters from this instance
        /// and swaps in only the given customizations and enabled flag, so the original object is
        /// left as it was.
        /// </summary>
        public override OperationConfiguration ReplaceCustomizations(OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled) => 
            new ChangePasswordOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, base.GroupIndex, base.OrderPriority, this.CustomMessage, this.Parameters);
    }
}
