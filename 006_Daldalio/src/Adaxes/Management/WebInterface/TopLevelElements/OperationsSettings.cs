/*
 * Holds the web interface's management operations settings: a map of stored operations, a
 * collection of custom command operations and display data, all serialized under one XML root.
 * ToDto walks every OperationType value. It uses a stored operation's own DTO, except that a
 * non-persisted Exchange mailbox or address operation is rebuilt from the ExchangeTasks operation.
 * It also builds such defaults for types missing from the map. FromDto updates custom commands,
 * each listed operation and the display data in place. AddChildContainers exposes every stored
 * operation and the custom command collection as child containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Configuration;
using Daldalio.Adaxes.Management.WebInterface.Exchange;
using Daldalio.Adaxes.Management.WebInterface.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using OperationsHolderDocument = Daldalio.Adaxes.Management.WebInterface.Operations.OperationsHolder;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("managementOperationsSettings", Namespace = "http://daldalio.com/adaxes")]
    public class OperationsSettings : ConfigurationSettingsContainer
    {
        /// <summary>
        /// The setters for operations and displayData replace null with a fresh instance, so these
        /// two fields stay non-null after deserialization. customCommandOperations can become null
        /// through its serialization setter.
        /// </summary>
        private OperationsHolderDocument operations = new OperationsHolderDocument();
        private CustomCommandOperationCollection customCommandOperations = new CustomCommandOperationCollection();
        private OperationsDisplayData displayData = new OperationsDisplayData();

        /// <summary>
        /// Recipient types for which CreateNotPersistedOperation builds EditExchangeProperties
        /// defaults; their order sets the order of RecipientTypeSettings in that DTO.
        /// </summary>
        internal static readonly ExchangePropertiesRecipientType[] ExchangeRecipientTypes =
        {
            ExchangePropertiesRecipientType.User, ExchangePropertiesRecipientType.UserMailbox,
            ExchangePropertiesRecipientType.MailEnabledContact, ExchangePropertiesRecipientType.MailEnabledUser,
            ExchangePropertiesRecipientType.MailEnabledGroup, ExchangePropertiesRecipientType.OrganizationalUnit
        };

        [XmlIgnore]
        public CustomCommandOperationCollection CustomCommandOperations => customCommandOperations;

        /// <summary>
        /// Returns operation settings.
        /// </summary>
        /// <param name="operationTypeArg"> Type of operation. </param>
        public OperationBase GetOperation(OperationType operationTypeArg)
        {
            // Returns null, rather than throwing, for an operation type that has no entry in the
            // map.
            if (!operations.OperationsMap.TryGetValue(operationTypeArg, out var result))
            {
                return null;
            }

            return result;
        }

        #region serialization

        [XmlElement("operations", Namespace = "http://daldalio.com/adaxes")]
        public OperationsHolderDocument OperationsInternal
        {
            get { return operations; }
            // A null from the deserializer becomes an empty holder, so GetOperation and
            // AddChildContainers can read OperationsMap straight away.
            set { operations = value ?? new OperationsHolderDocument(); }
        }

        [XmlElement("customCommandOperations", Namespace = "http://daldalio.com/adaxes")]
        public CustomCommandOperationCollectionDocument CustomCommandOperationsInternal
        {
            // Builds a new document from the collection on each read. The setter wraps an incoming
            // document in a new collection, and a null document leaves the field null.
            get { return customCommandOperations.ToDocument(); }
            set
            {
                customCommandOperations = value == null
                    ? null
                    : new CustomCommandOperationCollection(value);
            }
        }

        [XmlElement("displayData", Namespace = "http://daldalio.com/adaxes")]
        public OperationsDisplayData DisplayData
        {
            get { return displayData; }
            set { displayData = value ?? new OperationsDisplayData(); }
        }

        #endregion

        #region DTO conversions

        public OperationsSettingsDto ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
            WebInterfaceConvertToDtoOptions options)
        {
            // Iterating every declared OperationType puts operations into the DTO in enum order.
            // It also lets default Exchange operations appear even when the map has no entry for
            // them.
            IEnumerable<OperationType> operationTypes = Enum.GetValues(typeof(OperationType)).Cast<OperationType>();
            // The ExchangeTasks operation supplies the enabled flags and settings for every
            // default Exchange operation built in this loop.
            var tasksVis = (ExchangeTasksOperation)GetOperation(OperationType.ExchangeTasks);
            var operations = new List<OperationDtoBase>();
            foreach (var operationType in operationTypes)
            {
                OperationDtoBase operation = null;

                OperationBase mgmtOperation = GetOperation(operationType);
                if (mgmtOperation != null)
                {
                    // For a stored operation that is not persisted, the Exchange-based default
                    // takes precedence. If that type has no default, meaning null comes back, the
                    // operation's own ToDto is used. Example: a non-persisted MoveMailbox yields a
                    // MoveMailboxOperationDto from the Exchange settings.
                    if (!mgmtOperation.IsPersisted)
                        operation = CreateNotPersistedOperation(mgmtOperation.OperationType, tasksVis);

                    if (operation == null)
                        operation = mgmtOperation.ToDto(options);
                }
                else
                    operation = CreateNotPersistedOperation(operationType, tasksVis);

                // A type with neither a stored operation nor an Exchange-based default is left out
                // of the array.
                if (operation != null)
                    operations.Add(operation);
            }

            // CustomCommands becomes null when the collection is null, while missing display data
            // is converted from a fresh default instance rather than left null.
            var dto = new OperationsSettingsDto
            {
                Operations = operations.ToArray(),
                CustomCommands = CustomCommandOperations?.ToDto(customCommandsInfo),
                DisplayData = (DisplayData ?? new OperationsDisplayData()).ToDto()
            };

            return dto;
        }

        /// <summary>
        /// Updates existing objects in place; dto must not be null. An operation DTO whose type has
        /// no stored operation throws NotSupportedException. By then the custom commands and any
        /// earlier operations have already been applied and stay changed.
        /// </summary>
        public void FromDto(OperationsSettingsDto dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
        {
            if (dto.CustomCommands != null)
                customCommandOperations.FromDto(dto.CustomCommands, customCommandsInfo);

            if (dto.Operations != null)
                foreach (var operationDto in dto.Operations)
                {
                    OperationBase operation = GetOperation(operationDto.Type);
                    if (operation == null)
                    {
                        throw new NotSupportedException();
                    }

                    operation.FromDto(operationDto);
                }

            if (dto.DisplayData != null)
            {
                if (DisplayData == null)
                {
                    DisplayData = new OperationsDisplayData();
                }

                DisplayData.FromDto(dto.DisplayData);
            }
        }

        /// <summary>
        /// Builds the default DTO for Exchange operations from the ExchangeTasks operation. Each
        /// DTO is enabled only when both the ExchangeTasks operation and the flag for that specific
        /// task are enabled. Example: Enabled true with DeleteMailboxEnabled false gives a disabled
        /// DeleteMailbox DTO. Types outside the switch return null.
        /// </summary>
        private static OperationDtoBase CreateNotPersistedOperation(OperationType type,
            ExchangeTasksOperation exchangeTask)
        {
            // These customizations and the default result and reason views are built before the
            // switch, so they are created even when the type falls to default and null is
            // returned.
            var objectTypeCustomizations = OperationBase.CreateObjectTypeCustomizationItemsDto(exchangeTask);
            var gridCustomizations = OperationBase.CreateGridCustomizationItemsDto(exchangeTask);
            // Result and reason views start with empty configurable texts, because a default
            // operation has no stored texts of its own.
            var defaultResult = new OperationResultViewSettingsDto
            {
                ApprovalRequiredText = new ConfigurableTextDto(),
                SuccessText = new ConfigurableTextDto()
            };
            var defaultReason = new OperationReasonViewSettingsDto
            {
                IntroText = new ConfigurableTextDto()
            };

            switch (type)
            {
                case OperationType.CreateMailbox:
                {
                    return new CreateMailboxOperationDto
                    {
                        Enabled = exchangeTask.Enabled && exchangeTask.CreateMailboxEnabled,
                        ObjectTypeCustomizations = objectTypeCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        Result = defaultResult,
                        Reason = defaultReason,
                        CreateMailboxSettings = exchangeTask.CreateMailboxSettings.ToDto()
                    };
                }
                case OperationType.MoveMailbox:
                {
                    bool enabled = exchangeTask.Enabled && exchangeTask.MoveMailboxEnabled;
                    return new MoveMailboxOperationDto
                    {
                        Enabled = enabled,
                        ObjectTypeCustomizations = objectTypeCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        Result = defaultResult,
                        Reason = defaultReason,
                        MoveMailboxSettings = exchangeTask.MoveMailboxSettings.ToDto()
                    };
                }
                case OperationType.DeleteMailbox:
                {
                    return new SimpleOperationDto(OperationType.DeleteMailbox)
                    {
                        Enabled = exchangeTask.Enabled && exchangeTask.DeleteMailboxEnabled,
                        ObjectTypeCustomizations = objectTypeCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        Result = defaultResult,
                        Reason = defaultReason
                    };
                }
                case OperationType.DeleteEmailAddress:
                {
                    return new SimpleOperationDto(OperationType.DeleteEmailAddress)
                    {
                        Enabled = exchangeTask.Enabled && exchangeTask.DeleteEMailAddressEnabled,
                        ObjectTypeCustomizations = objectTypeCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        Result = defaultResult,
                        Reason = defaultReason
                    };
                }
                case OperationType.EstablishEmailAddress:
                {
                    return new SimpleOperationDto(OperationType.EstablishEmailAddress)
                    {
                        Enabled = exchangeTask.Enabled && exchangeTask.EstablishEMailAddressEnabled,
                        ObjectTypeCustomizations = objectTypeCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        Result = defaultResult,
                        Reason = defaultReason
                    };
                }
                case OperationType.EstablishEmailAddressOnGroup:
                {
                    return new SimpleOperationDto(OperationType.EstablishEmailAddressOnGroup)
                    {
                        Enabled = exchangeTask.Enabled && exchangeTask.EstablishEMailAddressOnGroupEnabled,
                        ObjectTypeCustomizations = objectTypeCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        Result = defaultResult,
                        Reason = defaultReason
                    };
                }
                case OperationType.EditExchangeProperties:
                {
                    // One entry is built for each of the six recipient types, taken from the
                    // Exchange properties settings for that type and wrapped with true as the
                    // first argument.
                    var recipientTypeSettings =
                        new List<ExchangePropertiesSettingsRecipientTypeDto>(ExchangeRecipientTypes.Length);
                    foreach (ExchangePropertiesRecipientType recType in ExchangeRecipientTypes)
                    {
                        ExchangePropertiesSettingsDto recTypeSettings =
                            exchangeTask.EditExchangePropertiesSettings.ToDto(recType);
                        recipientTypeSettings.Add(
                            ExchangePropertiesSettings.CreateExchangeSettingsRecipientType(true, recType, recTypeSettings));
                    }
                    return new EditExchangePropertiesOperationDto
                    {
                        Enabled = exchangeTask.Enabled && exchangeTask.EditExchangePropertiesEnabled,
                        ObjectTypeCustomizations = objectTypeCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        Result = defaultResult,
                        Reason = defaultReason,
                        RecipientTypeSettings = recipientTypeSettings.ToArray()
                    };
                }
                // Null tells ToDto to fall back to the stored operation's own DTO, or to leave the
                // type out when nothing is stored.
                default:
                    return null;
            }
        }

        #endregion

        /// <summary>
        /// Adds the base class's children first, then each stored operation, then the custom
        /// command collection; a null list throws ArgumentNullException.
        /// </summary>
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }

            base.AddChildContainers(children);

            foreach (KeyValuePair<OperationType, OperationBase> operation in operations.OperationsMap)
            {
                children.Add(operation.Value);
            }

            children.Add(customCommandOperations);
        }
    }
}
