/*
 * Links the mailbox creation operation to its Exchange mailbox settings. The operation type is
 * fixed to the create-mailbox value. The settings object is stored as given, and the enable flag,
 * the customizations and the ordering values are kept by OperationConfiguration.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Exchange;


    /// <summary>
    /// Configuration for CreateMailbox operation.
    /// </summary>
    [Serializable]
    public class CreateMailboxOperationConfiguration : OperationConfiguration
    {
        // Fields

        private CreateExchangeMailboxSettings createMailboxSettings;

        // Constructors

        public CreateMailboxOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, CreateExchangeMailboxSettings createMailboxSettings )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // The constructor makes no null check, so CreateMailboxSettings can return null if
            // null was passed.
            this.createMailboxSettings = createMailboxSettings;
        }


        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
        {
            get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CREATEMAILBOX; }
        }

        public CreateExchangeMailboxSettings CreateMailboxSettings => this.createMailboxSettings;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // Returns a new configuration with the caller's flag and customizations. It reuses
            // GroupIndex, OrderPriority and the same CreateMailboxSettings reference, so the copy
            // and the original share one settings object.
            return new CreateMailboxOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.CreateMailboxSettings );
        }

    }
}
