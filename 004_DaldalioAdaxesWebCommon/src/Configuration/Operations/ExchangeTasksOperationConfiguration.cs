/*
 * Configures the Exchange task group of Web UI operations. On top of the base operation
 * configuration, it adds one flag per Exchange task plus settings objects for creating mailboxes,
 * moving mailboxes and editing Exchange properties. Each task flag property returns true only when
 * both the base Enabled and its own flag are set, so turning off the whole operation hides every
 * task without losing the stored flags. ReplaceCustomizations builds a copy with new visibility
 * customizations and a new enabled state, and carries over everything else.
 */
using System;




using Daldalio.Adaxes.Web.Common.Configuration.Exchange;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    [Serializable]
    public class ExchangeTasksOperationConfiguration : OperationConfiguration
    {
        #region Fields

        private readonly bool createMailboxEnabled;
        /// <summary>
        /// The settings objects are not readonly, but only the constructor assigns them. They are
        /// exposed whether or not their task flag is on.
        /// </summary>
        private CreateExchangeMailboxSettings createMailboxSettings;

        private readonly bool moveMailboxEnabled;
        private MoveExchangeMailboxSettings moveMailboxSettings;

        private readonly bool deleteMailboxEnabled;
        private readonly bool deleteEMailAddressEnabled;
        private readonly bool establishEMailAddressEnabled;
        private readonly bool removeExchangeAttributesEnabled;
        private readonly bool establishEMailAddressOnGroupEnabled;

        private readonly bool editExchangePropertiesEnabled;
        private ExchangePropertiesSettings editExchangePropertiesSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// The parameter order differs from the field order: delete e-mail address comes before
        /// delete mailbox, and move mailbox comes near the end. Positional callers, including
        /// ReplaceCustomizations, must follow this order exactly.
        /// </summary>
        public ExchangeTasksOperationConfiguration(
            bool enabled,
            OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
            OperationGridViewCustomization[] gridViewVisibilityCustomizations,
            int? groupIndex,
            int? orderPriority,

            bool createMailboxEnabled,
            CreateExchangeMailboxSettings createMailboxSettings,

            bool deleteEMailAddressEnabled,
            bool deleteMailboxEnabled,

            bool editExchangePropertiesEnabled,
            ExchangePropertiesSettings editExchangePropertiesSettings,

            bool establishEMailAddressEnabled,
            bool establishEMailAddressOnGroupEnabled,

            bool moveMailboxEnabled,
            MoveExchangeMailboxSettings moveMailboxSettings,

            bool removeExchangeAttributesEnabled)
            : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
        {
            this.createMailboxEnabled = createMailboxEnabled;
            this.createMailboxSettings = createMailboxSettings;

            this.deleteEMailAddressEnabled = deleteEMailAddressEnabled;
            this.deleteMailboxEnabled = deleteMailboxEnabled;

            this.editExchangePropertiesEnabled = editExchangePropertiesEnabled;
            this.editExchangePropertiesSettings = editExchangePropertiesSettings;

            this.establishEMailAddressEnabled = establishEMailAddressEnabled;
            this.establishEMailAddressOnGroupEnabled = establishEMailAddressOnGroupEnabled;

            this.moveMailboxEnabled = moveMailboxEnabled;
            this.moveMailboxSettings = moveMailboxSettings;

            this.removeExchangeAttributesEnabled = removeExchangeAttributesEnabled;
        }

        #endregion

        /// <summary>
        /// Always reports the Exchange group operation type, whatever flags are set.
        /// </summary>
        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
        {
            get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_GROUP_EXCHANGE; }
        }

        #region Methods

        /// <summary>
        /// Returns a new instance rather than changing this one. Group index and order priority are
        /// read back from the base class.
        /// </summary>
        public override OperationConfiguration ReplaceCustomizations(
            OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
            OperationGridViewCustomization[] gridViewVisibilityCustomizations,
            bool enabled)
        {
            // The raw fields are passed, not the Enabled-gated properties. Otherwise a currently
            // disabled instance would copy false for every task, and re-enabling it would lose the
            // tasks. The settings objects are passed by reference, so the copy shares them with
            // this instance.
            return new ExchangeTasksOperationConfiguration(
                enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations,
                GroupIndex, OrderPriority,
                this.createMailboxEnabled, CreateMailboxSettings, this.deleteEMailAddressEnabled,
                this.deleteMailboxEnabled, this.editExchangePropertiesEnabled, EditExchangePropertiesSettings,
                this.establishEMailAddressEnabled, this.establishEMailAddressOnGroupEnabled,
                this.moveMailboxEnabled, MoveMailboxSettings, this.removeExchangeAttributesEnabled);
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// For example, if Enabled is false and createMailboxEnabled is true, this returns false.
        /// Setting Enabled back to true makes it return true again.
        /// </summary>
        public bool CreateMailboxEnabled { get { return Enabled && this.createMailboxEnabled; } }
        /// <summary>
        /// This is not gated by Enabled, so it can be non-null while CreateMailboxEnabled is false.
        /// </summary>
        public CreateExchangeMailboxSettings CreateMailboxSettings { get { return this.createMailboxSettings; } }

        public bool MoveMailboxEnabled { get { return Enabled && this.moveMailboxEnabled; } }
        public MoveExchangeMailboxSettings MoveMailboxSettings { get { return this.moveMailboxSettings; } }

        public bool DeleteMailboxEnabled { get { return Enabled && this.deleteMailboxEnabled; } }
        public bool DeleteEMailAddressEnabled { get { return Enabled && this.deleteEMailAddressEnabled; } }
        public bool EstablishEMailAddressEnabled { get { return Enabled && this.establishEMailAddressEnabled; } }
        public bool RemoveExchangeAttributesEnabled { get { return Enabled && this.removeExchangeAttributesEnabled; } }
        public bool EstablishEMailAddressOnGroupEnabled { get { return Enabled && this.establishEMailAddressOnGroupEnabled; } }

        public bool EditExchangePropertiesEnabled { get { return Enabled && this.editExchangePropertiesEnabled; } }
        public ExchangePropertiesSettings EditExchangePropertiesSettings { get { return this.editExchangePropertiesSettings; } }

        #endregion
    }
}
