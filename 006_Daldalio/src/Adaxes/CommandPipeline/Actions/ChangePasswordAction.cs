using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Linq;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Provides methods for changing user account's password to specified one.
    /// </summary>
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class ChangePasswordAction : ResetPasswordAction, IAdmChangePasswordAction, IAdmChangePasswordAction2
    {
        /// <summary>
        /// Holds the plain-text old password; it becomes encrypted only when read through
        /// OldPasswordAttr for storage or XML.
        /// </summary>
        private string oldPassword;

        // constants
        private const string currentVersion = "1.0";

        private const string xsdType = "ChangePasswordAction";
        private const string tagOldPassword = "oldPassword";

        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, "http://daldalio.com/adaxes");

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordAction"/> class.
        /// </summary>
        public ChangePasswordAction()
        {
        }

        /// <summary> 
        /// Initializes a new instance of the <see cref="ChangePasswordAction"/> class. 
        /// </summary> 
        /// <param name="clientContext">Client context.</param>
        public ChangePasswordAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Gets or sets a string that contains the old password.
        /// </summary>
        public string OldPassword
        {
            get { return this.oldPassword; }
            set
            {
                // Null is rejected so that the field holds either text or the empty string, which
                // elsewhere means "no old password".
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.oldPassword = value;
            }
        }

        /// <summary>
        /// Test whether current action works as action of specified <paramref name="typeArg"/>.
        /// </summary>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // Both "modify password" and "change password" match, ignoring case, so the action
            // answers to the same two names that BuildOperationTypes adds.
            if (string.Compare("modify password", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            return string.Compare("change password", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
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
        /// Writes Xml representation for the object.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }

            base.WriteXml(writer);

            // When the old password is null or empty the element is left out entirely, and
            // ReadXmlPrepare then restores the empty string on read.
            if (!string.IsNullOrEmpty(this.OldPassword))
            {
                writer.WriteStartElement(tagOldPassword, "http://daldalio.com/adaxes");
                // The element carries the encrypted bytes from OldPasswordAttr in Base64, never
                // the plain text.
                XmlSerializationHelper.WriteBinaryAsBase64(writer, this.OldPasswordAttr);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Prepares the object to read its XML representation.
        /// </summary>
        /// <param name="state">An state that returned by inherited class from <see cref="ReadXmlPrepare"/> method.</param>
        protected override void ReadXmlPrepare(out object state)
        {
            base.ReadXmlPrepare(out state);
            // Reset before reading so that a document without the oldPassword element yields an
            // empty old password rather than a value left over from earlier.
            this.OldPassword = string.Empty;
        }

        /// <summary>
        /// Reads the sub-element of the ChangePasswordAction element.
        /// </summary>
        /// <param name="reader">A reader to read the element from.</param>
        /// <param name="state">An state that returned by inherited class from <see cref="ReadXmlPrepare"/> method.</param>
        /// <returns>
        /// True, if <paramref name="reader" /> is positioned on the child of the ChangePasswordAction element, false - otherwise.
        /// </returns>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            // The base class gets the first chance at each child element; only elements it
            // declines are checked for oldPassword.
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagOldPassword, "http://daldalio.com/adaxes"))
            {
                // An empty oldPassword element is consumed without changing the value, which keeps
                // the empty string set in ReadXmlPrepare.
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    this.OldPasswordAttr = XmlSerializationHelper.ReadBinaryAsBase64(reader);
                }

                return true;
            }

            return false;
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
        /// The directory-stored and XML form of the old password; an empty password maps to null
        /// and null maps back to the empty string, so the two round-trip.
        /// </summary>
        [DirectorySerializableMember("adm-OldPassword")]
        internal byte[] OldPasswordAttr
        {
            get
            {
                if (string.IsNullOrEmpty(this.oldPassword))
                {
                    return null;
                }

                // Encrypts afresh on every read of this property.
                return EncryptPassword(this.oldPassword);
            }
            set
            {
                if (value == null)
                {
                    this.oldPassword = string.Empty;
                }
                else
                {
                    this.oldPassword = DecryptPassword(value);
                }
            }
        }

        /// <summary>
        /// Builds operation types. ("change password" and "modify password").
        /// </summary>
        /// <param name="targetObject">Contains a reference to Adaxes object that
        /// on which performs current operation.</param>
        /// <param name="operationTypes">An output list. Adds the operation types applicable for the
        /// <paramref name="targetObject" />.</param>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null) { throw new ArgumentNullException("operationTypes"); }

            // The order and names match those accepted by IsOperationOfType.
            operationTypes.Add("modify password");
            operationTypes.Add("change password");
        }

        /// <summary>
        /// Change password for <paramref name="targetObject" />.
        /// </summary>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null) { throw new ArgumentNullException("targetObject"); }

            // The target is validated, including its password properties, before the cast, so a
            // bad target fails on that check first.
            CheckTargetObject(targetObject, mustBeBound: true);

            var target = targetObject as IADsUser;
            if (target == null)
            {
                throw new InvalidCastException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                        typeof(IADsUser)));
            }

            // The old and new passwords are passed together, so the directory checks the old one
            // rather than resetting outright.
            target.ChangePassword(this.OldPassword, this.Password);
            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            string operationName;
            // The caller's own account gets its own wording, without the target's name.
            if (context.IsTargetObjectOwnAccount)
            {
                operationName = ActionNameTemplates.ChangeOwnPasswordCapitalized;
            }
            else
            {
                operationName = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ChangePasswordPresentSpecificCapitalized,
                    context.GetTargetObjectDisplayName());
            }

            context.ResultBuilder.SetPrimaryItem(operationName);
        }
    }
}
