/*
 * Configures the restore operation with one settings object, on top of the shared state in
 * OperationConfiguration. The operation type is fixed to the restore value. The settings are set
 * once in the constructor and reused as-is when ReplaceCustomizations builds a changed copy.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;



    /// <summary>
    /// Defines settings for RestoreObject operation.
    /// </summary>
    [System.Serializable]
    public class RestoreObjectOperationConfiguration : OperationConfiguration
    {
        // Fields

        private readonly RestoreObjectSettings parameters;


        // Constructors

        public RestoreObjectOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, RestoreObjectSettings parameters )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // The settings are stored without a null check, so Parameters may return null.
            this.parameters = parameters;
        }

        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESTOREOBJECT;

        public RestoreObjectSettings Parameters => this.parameters;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // Only the enable flag and the two customization arrays change. The group index, the
            // order priority and the settings reference all pass through unchanged.
            return new RestoreObjectOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.Parameters );
        }
    }
}
