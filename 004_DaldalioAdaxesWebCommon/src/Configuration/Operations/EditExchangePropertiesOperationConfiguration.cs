/*
 * Configures the operation that edits Exchange properties, using one settings entry per recipient
 * type. The shared enable flag, customizations and ordering come from OperationConfiguration. The
 * per-recipient entries are kept as a plain array rather than a read-only collection, and
 * ReplaceCustomizations passes that array to the new instance.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Exchange;


    /// <summary>
    /// Defines settings for EditExchangeProperties operation.
    /// </summary>
    [Serializable]
    public class EditExchangePropertiesOperationConfiguration : OperationConfiguration
    {
        // Fields

        private ExchangePropertiesSettingsRecipientType[] recipientTypeSettings;

        // Constructors

        public EditExchangePropertiesOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, ExchangePropertiesSettingsRecipientType[] recipientTypeSettings )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // A null array becomes an empty one, so RecipientTypeSettings is never null. The
            // property returns this same array object rather than a wrapper around it.
            this.recipientTypeSettings = recipientTypeSettings ?? new ExchangePropertiesSettingsRecipientType[] { };
        }

        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EDITEXCHANGEPROPERTIES;

        public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettings => this.recipientTypeSettings;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // The copy receives the same array reference, so both instances point at one set of
            // recipient-type entries.
            return new EditExchangePropertiesOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.RecipientTypeSettings );
        }

    }
}
