namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Directory.Serialization;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.Security;
    using Daldalio.Adaxes.Utils.ValueReferences;
    using PersistentObjects = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

    /// <summary>
    /// The action of setting the object's password.
    /// </summary>
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class ResetPasswordAction : ActionBase, IAdmResetPasswordAction, IAdmAction, IAdmResetPasswordAction2, IAdmResetPasswordAction3, IPropertyValueRetrievableAction
    {
        /// <summary>The current version of the schema.</summary>
        private const string currentVersion = "2.0";

        /// <summary>The name of the element for serialization.</summary>
        private const string xsdType = "ResetPasswordAction";

        /// <summary>The XML namespace of the serialized elements.</summary>
        private const string xmlNamespace = "http://adaxes.example/adaxes";

        /// <summary>The name of the password element.</summary>
        private const string tagPassword = "password";

        /// <summary>The name of the PasswordGenerationType attribute.</summary>
        private const string attrPasswordGenerationType = "passwordGenerationType";

        /// <summary>The name of the PasswordGenerationMinLength attribute.</summary>
        private const string attrPasswordGenerationMinLength = "passwordGenerationMinLength";

        /// <summary>The name of the PasswordGenerationMaxLength attribute.</summary>
        private const string attrPasswordGenerationMaxLength = "passwordGenerationMaxLength";

        /// <summary>The name of the PasswordGenerationUpperLetters attribute.</summary>
        private const string attrPasswordGenerationUpperLetters = "passwordGenerationUpperLetters";

        /// <summary>The name of the PasswordGenerationLowerLetters attribute.</summary>
        private const string attrPasswordGenerationLowerLetters = "passwordGenerationLowerLetters";

        /// <summary>The name of the PasswordGenerationSpecialChars attribute.</summary>
        private const string attrPasswordGenerationSpecialChars = "passwordGenerationSpecialChars";

        /// <summary>The name of the PasswordGenerationDigits attribute.</summary>
        private const string attrPasswordGenerationDigits = "passwordGenerationDigits";

        /// <summary>The name of the PasswordGenerationOtherChars attribute.</summary>
        private const string attrPasswordGenerationOtherChars = "passwordGenerationOtherChars";

        /// <summary>The name of the attribute containing the last generated password.</summary>
        private const string attrGeneratedPassword = "generatedPassword";

        /// <summary>Qualified name of the XSD element describing the type being serialized.</summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, xmlNamespace);

        /// <summary>The password used to reset the password.</summary>
        private string password;

        /// <summary>Object password generation type.</summary>
        private ADM_PASSWORDGENERATIONTYPE_ENUM passwordGenerationType;

        /// <summary>Minimum auto-generated password length.</summary>
        private int passwordGenerationMinLength;

        /// <summary>Maximum auto-generated password length.</summary>
        private int passwordGenerationMaxLength;

        /// <summary>Allowed upper case letters in an auto-generated password.</summary>
        private string passwordGenerationUpperLetters = string.Empty;

        /// <summary>Allowed lower case letters in an auto-generated password.</summary>
        private string passwordGenerationLowerLetters = string.Empty;

        /// <summary>Allowed special characters in an auto-generated password.</summary>
        private string passwordGenerationSpecialChars = string.Empty;

        /// <summary>Allowed digits in an auto-generated password.</summary>
        private string passwordGenerationDigits = string.Empty;

        /// <summary>Allowed other characters in an auto-generated password.</summary>
        private string passwordGenerationOtherChars = string.Empty;

        /// <summary>Last auto-generated password.</summary>
        private string generatedPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordAction"/> class.
        /// </summary>
        public ResetPasswordAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="ResetPasswordAction"/> class.
        /// </summary>
        /// <param name="clientContext">
        /// The client context of the object.
        /// </param>
        /// <param name="pipelined">
        /// A value determining whether to obtain all possible properties of 
        /// the object in one request. If the value is true, then one will 
        /// be performed to obtain all of the possible properties of the 
        /// object. Otherwise, properties will be obtained when requested, 
        /// and will perform one additional request for each required 
        /// property.
        /// </param>
        public ResetPasswordAction(ClientContext clientContext, bool pipelined) 
            : base(clientContext, pipelined)
        {
        }

        /// <inheritdoc />
        public string Password
        {
            get { return this.password; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (this.password != value)
                {
                    this.password = value;
                    // Any change to the source password drops the cached generated password, so
                    // the next call to GetGeneratedPassword rebuilds it from the new value instead
                    // of returning a stale one.
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationType")]
        public ADM_PASSWORDGENERATIONTYPE_ENUM PasswordGenerationType
        {
            get { return passwordGenerationType; }
            set
            {
                if (passwordGenerationType != value)
                {
                    passwordGenerationType = value;
                    // Changing the generation type invalidates the cached password, because a
                    // random password and a fixed one come from different sources.
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationMinLength")]
        public int PasswordGenerationMinLength
        {
            get { return passwordGenerationMinLength; }
            set
            {
                if (passwordGenerationMinLength != value)
                {
                    passwordGenerationMinLength = value;
                    // Each generation rule setter clears the cache so that a password generated
                    // under the old rules is never reused after the rules change.
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationMaxLength")]
        public int PasswordGenerationMaxLength
        {
            get { return passwordGenerationMaxLength; }
            set
            {
                if (passwordGenerationMaxLength != value)
                {
                    passwordGenerationMaxLength = value;
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationUpperLetters")]
        public string PasswordGenerationUpperLetters
        {
            get { return passwordGenerationUpperLetters; }
            set
            {
                if (passwordGenerationUpperLetters != value)
                {
                    passwordGenerationUpperLetters = value;
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationLowerLetters")]
        public string PasswordGenerationLowerLetters
        {
            get { return passwordGenerationLowerLetters; }
            set
            {
                if (passwordGenerationLowerLetters != value)
                {
                    passwordGenerationLowerLetters = value;
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationSpecialChars")]
        public string PasswordGenerationSpecialChars
        {
            get { return passwordGenerationSpecialChars; }
            set
            {
                if (passwordGenerationSpecialChars != value)
                {
                    passwordGenerationSpecialChars = value;
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationDigits")]
        public string PasswordGenerationDigits
        {
            get { return passwordGenerationDigits; }
            set
            {
                if (passwordGenerationDigits != value)
                {
                    passwordGenerationDigits = value;
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        [DirectorySerializableMember("adm-PasswordGenerationOtherChars")]
        public string PasswordGenerationOtherChars
        {
            get { return passwordGenerationOtherChars; }
            set
            {
                if (passwordGenerationOtherChars != value)
                {
                    passwordGenerationOtherChars = value;
                    generatedPassword = null;
                }
            }
        }

        /// <inheritdoc />
        protected override void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }
            
            if (warnings == null)
            {
                throw new ArgumentNullException("warnings");
            }

            base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);

            // Only a fixed password can contain value references; random passwords are built later
            // by GeneratePassword and are left untouched here.
            if (PasswordGenerationType != ADM_PASSWORDGENERATIONTYPE_ENUM.ADM_PASSWORDGENERATIONTYPE_TEMPLATE)
            {
                return;
            }

            // An empty or null template has nothing to resolve, so no warnings are produced and
            // the password stays as it is.
            if (string.IsNullOrEmpty(Password))
            {
                return;
            }

            ValueReferencesHelper helper = new ValueReferencesHelper(
                Strings.ErrorInvalidReferenceInPasswordTemplate,
                Strings.ErrorInvalidReferencesInPasswordTemplate,
                Strings.ErrorEmptyPasswordAfterResolvingReferencesTemplate);
            // Assigning through the property rather than the field means a resolved value that
            // differs from the template also clears the cached generated password.
            Password = helper.ResolveValueReference(Password, targetObject, customRetriever);
            // Resolution problems become warnings rather than exceptions, so the action can still
            // run while the caller sees the invalid references.
            if (helper.Warnings != null && helper.Warnings.Length > 0)
            {
                warnings.AddRange(helper.Warnings);
            }
        }

        /// <inheritdoc />
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // A reset password action represents two operation types: "modify password" and
            // "reset password".
            if (string.Compare("modify password", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            // The comparison ignores case, so "Reset Password" and "reset password" both match;
            // these two names must stay in sync with BuildOperationTypes.
            return string.Compare("reset password", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <inheritdoc />
        protected override void ReadXmlPrepare(out object state)
        {
            base.ReadXmlPrepare(out state);
            // The base state is replaced by this class's own state object; ReadXmlAttributes and
            // ReadXmlComplete cast the state to ReadXmlState and rely on this.
            state = new ReadXmlState();
            // The password starts empty so that XML without a password element yields an empty
            // password rather than the value an earlier read left behind.
            Password = string.Empty;
        }

        /// <inheritdoc />
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            // reader must be checked by the caller

            base.ReadXmlAttributes(reader, state);

            // The decrypted value is held in the read state and applied only in ReadXmlComplete,
            // because the setters called below would clear generatedPassword if it were assigned
            // now.
            string generatedPasswordFromAttr = XmlSerializationHelper.ReadStringAttribute(reader, attrGeneratedPassword, null, false);
            if (generatedPasswordFromAttr != null)
            {
                // an exception will be thrown by DecryptPassword if there's invalid data, need not to worry here
                byte[] data = Convert.FromBase64String(generatedPasswordFromAttr);
                ((ReadXmlState)state).GeneratedPasswordFromAttr = DecryptPassword(data);
            }

            int intVal = XmlSerializationHelper.ReadIntAttribute(reader, attrPasswordGenerationType, null, false);
            // An undefined numeric type in the XML is rejected here before the cast, so the enum
            // never holds an unknown value.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_PASSWORDGENERATIONTYPE_ENUM), intVal);
            PasswordGenerationType = (ADM_PASSWORDGENERATIONTYPE_ENUM)intVal;
            PasswordGenerationMinLength = XmlSerializationHelper.ReadIntAttribute(reader, attrPasswordGenerationMinLength, null, false);
            PasswordGenerationMaxLength = XmlSerializationHelper.ReadIntAttribute(reader, attrPasswordGenerationMaxLength, null, false);
            PasswordGenerationUpperLetters = XmlSerializationHelper.ReadStringAttribute(reader, attrPasswordGenerationUpperLetters, null, false);
            PasswordGenerationLowerLetters = XmlSerializationHelper.ReadStringAttribute(reader, attrPasswordGenerationLowerLetters, null, false);
            PasswordGenerationSpecialChars = XmlSerializationHelper.ReadStringAttribute(reader, attrPasswordGenerationSpecialChars, null, false);
            PasswordGenerationDigits = XmlSerializationHelper.ReadStringAttribute(reader, attrPasswordGenerationDigits, null, false);
            PasswordGenerationOtherChars = XmlSerializationHelper.ReadStringAttribute(reader, attrPasswordGenerationOtherChars, null, false);
        }

        /// <inheritdoc />
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            // reader must be checked by the caller

            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagPassword, xmlNamespace))
            {
                // An empty password element leaves the password empty, as set in ReadXmlPrepare.
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    // The element holds the encrypted bytes; the PasswordAttr setter decrypts them
                    // into the plain password field.
                    PasswordAttr = XmlSerializationHelper.ReadBinaryAsBase64(reader);
                }
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        protected override void ReadXmlComplete(object state)
        {
            base.ReadXmlComplete(state);
            // This runs after all attribute setters, so the restored cache survives the setters'
            // invalidation, and the password generated for preview is the one later used.
            generatedPassword = ((ReadXmlState)state).GeneratedPasswordFromAttr;
        }

        /// <inheritdoc />
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Attributes have to be written before base.WriteXml, which may emit child elements;
            // attributes cannot follow element content.
            XmlSerializationHelper.WriteIntAttribute(writer, attrPasswordGenerationType, null, (int)PasswordGenerationType);
            XmlSerializationHelper.WriteIntAttribute(writer, attrPasswordGenerationMinLength, null, PasswordGenerationMinLength);
            XmlSerializationHelper.WriteIntAttribute(writer, attrPasswordGenerationMaxLength, null, PasswordGenerationMaxLength);
            writer.WriteAttributeString(attrPasswordGenerationUpperLetters, PasswordGenerationUpperLetters);
            writer.WriteAttributeString(attrPasswordGenerationLowerLetters, PasswordGenerationLowerLetters);
            writer.WriteAttributeString(attrPasswordGenerationSpecialChars, PasswordGenerationSpecialChars);
            writer.WriteAttributeString(attrPasswordGenerationDigits, PasswordGenerationDigits);
            writer.WriteAttributeString(attrPasswordGenerationOtherChars, PasswordGenerationOtherChars);

            if (generatedPassword != null)
            {
                // it's important to keep a cached generated password, otherwise a new password will be generated
                // and it will differ from the one generated on the preview page
                byte[] data = EncryptPassword(generatedPassword);
                writer.WriteAttributeString(attrGeneratedPassword, Convert.ToBase64String(data));
            }

            base.WriteXml(writer);

            // The password element is left out when there is no password, which matches
            // PasswordAttr returning null in that case.
            if (!string.IsNullOrEmpty(Password))
            {
                writer.WriteStartElement(tagPassword, xmlNamespace);
                XmlSerializationHelper.WriteBinaryAsBase64(writer, PasswordAttr);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Method that is used for the creation of schema.
        /// </summary>
        /// <param name="schemas">
        /// The <see cref="XmlSchemaSet"/> being added by the <see cref="XmlSchemaProviderAttribute"/>. This parameter
        /// cannot be null.
        /// </param>
        /// <returns>The qualified name of the XSD type for this class.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        /// <inheritdoc />
        IPropertyValueRetriever IPropertyValueRetrievableAction.CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
        {
            return CreateRetriever(targetObject, options);
        }

        /// <summary>
        /// Creates a new instance of the property value retriever for this action.
        /// </summary>
        /// <param name="targetObject">The target object or <see langword="null"/>.</param>
        /// <param name="options">
        /// Options which can be used (but are not necessarily used) for providing additional
        /// information about the property being retrieved. May be <see langword="null"/>.
        /// </param>
        /// <returns>IPropertyValueRetriever for this action.</returns>
        internal virtual IPropertyValueRetriever CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
        {
            // Options and the target object are ignored; the retriever only exposes this action's
            // generated password.
            return new ResetPasswordActionPropertyValueRetriever(this);
        }

        /// <inheritdoc />
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        /// <inheritdoc />
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Gets or sets password attribute of the action encrypted via machine key, to erase it from memory after use.
        /// </summary>
        /// <value>A value identifying the password.</value>
        [DirectorySerializableMember("adm-Password")]
        internal byte[] PasswordAttr
        {
            get
            {
                // Null is returned instead of encrypted empty bytes, so an empty password produces
                // no attribute change.
                if (string.IsNullOrEmpty(password))
                    return null;   // prevent action "modify without changes" for password reset

                return EncryptPassword(this.password);
            }
            set
            {
                // A null value is stored as an empty string, which keeps the Password getter
                // consistent with its setter, which never allows null.
                password = value == null ? string.Empty : DecryptPassword(value);
            }
        }

        /// <inheritdoc />
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }
            operationTypes.Add("modify password");
            operationTypes.Add("reset password");
        }

        /// <inheritdoc />
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }
            // Only IADsUser targets support SetPassword; any other target type fails here with a
            // cast error instead of being skipped.
            CheckTargetObject(targetObject, true);

            // setting the password
            PersistentObjects.IADsUser user = targetObject as PersistentObjects.IADsUser;
            if (user == null)
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(PersistentObjects.IADsUser)));
            }

            // The true argument makes sure a password exists; a cached one is reused, so the value
            // shown earlier (for example through the unicodePwd retriever) is the one set.
            string pwd = GetGeneratedPassword(true);
            user.SetPassword(pwd);

            return null;
        }

        /// <inheritdoc />
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string objectName;
            // When not in object type format the wording names the specific account, and for the
            // caller's own account uses the "set own password" form.
            if (!context.ObjTypeFormat)
            {
                if (context.IsTargetObjectOwnAccount)
                {
                    objectName = ActionNameTemplates.SetOwnPasswordCapitalized;
                }
                else
                {
                    objectName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.SetPasswordPresentSpecificCapitalized, context.GetTargetObjectDisplayName());
                }
            }
            else if (context.IsTargetObjectOfType("user"))
            {
                objectName = ActionNameTemplates.ResetTheUserPasswordCapitalized;
            }
            else
            {
                objectName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetPasswordCapitalizedTemplate, context.GetTargetObjectDisplayName());
            }

            context.ResultBuilder.SetPrimaryItem(objectName);
        }

        /// <summary>
        /// Encrypts specified password for securely keeping inside the memory.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>Encrypted byte array.</returns>
        /// <remarks>This method uses 'unicodePwd' syntax for information exchange.</remarks>
        internal static byte[] EncryptPassword(string password)
        {
            if (password == null)
                throw new ArgumentNullException(tagPassword);

            // The password is converted to the unicodePwd byte form before protection, and
            // DecryptPassword reverses these two steps in the opposite order.
            byte[] pwd = AdsiConvert.ConvertPasswordToUnicodePwd(password);
            return DataProtector.ProtectData(pwd);
        }

        /// <summary>
        /// Decrypts previously encrypted bytes.
        /// </summary>
        /// <param name="encryptedData">Encrypted byte array received from <see cref="EncryptPassword"/> method.</param>
        /// <returns>Decrypted password.</returns>
        /// <remarks>This method uses 'unicodePwd' syntax for information exchange.</remarks>
        internal static string DecryptPassword(byte[] encryptedData)
        {
            if (encryptedData == null)
                throw new ArgumentNullException("encryptedData");

            // Protected data is only readable where DataProtector can unprotect it; corrupt or
            // foreign input makes this call throw, which ReadXmlAttributes relies on.
            byte[] pwd = DataProtector.UnprotectData(encryptedData);
            return AdsiConvert.ConvertPasswordFromUnicodePwd(pwd);
        }

        /// <summary>
        /// Gets a generated password. Optionally generates password if one hasn't been generated yet.
        /// </summary>
        /// <param name="ensurePasswordIsGenerated">A value indicating whether password should be generated if it
        /// hasn't been generated yet.</param>
        /// <returns>The generated password.</returns>
        internal string GetGeneratedPassword(bool ensurePasswordIsGenerated)
        {
            // With ensurePasswordIsGenerated false this may return null, meaning no password has
            // been generated since the last change to the settings.
            if (generatedPassword == null && ensurePasswordIsGenerated)
            {
                generatedPassword = GeneratePassword();
            }
            return generatedPassword;
        }

        /// <summary>
        /// Generates and returns a password. If the PasswordGenerationType property is set to RandomPassword then a new
        /// password is generated according to the various password generation properties such as generation of lower
        /// case letters and allowed special characters. Otherwise the password from the Password property is returned.
        /// </summary>
        /// <returns>Generated password.</returns>
        private string GeneratePassword()
        {
            switch (PasswordGenerationType)
            {
                case ADM_PASSWORDGENERATIONTYPE_ENUM.ADM_PASSWORDGENERATIONTYPE_RANDOM:
                    // Each call here gives a new random password; the cache in
                    // GetGeneratedPassword keeps repeated calls returning the same one until a
                    // setting changes.
                    return PasswordGenerator.Generate(PasswordGenerationMinLength, PasswordGenerationMaxLength, PasswordGenerationUpperLetters, PasswordGenerationLowerLetters, PasswordGenerationSpecialChars, PasswordGenerationDigits, PasswordGenerationOtherChars);
                default:
                    // Every type other than random uses the Password value, after any value
                    // references have been resolved.
                    return Password;
            }
        }

        /// <summary>A context which is required for reading XML of ResetPasswordAction.</summary>
        private class ReadXmlState
        {
            /// <summary>
            /// Gets or sets a generated password from the attribute 'generated
            /// password'. Null means there's no such attribute.
            /// </summary>
            /// <value>The generated password from attr.</value>
            public string GeneratedPasswordFromAttr { get; set; }
        }

        /// <summary>
        /// Property value retriever which can provide reference to a generated password.
        /// </summary>
        private class ResetPasswordActionPropertyValueRetriever : PropertyValueRetriever
        {
            /// <summary>Action. Cannot be null.</summary>
            private readonly ResetPasswordAction action;
            
            /// <summary>Initializes a new instance of the <see cref="ResetPasswordActionPropertyValueRetriever"/> class.</summary>
            /// <param name="action">Action. Cannot be <see langword="null"/>.</param>
            public ResetPasswordActionPropertyValueRetriever(ResetPasswordAction action)
            {
                this.action = action;
            }

            /// <inheritdoc />
            public override object[] GetPropertyValues(string propertyName)
            {
                // Only unicodePwd is answered, and the name match ignores case; every other
                // property name returns null.
                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "unicodePwd"))
                {
                    // Reading this property generates and caches a password if none exists yet, so
                    // a later execution sets this same password.
                    byte[] result = AdsiConvert.ConvertPasswordToUnicodePwd(action.GetGeneratedPassword(true));

                    return new object[] { result };
                }
                
                return null;
            }
        }
    }
}
