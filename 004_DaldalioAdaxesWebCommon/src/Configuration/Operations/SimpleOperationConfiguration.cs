/*
 * Serves every operation that needs nothing beyond the shared settings in OperationConfiguration.
 * Because one class covers many operations, it takes the operation type as a constructor argument
 * instead of fixing it.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


    /// <summary>
    /// Configuration for simple operation (other operations with complex configuration settings have custom configuration classes).
    /// </summary>
    [Serializable]
    public class SimpleOperationConfiguration : OperationConfiguration
    {
        // Fields

        private readonly ADM_WEBUI_OPERATION_TYPE_ENUM operationType;

        // Constructors

        public SimpleOperationConfiguration( ADM_WEBUI_OPERATION_TYPE_ENUM operationType, bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // The type is stored as passed and returned by OperationType. It is not checked
            // against the enum's members.
            this.operationType = operationType;
        }

        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => this.operationType;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // Passes the stored type into the copy, so the new instance reports the same
            // operation. The group index and order priority carry over, while the flag and the
            // customizations are replaced.
            return
                new SimpleOperationConfiguration( this.OperationType, enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority );
        }

    }
}
