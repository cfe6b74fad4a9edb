/*
 * Keeps one settings object per Web UI operation type and maps them to and from XML. OperationsMap
 * is filled lazily with an instance of every operation class listed in CreateAllOperations.
 * Deserialization then replaces map entries with the operations found in XML and marks them
 * persisted. Serialization writes back only persisted operations, each under the element name tied
 * to its class. Child elements it does not recognize are kept in UnknownElements, so they survive
 * a read and write round trip.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
    /// <summary>
    /// A new holder creates no operations until OperationsMap or OperationsInternal is first
    /// touched.
    /// </summary>
    public class AdmWebUIOperationsHolder
    {
        #region Properties

        /// <summary>
        /// Gets the map of all preconfigured objects.
        /// </summary>
        /// <value>
        /// The operations map.<br />
        /// The key is <see cref="ADM_WEBUI_OPERATION_TYPE_ENUM"/> identifier.
        /// The value is <see cref="AdmWebUIOperation"/>.
        /// </value>
        [XmlIgnore]
        public IDictionary<ADM_WEBUI_OPERATION_TYPE_ENUM, AdmWebUIOperation> OperationsMap
        {
            // Built on first access by CreateAllOperations, so each listed type has an entry even
            // if the XML contained none. Later reads return the same dictionary. Entries replaced
            // through it are what OperationsInternal later writes.
            get { return operationsMap ?? (operationsMap = CreateAllOperations()); }
        }
        private Dictionary<ADM_WEBUI_OPERATION_TYPE_ENUM, AdmWebUIOperation> operationsMap;
        #endregion

        #region Serialization
        /// <summary>
        /// Each XmlElement ties an element name to a concrete operation class. XmlSerializer picks
        /// the class from the element name when reading, and the element name from the runtime
        /// class when writing. It rejects an operation class with no entry here. Example: a print
        /// element is read as AdmWebUIPrintOperation.
        /// </summary>
        [XmlElement("view", typeof(AdmWebUIViewOperation))]
        [XmlElement(AdmWebUIOperation.AddMembersOperationName, typeof(AdmWebUIAddMembersOperation))]
        [XmlElement(AdmWebUIOperation.AddToGroupOperationName, typeof(AdmWebUIAddToGroupOperation))]
        [XmlElement(AdmWebUIOperation.ChangePasswordOperationName, typeof(AdmWebUIChangePasswordOperation))]
        [XmlElement(AdmWebUIOperation.CopyOperationName, typeof(AdmWebUICopyOperation))]
        [XmlElement(AdmWebUIOperation.CreateOperationName, typeof(AdmWebUICreateOperation))]
        [XmlElement(AdmWebUIOperation.DeleteOperationName, typeof(AdmWebUIDeleteOperation))]
        [XmlElement(AdmWebUIOperation.DisableAccountOperationName, typeof(AdmWebUIDisableAccountOperation))]
        [XmlElement(AdmWebUIOperation.EditOperationName, typeof(AdmWebUIEditOperation))]
        [XmlElement(AdmWebUIOperation.EditUserAdvancedParametersOperationName, typeof(AdmWebUIEditUserAdvancedParametersOperation))]
        [XmlElement(AdmWebUIOperation.EnableAccountOperationName, typeof(AdmWebUIEnableAccountOperation))]
        [XmlElement(AdmWebUIOperation.ExchangeTasksOperationName, typeof(AdmWebUIExchangeTasksOperation))]
        [XmlElement(AdmWebUIOperation.ExportOperationName, typeof(AdmWebUIExportOperation))]
        [XmlElement(AdmWebUIOperation.MoveOperationName, typeof(AdmWebUIMoveOperation))]
        [XmlElement(AdmWebUIOperation.PrintOperationName, typeof(AdmWebUIPrintOperation))]
        [XmlElement(AdmWebUIOperation.RenameOperationName, typeof(AdmWebUIRenameOperation))]
        [XmlElement(AdmWebUIOperation.ResetAccountOperationName, typeof(AdmWebUIResetAccountOperation))]
        [XmlElement(AdmWebUIOperation.ResetPasswordOperationName, typeof(AdmWebUIResetPasswordOperation))]
        [XmlElement(AdmWebUIOperation.SendMailOperationName, typeof(AdmWebUISendMailOperation))]
        [XmlElement(AdmWebUIOperation.SendSMSOperationName, typeof(AdmWebUISendSmsOperation))]
        [XmlElement(AdmWebUIOperation.UnlockAccountOperationName, typeof(AdmWebUIUnlockAccountOperation))]
        [XmlElement(AdmWebUIOperation.RestoreDeletedObjectOperationName, typeof(AdmWebUIRestoreDeletedObjectOperation))]
        [XmlElement(AdmWebUIOperation.AddToBasketOperationName, typeof(AdmWebUIAddToBasketOperation))]
        [XmlElement(AdmWebUIOperation.ExportVCardOperationName, typeof(AdmWebUIExportVCardOperation))]
        [XmlElement(AdmWebUIOperation.CreateMailboxOperationName, typeof(AdmWebUICreateMailboxOperation))]
        [XmlElement(AdmWebUIOperation.MoveMailboxOperationName, typeof(AdmWebUIMoveMailboxOperation))]
        [XmlElement(AdmWebUIOperation.DeleteMailboxOperationName, typeof(AdmWebUIDeleteMailboxOperation))]
        [XmlElement(AdmWebUIOperation.DeleteEmailOperationName, typeof(AdmWebUIDeleteEmailOperation))]
        [XmlElement(AdmWebUIOperation.EstablishEmailOperationName, typeof(AdmWebUIEstablishEmailOperation))]
        [XmlElement(AdmWebUIOperation.EstablishEmailOnGroupOperationName, typeof(AdmWebUIEstablishEmailOnGroupOperation))]
        [XmlElement(AdmWebUIOperation.EditExchangePropertiesOperationName, typeof(AdmWebUIEditExchangePropertiesOperation))]
        [XmlElement(AdmWebUIOperation.ConvertToSharedMailboxName, typeof(AdmWebUIConvertToSharedMailboxOperation))]
        [XmlElement(AdmWebUIOperation.ConvertToRegularMailboxName, typeof(AdmWebUIConvertToRegularMailboxOperation))]
        [XmlElement(AdmWebUIOperation.ResetMultifactorAuthenticationName, typeof(AdmWebUIResetMultifactorAuthenticationOperation))]
        public AdmWebUIOperation[] OperationsInternal
        {
            get
            {
                // Sized to the total operation count, the upper bound on persisted ones.
                var persisted = new List<AdmWebUIOperation>(OperationsMap.Values.Count);
                // Only operations with IsPersisted set are written, in dictionary enumeration
                // order. Instances created by CreateAllOperations stay out of the XML until
                // something sets their flag.
                foreach (var operation in OperationsMap.Values)
                    if (operation.IsPersisted)
                        persisted.Add(operation);
                return persisted.ToArray();
            }
            set
            {
                // A missing array leaves the map as it is.
                if (value == null)
                    return;

                foreach (var operation in value)
                {
                    // Marking the operation persisted makes it appear again when the holder is
                    // serialized.
                    operation.IsPersisted = true;
                    // Reading OperationsMap first creates all instances, then the indexer replaces
                    // the one for this type. If two elements share a type, the later one wins.
                    // Example: XML holding only a print element leaves 33 created instances and
                    // one persisted print operation.
                    OperationsMap[operation.OperationType] = operation;
                }
            }
        }

        /// <summary>
        /// XmlAnyElement collects child elements that match none of the names above. The serializer
        /// writes them back out, so unrecognized elements are kept rather than dropped.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] UnknownElements
        {
            get { return unknownElements; }
            set { unknownElements = value; }
        }
        private XmlElement[] unknownElements;
        #endregion

        #region Helpers

        /// <summary>
        /// Creates one instance of each listed operation class, keyed by its OperationType. A class
        /// missing here gets no map entry until one is read from XML.
        /// </summary>
        private static Dictionary<ADM_WEBUI_OPERATION_TYPE_ENUM, AdmWebUIOperation> CreateAllOperations()
        {
            var result = new Dictionary<ADM_WEBUI_OPERATION_TYPE_ENUM, AdmWebUIOperation>();

            AddOperation(result, new AdmWebUIAddMembersOperation());
            AddOperation(result, new AdmWebUIAddToGroupOperation());
            AddOperation(result, new AdmWebUIChangePasswordOperation());
            AddOperation(result, new AdmWebUICopyOperation());
            AddOperation(result, new AdmWebUICreateOperation());
            AddOperation(result, new AdmWebUIDeleteOperation());
            AddOperation(result, new AdmWebUIDisableAccountOperation());
            AddOperation(result, new AdmWebUIEditOperation());
            AddOperation(result, new AdmWebUIEditUserAdvancedParametersOperation());
            AddOperation(result, new AdmWebUIEnableAccountOperation());
            AddOperation(result, new AdmWebUIExchangeTasksOperation());
            AddOperation(result, new AdmWebUIExportOperation());
            AddOperation(result, new AdmWebUIMoveOperation());
            AddOperation(result, new AdmWebUIPrintOperation());
            AddOperation(result, new AdmWebUIRenameOperation());
            AddOperation(result, new AdmWebUIResetAccountOperation());
            AddOperation(result, new AdmWebUIResetPasswordOperation());
            AddOperation(result, new AdmWebUISendMailOperation());
            AddOperation(result, new AdmWebUISendSmsOperation());
            AddOperation(result, new AdmWebUIUnlockAccountOperation());
            AddOperation(result, new AdmWebUIViewOperation());
            AddOperation(result, new AdmWebUIRestoreDeletedObjectOperation());
            AddOperation(result, new AdmWebUIAddToBasketOperation());
            AddOperation(result, new AdmWebUIExportVCardOperation());

            AddOperation(result, new AdmWebUICreateMailboxOperation());
            AddOperation(result, new AdmWebUIMoveMailboxOperation());
            AddOperation(result, new AdmWebUIDeleteMailboxOperation());
            AddOperation(result, new AdmWebUIDeleteEmailOperation());
            AddOperation(result, new AdmWebUIEstablishEmailOperation());
            AddOperation(result, new AdmWebUIEstablishEmailOnGroupOperation());
            AddOperation(result, new AdmWebUIEditExchangePropertiesOperation());
            AddOperation(result, new AdmWebUIConvertToSharedMailboxOperation());
            AddOperation(result, new AdmWebUIConvertToRegularMailboxOperation());
            AddOperation(result, new AdmWebUIResetMultifactorAuthenticationOperation());

            return result;
        }

        private static void AddOperation(Dictionary<ADM_WEBUI_OPERATION_TYPE_ENUM, AdmWebUIOperation> operations, AdmWebUIOperation operation)
        {
            // Dictionary.Add throws ArgumentException if two classes report the same
            // OperationType, so each type may appear only once in CreateAllOperations.
            operations.Add(operation.OperationType, operation);
        }
        #endregion
    }
}
