/*
 * Represents a pipeline action whose execution does nothing but throw a CancelCommandException
 * carrying ReasonMessage. The reason is the only state it adds to ActionBase: it is written as an
 * optional XML element after the base content and read back only for sub-elements the base class
 * declines. The operation type "cancel" is both what BuildOperationTypes reports and what
 * IsOperationOfType accepts. Display data shows the reason, with a localized fallback when it is
 * blank.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Represents an action that stops command pipeline execution.
    /// </summary>
    [DirectorySerializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class CancelOperationAction : ActionBase, IAdmCancelOperationAction
    {
        #region Variables
        // reason of cancelling operation
        private string reasonMessage;

        // const section
        private const string tagReason = "reason";

        // xml constants
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(
            xsdType, XmlSerializationHelper.AdaxesNamespace);
        /// <summary>
        /// Being a const, xsdType can be used by the static field initializer declared above it,
        /// whatever the declaration order.
        /// </summary>
        private const string xsdType = "CancelOperationAction";
        private const string currentVersion = "1.0";
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CancelOperationAction() : base() { }

        /// <summary>
        /// Creates new instance of CancelOperationAction class and sets its clientContext and pipelined properties.
        /// </summary>
        /// <param name="clientContext">ClientContext for the CancelOperationAction.</param>
        /// <param name="pipelined">Value indicating whether acitons and cmdlets 
        /// should use pipeline or immediate execution mode.</param>
        public CancelOperationAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        { }
        #endregion

        #region IAdmCancelOperationActionMembers
        /// <summary>
        /// Reason which is displayed when action is cancelled.
        /// </summary>
        [DirectorySerializableMember(Ldap.AttributeNames.AdmCancelingReason)]
        public string ReasonMessage
        {
            get { return reasonMessage; }
            set { reasonMessage = value; }
        }

        /// <summary>
        /// Indicates whether the CancelOperationAction can be executed on target object of the operation.
        /// </summary>
        /// <param name="targetObjectArg">The specified target object.</param>
        /// <param name="typeArg">The specified target type.</param>
        /// <returns>True, if IAdmCancelOperationAction can be executed on target object, false otherwise</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // The target object is ignored and only the type string matters, so "Cancel" or
            // "CANCEL" also match. This literal must stay equal to the one added in
            // BuildOperationTypes.
            return String.Compare("cancel", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }
        #endregion

        #region InternalActionMembers
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Base content is written first, so the reason element always follows everything
            // ActionBase emits.
            base.WriteXml(writer);

            // A null or empty reason writes no element. On reading, nothing in this class then
            // assigns ReasonMessage, so it keeps its prior value, which is null on a freshly
            // constructed instance.
            if (!String.IsNullOrEmpty(ReasonMessage))
            {
                writer.WriteElementString(tagReason, XmlSerializationHelper.AdaxesNamespace, ReasonMessage);
            }
        }

        /// <summary>
        /// The XmlSchemaProvider attribute on the class points here. It registers the core schema
        /// set and names the XSD type that describes this class.
        /// </summary>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            // ActionBase gets the first chance at every sub-element. Only elements it does not
            // claim are tested for the reason tag.
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagReason, XmlSerializationHelper.AdaxesNamespace))
            {
                // ReadString takes the element's text content as-is. A whitespace-only reason
                // survives the round trip and is only replaced for display by ReasonSafe.
                ReasonMessage = reader.ReadString();
                return true;
            }

            // Returning false tells the caller that neither this class nor its base recognised the
            // element.
            return false;
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("cancel");
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            // Every execution ends in this exception and no value is ever returned. A null reason
            // is passed through unchanged.
            throw new CancelCommandException(ReasonMessage);
        }

        private string ReasonSafe
        {
            get
            {
                // Null, "" and "   " (empty after Trim) all fall back to the localized text. "
                // Quota exceeded " is returned untrimmed, with its surrounding spaces kept.
                if (ReasonMessage != null && (!String.IsNullOrEmpty(ReasonMessage.Trim())))
                {
                    return ReasonMessage;
                }
                else
                {
                    return Strings.ReasonIsNotSpecified;
                }
            }
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            // The chosen reason is encoded by the context's formatter before it becomes the
            // template's only format argument.
            string reason = context.Formatter.EncodeText(ReasonSafe);
            string actionNameTemplate = String.Format(
                CultureInfo.CurrentCulture,
                ActionNameTemplates.CancelOperationPresentSpecificCapitalized,
                reason);

            context.ResultBuilder.SetPrimaryItem(actionNameTemplate);
        }
        #endregion
    }
}
