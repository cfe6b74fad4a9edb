/*
 * Configures the password reset operation with its own reset settings and a custom message, on top
 * of the shared state in OperationConfiguration. Both objects are set once in the constructor.
 * ReplaceCustomizations builds a new instance that shares both objects while replacing the flag
 * and the customizations.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;



    /// <summary>
    /// Defines settings for ResetPassword operation.
    /// </summary>
    [Serializable]
    public class ResetPasswordOperationConfiguration : OperationConfiguration
    {
        // Fields

        private readonly ResetPasswordSettings parameters;
        private readonly CustomMessage customMessage;


        // Constructors

        public ResetPasswordOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, ResetPasswordSettings parameters, CustomMessage customMessage )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // Neither object is checked for null, so Parameters and CustomMessage may each return
            // null.
            this.parameters = parameters;
            this.customMessage = customMessage;
        }

        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESETPASSWORD;

        public ResetPasswordSettings Parameters => this.parameters;

        public CustomMessage CustomMessage => this.customMessage;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // Carries over GroupIndex, OrderPriority and the same Parameters and CustomMessage
            // references, so the copy and the original share those objects.
            return new ResetPasswordOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.Parameters, this.CustomMessage );
        }
    }
}
