using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Enroll the account in Multi-Factor authentication using Time-based One-Time Password (TOTP).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class EnrollTotpAction : ActionBase, IAdmEnrollTotpAction
    {
        /// <summary>
        /// There is no DirectorySerializable attribute on this class, unlike the two delete
        /// actions.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("EnrollTotpAction", XmlSerializationHelper.AdaxesNamespace);
        private const string xsdType = "EnrollTotpAction";

        private const string attrApplication = "application";
        private const string tagSecretKey = "secretKey";
        private const string tagOneTimePassword = "oneTimePassword";

        private const string currentVersion = "1.0";

        private ADM_TOTPENROLLMENTAPPLICATION_ENUM application;
        private string secretKey;
        private string oneTimePassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollTotpAction"/> class.
        /// </summary>
        public EnrollTotpAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollTotpAction"/> class.
        /// </summary>
        /// <param name="clientContext">Operation context.</param>
        /// <param name="pipelined">Whether this action will be a part of the pipeline.</param>
        public EnrollTotpAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Tests whether the object represents a logical operation of the specified type.
        /// </summary>
        /// <param name="targetObjectArg">Target object to test against.</param>
        /// <param name="typeArg">Logical operation type to test.</param>
        /// <returns>Whether the operation represented by this object is of the specified type,
        /// <c>true</c> if is of the same type, <c>false</c> otherwise.</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return String.Compare("enroll totp", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Writes attributes of this action into the specified XML writer.
        /// Invokes <see cref="WriteXmlSubElements"/> to write the contained elements.
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        public override void WriteXml(XmlWriter writer)
        {
            ExceptionHelper.ThrowIfNull(writer, nameof(writer));
            // The enum is stored as its integer value. ReadXmlAttributes checks that this integer
            // is a defined member before casting it back.
            XmlSerializationHelper.WriteIntAttribute(writer, attrApplication, null, (int)Application);
            // Like the attribute above, this goes before base.WriteXml. The two elements are
            // written after it, inside the element the base class leaves open.
            base.WriteXml(writer);
            // When SecretKey or OneTimePassword is null, an empty element is still written.
            // Reading it back turns the empty text into null again, so null survives a round trip.
            writer.WriteElementString(tagSecretKey, XmlSerializationHelper.AdaxesNamespace, SecretKey);
            writer.WriteElementString(tagOneTimePassword, XmlSerializationHelper.AdaxesNamespace, OneTimePassword);
        }

        /// <summary>
        /// Returns the <see cref="XmlSchema"/> that describes the <see cref="EnrollTotpAction"/> type.
        /// </summary>
        /// <param name="schemas">Schema set to add the returned schema to.</param>
        /// <returns>XML qualified name for this type.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return EnrollTotpAction.xsdTypeQualifiedName;
        }

        /// <summary>
        /// Prepares state of reading XML for this action.
        /// </summary>
        /// <param name="state">State of XML read operation to be passed into <see cref="ReadXmlAttributes"/>
        /// and <see cref="ReadXmlSubElement"/> methods.</param>
        protected override void ReadXmlPrepare(out object state)
        {
            base.ReadXmlPrepare(out state);

            // Both values are cleared before reading, so XML that lacks one of the elements leaves
            // it null instead of keeping a value from an earlier read.
            this.SecretKey = null;
            this.OneTimePassword = null;
        }

        /// <summary>
        /// Reads attributes of the XML element, that represents the serialized form of this object.
        /// Override to read attributes of derived types.
        /// </summary>
        /// <param name="reader">XML reader, positioned on the start element of the serialized form of this object.</param>
        /// <param name="state">State of XML read operation returned by <see cref="ReadXmlPrepare"/> method.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            // When the attribute is missing, the value read is the helper's default. It then has
            // to pass the enum check below like any other value.
            var application = XmlSerializationHelper.ReadIntAttribute(reader, attrApplication, null, throwIfNotFound: false);
            // An undefined number causes an exception here, before the property is assigned, so
            // Application never holds a value outside the enum.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_TOTPENROLLMENTAPPLICATION_ENUM), application);
            this.Application = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)application;
        }

        /// <summary>
        /// Tries to read a sub-element of the serialized form of this object.
        /// Override to process sub-elements of derived types.
        /// </summary>
        /// <param name="reader">XML reader, positioned on a sub-element of the serialized form of this object.</param>
        /// <param name="state">State of XML read operation returned by <see cref="ReadXmlPrepare"/> method.</param>
        /// <returns><c>true</c> if the sub-element was processed, <c>false</c> otherwise.</returns>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagSecretKey, XmlSerializationHelper.AdaxesNamespace))
            {
                string rawSecretKey = reader.ReadString();
                // Empty element text is stored as null, so an empty element and an absent element
                // give the same state.
                this.SecretKey = (string.IsNullOrEmpty(rawSecretKey))
                    ? null
                    : rawSecretKey;
                return true;
            }

            if (reader.IsStartElement(tagOneTimePassword, XmlSerializationHelper.AdaxesNamespace))
            {
                string rawOneTimePassword = reader.ReadString();
                this.OneTimePassword = (string.IsNullOrEmpty(rawOneTimePassword))
                    ? null
                    : rawOneTimePassword;
                return true;
            }

            return false;
        }

        #region IAdmEnrollTotpAction Members

        /// <summary>
        /// Gets or sets the application to enroll TOTP for.
        /// </summary>
        public ADM_TOTPENROLLMENTAPPLICATION_ENUM Application
        {
            get
            {
                return application;
            }
            set
            {
                application = value;
            }
        }

        /// <summary>
        /// Gets or sets the secret key.
        /// </summary>
        /// <returns>BSTR.</returns>
        public string SecretKey
        {
            get
            {
                return secretKey;
            }
            set
            {
                secretKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the one-time password.
        /// </summary>
        /// <returns>BSTR.</returns>
        public string OneTimePassword
        {
            get
            {
                return oneTimePassword;
            }
            set
            {
                oneTimePassword = value;
            }
        }

        #endregion IAdmEnrollTotpAction Members

        #region ActionProcess

        /// <summary>
        /// XML qualified name of the XSD type associated with the derived type.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return EnrollTotpAction.xsdTypeQualifiedName; }
        }

        /// <summary>
        /// Current version of the type supported by the implementation.
        /// </summary>
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Builds operation type(s) used when processing this action against a given target object.
        /// </summary>
        /// <param name="targetObject">Object to process.</param>
        /// <param name="operationTypes">List to add operation types to.</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="operationTypes"/> is <c>null</c>.
        /// </exception>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("enroll totp");
        }

        /// <summary>
        /// Performs the main operation.
        /// </summary>
        /// <param name="targetObject">Source object that represents the object to process.</param>
        /// <returns>Operation result to be stored, if any.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            CheckTargetObject(targetObject, true);

            IAdmTotpEnrollmentOps adsiObject = targetObject as IAdmTotpEnrollmentOps;
            // A target that does not support TOTP enrollment stops here, with a message naming the
            // required interface, before anything is enrolled.
            if (!(targetObject is IAdmTotpEnrollmentOps))
            {
                throw new InvalidCastException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Resources.Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                        typeof(IAdmTotpEnrollmentOps)));
            }

            // The fields are passed as they are, and either string may be null if it was never set
            // or was read from empty XML.
            adsiObject.EnrollTotp(application, secretKey, oneTimePassword);

            return null;
        }

        /// <inheritdoc />
        protected override void BuildOperationDisplayData(DisplayData.BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            string actionHeader;
            // Both branches enclose the application name in the same way. They differ only in
            // whether the header also names the target object.
            if (!context.IsTargetObjectOwnAccount)
            {
                string applicationName = TotpApplicationNameHelper.GetApplicationName(this.application);
                applicationName = context.Formatter.EnclosePropertyValue(applicationName);

                actionHeader = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    ActionNameTemplates.EnrollTotpForAnotherUserPresentCapitalized,
                    applicationName,
                    context.GetTargetObjectDisplayName());
            }
            else
            {
                string applicationName = TotpApplicationNameHelper.GetApplicationName(application);
                applicationName = context.Formatter.EnclosePropertyValue(applicationName);

                actionHeader = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    ActionNameTemplates.EnrollTotpPresentCapitalized,
                    applicationName);
            }

            context.ResultBuilder.SetPrimaryItem(actionHeader);
        }
        #endregion ActionProcess
    }
}
