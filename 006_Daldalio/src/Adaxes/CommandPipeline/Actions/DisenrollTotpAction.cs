using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Action for disenroll totp action on objects like users. 
    /// </summary>
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class DisenrollTotpAction : ActionBase, IAdmDisenrollTotpAction
    {
        #region Fields

        private ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applications;

        /// <summary>
        /// The schema type name and namespace identify this action in serialized XML and must match
        /// the core schema's type declaration.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType,
            XmlSerializationHelper.AdaxesNamespace);

        private const string xsdType = "DisenrollTotpAction";
        /// <summary>
        /// This version string is reported through CurrentVersion for the serialized form.
        /// </summary>
        private const string currentVersion = "1.0";
        private const string applicationElement = "application";

        #endregion

        #region Constructors

        /// <summary>
        /// Initialization.
        /// </summary>
        public DisenrollTotpAction()
        { }

        /// <summary>
        /// Initialization.
        /// </summary>
        /// <param name="clientContext">Context.</param>
        /// <param name="pipelined">Is pipelined or not.</param>
        public DisenrollTotpAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        { }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks whether given operation type is correct type for disenroll totp.
        /// </summary>
        /// <param name="typeArg">Operation type.</param>
        /// <param name="targetObjectArg">Object which will be the target of the action.</param>
        /// <returns>Is given operation type belongs to disenroll totp.</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // The type string must stay identical to the one added in BuildOperationTypes;
            // comparison ignores case, so "Disenroll TOTP" also matches.
            return 0 == String.Compare("disenroll totp", typeArg, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Formats the operation name of the performed action. 
        /// </summary>
        /// <param name="objectName">Name of the object(s) to display in the message. If not specified - the distinguished name of the target object will be used, 
        /// if it is available, otherwise the action name template is used. </param>
        /// <param name="targetObjectArg">Object which will be the target of this action. 
        /// It can be used e.g. for property presentation depending on object class (for example, 'Edit user' or 'Edit computer').</param>
        /// <param name="format">Format of the resulting string, both in <paramref name="tense"/> and <paramref name="declension"/>.</param>
        /// <returns>String containing description of the operation.</returns>
        public override string GetOperationName(string objectName, IAdmTop targetObjectArg, ADM_ACTIONNAMEFORMAT_ENUM format)
        {
            return GetOperationNameImpl(objectName, targetObjectArg, format, false);
        }

        /// <summary>
        /// Formats the operation name of the performed action and returns formatted XML that can be parsed by <see cref="Daldalio.Adaxes.CommandPipeline.OmFormattedMessageParser"/> .
        /// </summary>
        /// <param name="objectName">Name of the object(s) to display in the message. If not specified - the distinguished name of the target object will be used, 
        /// if it is available, otherwise the action name template is used.</param>
        /// <param name="targetObjectArg">Object which will be the target of this action. 
        /// It can be used e.g. for property presentation depending on object class (for example, 'Edit user' or 'Edit computer').</param>
        /// <param name="format">Format of the resulting string, both in <paramref name="tense"/> and <paramref name="declension"/>.</param>
        /// <returns>String containing formatted XML describing of the operation and involved objects.</returns>
        public override string GetOperationNameXml(string objectName, IAdmTop targetObjectArg,
            ADM_ACTIONNAMEFORMAT_ENUM format)
        {
            return GetOperationNameImpl(objectName, targetObjectArg, format, true);
        }

        /// <summary>
        /// Loads fields with values read from specified reader.
        /// </summary>
        /// <param name="reader">
        /// <para>Reader from which to read fields values.</para>
        /// <para>The reader must be positioned at an element whose content model is represented by a type containing this
        ///     action's schema.</para>
        /// <para>After this method returns, the reader is positioned at the same element (i.e. the one with which the reader
        ///     was positioned prior to calling this method).</para>
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="reader"/> is a null reference.</exception>
        /// <exception cref="ArgumentException">
        ///     <para>The node on which <paramref name="reader"/> is positioned is not an element.</para>
        /// </exception>
        /// <exception cref="InvalidOperationException">The current node is not an element or end element node.</exception>
        /// <exception cref="XmlException">
        ///     <para>XML is not well-formed.</para>
        ///     <para>-or-</para>
        ///     <para> The XML is invalid.</para>
        /// </exception>
        public override void ReadXml(XmlReader reader)
        {
            ExceptionHelper.ThrowIfNull(reader, "reader");

            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            // Base fields are read first, so application elements are expected to follow the base
            // action's content in document order.
            base.ReadXml(reader);

            List<ADM_TOTPENROLLMENTAPPLICATION_ENUM> list = null;
            // Each consecutive "application" element in the Adaxes namespace holds one enum value
            // as an invariant-culture integer; reading stops at the first element that is not one.
            while (reader.IsStartElement(applicationElement, XmlSerializationHelper.AdaxesNamespace))
            {
                // A non-numeric value throws FormatException and an out-of-range one
                // OverflowException; an in-range number that no enum member matches is still cast
                // and kept.
                ADM_TOTPENROLLMENTAPPLICATION_ENUM val = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)
                    Int32.Parse(reader.ReadString(), CultureInfo.InvariantCulture);

                // The list is created lazily so that XML with no application elements leaves the
                // existing applications value untouched rather than replacing it with an empty
                // array.
                if (list == null)
                {
                    list = new List<ADM_TOTPENROLLMENTAPPLICATION_ENUM>();
                }

                list.Add(val);
                reader.ReadEndElement();
            }

            if (list != null)
            {
                applications = list.ToArray();
            }
        }

        /// <summary>
        /// Generates Xml described by this action's schema and writes the Xml to the specified writer.
        /// </summary>
        /// <param name="writer">Sink for generated Xml.</param>
        public override void WriteXml(XmlWriter writer)
        {
            ExceptionHelper.ThrowIfNull(writer, "writer");

            // The writer emits base content before the application elements, matching the order
            // ReadXml consumes them.
            base.WriteXml(writer);

            // A null applications array writes no elements; reading such XML back leaves the field
            // as it already was.
            if (applications != null)
            {
                for (int i = 0; i < applications.Length; ++i)
                {
                    // Values are written as their integer codes in invariant culture, for example
                    // the member with code 2 becomes "<application>2</application>", which ReadXml
                    // parses back.
                    int val = (int)applications[i];
                    writer.WriteElementString(applicationElement,
                        XmlSerializationHelper.AdaxesNamespace,
                        val.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Returns type declaration of this action's schema as an <see cref="XmlSchema"/> object.
        /// </summary>
        /// <param name="schemas">Used to import additional schemas.</param>
        /// <returns>XmlQualifiedName for this action's schema.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="schemas"/> is a null reference.</exception>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            // The core schema is registered so the qualified type name returned below resolves
            // against it when the serializer builds this type's schema.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }

        #endregion

        #region IAdmDisenrollTotpAction implementation

        /// <summary>
        /// Applications for disenrolling.
        /// </summary>
        public ADM_TOTPENROLLMENTAPPLICATION_ENUM[] Applications
        {
            get
            {
                return applications;
            }
            set
            {
                applications = value;
            }
        }

        #endregion

        #region ActionBase overrides

        /// <summary>
        /// Gets schema type qualified name.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get
            {
                return xsdTypeQualifiedName;
            }
        }

        /// <summary>
        /// Gets current version.
        /// </summary>
        protected override string CurrentVersion
        {
            get
            {
                return currentVersion;
            }
        }

        /// <summary>
        /// Builds operation types for corresponding object.
        /// </summary>
        /// <param name="targetObject">Target object.</param>
        /// <param name="operationTypes">Operation types to return.</param>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            // This type string has to match the one checked in IsOperationOfType.
            operationTypes.Add("disenroll totp");
        }

        /// <summary>
        /// Executes real actions on object.
        /// </summary>
        /// <param name="targetObject">Target object.</param>
        /// <returns>Any value from the execution.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            // The target is validated by the base class before the cast below.
            CheckTargetObject(targetObject, true);

            // Only objects exposing TOTP enrollment operations can be processed; any other target
            // fails with InvalidCastException naming the required interface.
            IAdmTotpEnrollmentOps totpOps = targetObject as IAdmTotpEnrollmentOps;
            if (totpOps == null)
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmTotpEnrollmentOps)));
            }
            // The applications array is passed through exactly as stored, including null when
            // nothing was set or read.
            totpOps.DisenrollTotp(applications);
            return null;
        }

        #endregion

        #region Helper methods
        private string GetOperationNameImpl(string objectName, IAdmTop targetObject,
            ADM_ACTIONNAMEFORMAT_ENUM format, bool formatForXml)
        {
            // Strikethrough is cleared before the name is built, so this action's name is never
            // rendered struck through whatever format the caller passes.
            format &= ~ADM_ACTIONNAMEFORMAT_ENUM.ADM_ANF_STRIKETHROUGHFORMAT;

            string operationName;
            using (BuildOperationNameContext context = new BuildOperationNameContext(objectName, targetObject,
                format, formatForXml))
            {
                ActionNameFormatWrapper formatWrapper = new ActionNameFormatWrapper(format);

                // An empty or null objectName is replaced by the target's own name with its parent
                // path; XML output gets formatted-message markup, while plain text is wrapped in
                // enclosing symbols instead.
                if (String.IsNullOrEmpty(objectName))
                {
                    ObjectNameFormattingOptions formattingOptions = ObjectNameFormattingOptions.IncludeParentPath;

                    // Apply known options
                    if (formatForXml)
                    {
                        formattingOptions |= ObjectNameFormattingOptions.FormattedMessageXml;
                    }
                    else
                    {
                        formattingOptions |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
                    }

                    // The target is cast straight to IADs here, so a target that does not
                    // implement it throws InvalidCastException.
                    objectName = ObjectNameHelper.GetObjectName((IADs)targetObject, formattingOptions);
                }

                // The target is compared with the caller's access token: acting on oneself uses
                // the one-placeholder template, while acting on another user also passes the
                // target name as {1}.
                bool isDifferentUser = !this.ClientContext.AccessToken.IsSameUser(targetObject);

                // Unset applications are treated as an empty array; an empty array (or a single
                // entry) selects the single-app wording, and only two or more select the multi-app
                // templates.
                ADM_TOTPENROLLMENTAPPLICATION_ENUM[] apps = applications ?? new ADM_TOTPENROLLMENTAPPLICATION_ENUM[0];
                bool isMultiApp = apps.Length > 1;

                if (isDifferentUser)
                {
                    // "Disenroll TOTP for...other user" template.
                    string template = isMultiApp ? GetDisenrollTotpMultiAppTemplateForAnotherUser(formatWrapper) :
                        GetDisenrollTotpTemplateForAnotherUser(formatWrapper);
                    string applicationNames = TotpApplicationNameHelper.GetApplicationNames(apps, context.Formatter);
                    operationName = String.Format(CultureInfo.CurrentCulture, template, applicationNames, objectName);
                }
                else
                {
                    // "Disenroll TOTP for...current user" template.
                    string template = isMultiApp ? GetDisenrollTotpMultiAppTemplate(formatWrapper) :
                        GetDisenrollTotpTemplate(formatWrapper);
                    string applicationNames = TotpApplicationNameHelper.GetApplicationNames(apps, context.Formatter);
                    operationName = String.Format(CultureInfo.CurrentCulture, template, applicationNames);
                }
            }

            // The XML variant wraps the finished text in a formatted-message document only after
            // the context is disposed, so the name is complete by then.
            if (formatForXml)
            {
                return FormattedMessageXml.BuildDocument(operationName);
            }

            return operationName;
        }

        /// <summary>
        /// Picks the self-service single-app template by tense and capitalization; formats that are
        /// neither present nor continuous are rejected with ArgumentException.
        /// </summary>
        private static string GetDisenrollTotpTemplate(ActionNameFormatWrapper formatWrapper)
        {
            if (formatWrapper.IsPresent)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpPresentCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpPresent;
            }

            if (formatWrapper.IsContinuous)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpContinuousCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpContinuous;
            }

            throw new ArgumentException(Strings.ErrorActionNameFormatInvalid, "formatWrapper");
        }

        /// <summary>
        /// Same selection as the self-service variant, but the templates take a second placeholder
        /// for the target object's name.
        /// </summary>
        private static string GetDisenrollTotpTemplateForAnotherUser(ActionNameFormatWrapper formatWrapper)
        {
            if (formatWrapper.IsPresent)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpForAnotherUserPresentCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpForAnotherUserPresent;
            }

            if (formatWrapper.IsContinuous)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpForAnotherUserContinuousCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpForAnotherUserContinuous;
            }

            throw new ArgumentException(Strings.ErrorActionNameFormatInvalid, "formatWrapper");
        }

        /// <summary>
        /// Multi-app self-service templates; tense and capitalization rules match the single-app
        /// selector.
        /// </summary>
        private static string GetDisenrollTotpMultiAppTemplate(ActionNameFormatWrapper formatWrapper)
        {
            if (formatWrapper.IsPresent)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpMultiAppsPresentCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpMultiAppsPresent;
            }

            if (formatWrapper.IsContinuous)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpMultiAppsContinuousCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpMultiAppsContinuous;
            }

            throw new ArgumentException(Strings.ErrorActionNameFormatInvalid, "formatWrapper");
        }

        /// <summary>
        /// Multi-app templates for acting on another user; these also take the target name as a
        /// second placeholder.
        /// </summary>
        private static string GetDisenrollTotpMultiAppTemplateForAnotherUser(ActionNameFormatWrapper formatWrapper)
        {
            if (formatWrapper.IsPresent)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpForAnotherUserMultiAppsPresentCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpForAnotherUserMultiAppsPresent;
            }

            if (formatWrapper.IsContinuous)
            {
                if (formatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DisenrollTotpForAnotherUserMultiAppsContinuousCapitalized;
                }

                return ActionNameTemplates.DisenrollTotpForAnotherUserMultiAppsContinuous;
            }

            throw new ArgumentException(Strings.ErrorActionNameFormatInvalid, "formatWrapper");
        }
        #endregion
    }
}
