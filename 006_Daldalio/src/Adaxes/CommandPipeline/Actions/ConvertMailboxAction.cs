using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Linq;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Encapsulates data and provides methods for the convert mailbox action.
    /// </summary>
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class ConvertMailboxAction : ActionBase, IAdmConvertMailboxAction
    {
        private const string xsdType = "ConvertMailboxAction";
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, "http://daldalio.com/adaxes");

        private const string currentVersion = "1.0";

        private const string attrMailboxType = "mailboxType";

        /// <summary>
        /// This one value decides the operation type name, the display name and the conversion that
        /// is executed.
        /// </summary>
        private ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConvertMailboxAction" /> class.
        /// </summary>
        public ConvertMailboxAction() { }

        /// <summary> 
        /// Initializes a new instance of the <see cref="ConvertMailboxAction" /> class. 
        /// </summary> 
        /// <param name="clientContext">Client context.</param>
        public ConvertMailboxAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        { }

        /// <summary>
        /// Gets or sets the target mailbox type to convert action's target to.
        /// </summary>        
        [DirectorySerializableMember("adm-ConvertMailboxType")]
        public ADM_MAILBOXTYPEFORCONVERSION_ENUM MailboxType
        {
            get
            {
                return this.mailboxType;
            }
            set
            {
                this.mailboxType = value;
            }
        }

        #region IAdmAction Members

        /// <summary>
        /// Test whether current action works as action of specified
        /// <paramref name="typeArg" />.
        /// </summary>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // For a mailbox type outside the four known values the name is null, so no type string
            // matches.
            return StringComparer.OrdinalIgnoreCase.Equals(GetOperationTypeName(this.mailboxType), typeArg);
        }

        #endregion

        /// <summary>
        /// Writes Xml representation for the object.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }

            // The attribute is written before base.WriteXml, while the start tag can still take
            // attributes.
            XmlSerializationHelper.WriteIntAttribute(writer, attrMailboxType, null, (int)this.mailboxType);
            base.WriteXml(writer);
        }

        /// <summary>
        /// Returns instance of the <see cref="XmlQualifiedName" /> class.
        /// </summary>
        /// <param name="schemas">Xml Schema Set to add schema into.</param>
        /// <returns>Instance of the <see cref="XmlQualifiedName" /> class.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null) { throw new ArgumentNullException("schemas"); }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        /// <summary>
        /// Parses attributes from <paramref name="reader" />.
        /// </summary>
        /// <param name="reader">A reader to read attributes from.</param>
        /// <param name="state">An state that returned by inherited class from <see cref="ReadXmlPrepare" /> method.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);
            // The attribute is optional and is cast without an enumeration check, so a missing or
            // unknown value passes through unchanged.
            int convertMailboxType =
                XmlSerializationHelper.ReadIntAttribute(reader, attrMailboxType, null, false);

            this.mailboxType = (ADM_MAILBOXTYPEFORCONVERSION_ENUM)convertMailboxType;
        }

        /// <summary>
        /// Extracts from current type the qualified name of the XML schema type
        /// that needs to be applied to write it's representation.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Builds operation types.
        /// </summary>
        /// <param name="targetObject">Contains a reference to Adaxes object that
        /// specified by DN param in <see cref="ExecCommand" />.</param>
        /// <param name="operationTypes">An output list. Adds the operation types applicable for the
        /// <paramref name="targetObject" />.</param>
        /// <remarks>
        /// This method is should not directly add operation types which applicable
        /// for parent classes. Base class SHOULD do this.
        /// This method SHOULD only handle operation types that are defines current action class as "toplevel".
        /// </remarks>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null) { throw new ArgumentNullException("operationTypes"); }

            // An unknown mailbox type makes this add null to the list.
            operationTypes.Add(GetOperationTypeName(this.mailboxType));
        }

        /// <summary>
        /// Performs action on the object.
        /// </summary>
        /// <param name="targetObject">An object to perform action on.</param>
        /// <returns>Result of the action, may be null.</returns>
        /// <remarks>
        /// This method SHOULD NOT directly cancels the caching. Caller is responsible
        /// for clearing cache and notifying the server if needed.
        /// This method SHOULD store new property values (if they are set) to the
        /// cache if caching is needed.
        /// </remarks>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null) { throw new ArgumentNullException("targetObject"); }

            // The target is validated, including its password properties, before the Exchange
            // interface is checked.
            CheckTargetObject(targetObject, mustBeBound: true);

            var target = targetObject as IAdmExchangeMailboxOps3;
            if (target == null)
            {
                throw new InvalidCastException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                        typeof(IAdmExchangeMailboxOps3)));
            }

            // NotReadyException becomes DelayCommandException, which retries the command after one
            // minute instead of failing it; all other exceptions pass through.
            try
            {
                this.ExecuteConversion(target);
            }
            catch (NotReadyException ex)
            {
                throw new DelayCommandException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.OperationWillExecuteLaterTemplate,
                        ex.Message),
                    TimeSpan.FromMinutes(1));
            }

            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            context.ResultBuilder.SetPrimaryItem(GetOperationName(this.mailboxType, context));
        }

        /// <summary>
        /// Executes the conversion action.
        /// </summary>
        /// <param name="ops">Exchange recipient where the action's target is stored.</param>
        private void ExecuteConversion(IAdmExchangeMailboxOps3 ops)
        {
            ops.ConvertMailboxTo(this.MailboxType);
        }

        /// <summary>
        /// Gets the operation type for the specified exchange mailbox.
        /// </summary>
        /// <param name="mailboxType">The mailbox type of an exchange recipient.</param>
        /// <returns>The operation type corresponding to the specified exchange mailbox type.</returns>
        private static string GetOperationTypeName(ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType)
        {
            switch (mailboxType)
            {
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
                    return "convert to regular mailbox";

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
                    return "convert to shared mailbox";

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
                    return "convert to room mailbox";

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
                    return "convert to equipment mailbox";

                default:
                    return null;
            }
        }
        /// <summary>
        /// Gives the display name. Object-type formatting wins over the own-account check, and only
        /// the general case puts the target's display name into the template. Unknown types show
        /// Strings.NotAvailable.
        /// </summary>
        private static string GetOperationName(
            ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType,
            BuildDisplayDataContext context)
        {
            string operationName;

            switch (mailboxType)
            {
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
                    // The object-type format returns a name that leaves the target unnamed.
                    if (context.ObjTypeFormat)
                    {
                        return ActionNameTemplates.ConvertToRegularMailboxNameNotDefinedCapitalized;
                    }

                    if (context.IsTargetObjectOwnAccount)
                    {
                        return ActionNameTemplates.ConvertOwnToRegularMailboxCapitalized;
                    }

                    operationName = ActionNameTemplates.ConvertToRegularMailboxPresentCapitalized;
                    break;
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
                    if (context.ObjTypeFormat)
                    {
                        return ActionNameTemplates.ConvertToSharedMailboxNameNotDefinedCapitalized;
                    }

                    if (context.IsTargetObjectOwnAccount)
                    {
                        return ActionNameTemplates.ConvertOwnToSharedMailboxCapitalized;
                    }

                    operationName = ActionNameTemplates.ConvertToSharedMailboxPresentCapitalized;
                    break;

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
                    if (context.ObjTypeFormat)
                    {
                        return ActionNameTemplates.ConvertToRoomMailboxNameNotDefinedCapitalized;
                    }

                    if (context.IsTargetObjectOwnAccount)
                    {
                        return ActionNameTemplates.ConvertOwnToRoomMailboxCapitalized;
                    }

                    operationName = ActionNameTemplates.ConvertToRoomMailboxPresentCapitalized;
                    break;

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
                    if (context.ObjTypeFormat)
                    {
                        return ActionNameTemplates.ConvertToEquipmentrMailboxNameNotDefinedCapitalized;
                    }

                    if (context.IsTargetObjectOwnAccount)
                    {
                        return ActionNameTemplates.ConvertOwnToEquipmentrMailboxCapitalized;
                    }

                    operationName = ActionNameTemplates.ConvertToEquipmentrMailboxPresentCapitalized;
                    break;

                default:
                    return Strings.NotAvailable;
            }

            // Fills the chosen present-tense template's placeholder with the target's display
            // name.
            return string.Format(
                CultureInfo.CurrentCulture,
                operationName,
                context.GetTargetObjectDisplayName());
        }
    }
}
