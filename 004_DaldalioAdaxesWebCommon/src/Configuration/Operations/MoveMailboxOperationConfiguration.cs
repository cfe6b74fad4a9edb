/*
 * Links the mailbox move operation to its Exchange move settings. The operation type is fixed to
 * the move-mailbox value. The settings object is stored as given, and everything shared with other
 * operations stays in OperationConfiguration.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Exchange;


    /// <summary>
    /// Configuration for MoveMailbox operation.
    /// </summary>
    [Serializable]
    public class MoveMailboxOperationConfiguration : OperationConfiguration
    {
        // Fields

        private MoveExchangeMailboxSettings moveMailboxSettings;

        // Constructors
        public MoveMailboxOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, MoveExchangeMailboxSettings moveMailboxSettings )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // No null check is made, so MoveMailboxSettings may return null.
            this.moveMailboxSettings = moveMailboxSettings;
        }


        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
        {
            get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVEMAILBOX; }
        }

        public MoveExchangeMailboxSettings MoveMailboxSettings => this.moveMailboxSettings;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // Builds a new instance from the caller's flag and customizations. It keeps GroupIndex
            // and OrderPriority, and it passes on the same MoveMailboxSettings object, which the
            // two configurations then share.
            return new MoveMailboxOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.MoveMailboxSettings );
        }

    }
}
