/*
 * Sends an e-mail notification through a target that implements IAdmSendMail, using recipients,
 * subject and text that may contain value references. ResolveContainedValueReferences replaces the
 * references in all three strings. For a target without a mail attribute, a mail reference in the
 * recipients resolves to the <UserEmail> placeholder. ExecuteAction replaces any placeholder with
 * the target's mail attribute or, if that is empty, its primary SMTP proxy address, splits the
 * recipients on semicolons and calls SendMail. The properties round-trip through XML, where
 * ReadXmlPrepare clears old values first, and through the directory attributes named on each
 * property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Contains methods for sending e-mail notification.
    /// </summary>
    [DirectorySerializable]
    [ComVisible (true)]
    [XmlSchemaProvider ("GetSchema")]
    public class SendMailNotificationAction : ActionBase, IAdmSendMailNotificationAction,
        IAdmSendMailNotificationAction2
    {
        #region Type Definitions & Constants

        /// <summary>
        /// A literal token that stands in for the user's address between reference resolution and
        /// sending; ExecuteAction looks for it with an ordinal, case-sensitive search.
        /// </summary>
        internal const string UserMailPlaceholder = "<UserEmail>";

        #endregion

        #region init

        /// <summary>
        /// Initializes a new instance of the <see cref="SendMailNotificationAction"/> class.
        /// </summary>
        public SendMailNotificationAction ()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendMailNotificationAction"/> class.
        /// </summary>
        /// <param name="clientContext">The client context.</param>
        /// <param name="pipelined"><c>True</c> if used in command pipeline, <c>false</c> otherwise.</param>
        public SendMailNotificationAction (ClientContext clientContext, bool pipelined)
            : base (clientContext, pipelined)
        {
        }

        #endregion

        #region IAdmSendMailNotificationAction Members

        /// <summary>
        /// Gets or sets the semicolon separated list of recepients' E-mail addresses.
        /// </summary>
        [DirectorySerializableMember ("adm-MailNotificationRecipients")]
        public string RecipientAddresses
        {
            get { return recipients; }
            set { recipients = value; }
        }

        /// <summary>
        /// Gets or sets the message subject.
        /// </summary>
        [DirectorySerializableMember ("adm-MailNotificationSubject")]
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// Gets or sets the message text.
        /// </summary>
        [DirectorySerializableMember ("adm-MailNotificationText")]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether format notification as HTML.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if format as HTML; otherwise, <see langword="false"/>.
        /// </value>
        [DirectorySerializableMember ("adm-FormatAsHtml", DefaultValue = false)]
        public bool FormatAsHtml
        {
            get { return formatAsHtml; }
            set { formatAsHtml = value; }
        }

        #endregion

        #region IAdmSendMailNotificationAction2 Members

        public void PingIAdmSendMailNotificationAction2 ()
        {
        }

        #endregion

        #region IAdmAction Members

        /// <summary>
        /// Returns <see langword="true"/> if this action is of the specified type and is apllicable for the specified target object.
        /// </summary>
        /// <param name="typeArg"> Operation type in the form of pre-defined strings.</param>
        /// <param name="targetObjectArg">
        /// Target object that will be passed to further Validate or Execute1 function call.
        /// </param>
        public override bool IsOperationOfType (IAdmTop targetObjectArg, string typeArg)
        {
            // A case-insensitive match on one fixed type; the target is not consulted.
            return string.Compare (
                "send mail notification", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion

        #region IXmlSerializable Members

        public override void WriteXml (XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException ("writer");

            // The HTML flag is written as an attribute before base.WriteXml emits any content.
            XmlSerializationHelper.WriteBoolAttribute (writer, attrFormatAsHtml, null, FormatAsHtml); 
            
            base.WriteXml (writer);

            // A null or empty value produces no element at all; on read, ReadXmlPrepare supplies
            // the empty default for any element that is missing.
            if (!string.IsNullOrEmpty (RecipientAddresses))
                writer.WriteElementString (tagRecipients, XmlSerializationHelper.AdaxesNamespace, RecipientAddresses);

            if (!string.IsNullOrEmpty (Subject))
                writer.WriteElementString (tagSubject, XmlSerializationHelper.AdaxesNamespace, Subject);

            if (!string.IsNullOrEmpty (Text))
                writer.WriteElementString (tagText, XmlSerializationHelper.AdaxesNamespace, Text);
        }

        public static XmlQualifiedName GetSchema (XmlSchemaSet schemas)
        {
            if (schemas == null)
                throw new ArgumentNullException ("schemas");

            schemas.Add (XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        #endregion

        #region AdmActionBase Overrides

        /// <summary>
        /// Without this reset, reading into a reused action would keep the previous recipients,
        /// subject or text whenever the new XML omits those elements, which WriteXml does for empty
        /// values.
        /// </summary>
        protected override void ReadXmlPrepare (out object state)
        {
            // reset fields as these values may already be assigned to other action instance
            // (because the action objects MAY be reused, so empty elements will leave the old values)
            base.ReadXmlPrepare (out state);
            RecipientAddresses = string.Empty;
            Subject = string.Empty;
            Text = string.Empty;
        }

        protected override void ReadXmlAttributes (XmlReader reader, object state)
        {
            base.ReadXmlAttributes (reader, state);
            // A missing attribute reads as false, so the notification is sent as plain text.
            FormatAsHtml = XmlSerializationHelper.ReadBoolAttribute (reader, attrFormatAsHtml, null, false);
        }
        
        protected override bool ReadXmlSubElement (XmlReader reader, object state)
        {
            // Elements known to the base class are handled first; only the three tags below are
            // checked here, and anything else returns false.
            if (base.ReadXmlSubElement (reader, state))
                return true;

            if (reader.IsStartElement (tagRecipients, XmlSerializationHelper.AdaxesNamespace))
            {
                RecipientAddresses = reader.ReadString ();
                return true;
            }

            if (reader.IsStartElement (tagSubject, XmlSerializationHelper.AdaxesNamespace))
            {
                Subject = reader.ReadString ();
                return true;
            }

            if (reader.IsStartElement (tagText, XmlSerializationHelper.AdaxesNamespace))
            {
                Text = reader.ReadString ();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each of the three strings is resolved by its own ValueReferencesHelper with
        /// field-specific error templates. The resolved values overwrite the stored properties, and
        /// the helpers' warnings are appended to the caller's list in the order recipients,
        /// subject, text.
        /// </summary>
        protected override void ResolveContainedValueReferences (
            IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
        {
            if (targetObject == null)
                throw new ArgumentNullException ("targetObject");
            if (warnings == null)
                throw new ArgumentNullException ("warnings");

            base.ResolveContainedValueReferences (targetObject, customRetriever, warnings);

            // Only the recipients use the possibly extended retriever; the subject and text always
            // resolve with customRetriever exactly as passed.
            IPropertyValueRetriever recipRetriever = customRetriever;

            // According to the documentation, UserEmail placeholder works
            // only if the target object doesn't have mail attribute (so, cannot be contact).
            try
            {
                // When the target has no mail attribute, a retriever that answers "mail" with the
                // placeholder is combined with any custom retriever, so a mail reference in the
                // recipients resolves to <UserEmail> for ExecuteAction to replace.
                if (!AdsiHelper.DoesAttributeExist ((Adsi.IAdmObject) targetObject, "mail"))
                {
                    var userMailRetriever = new CustomPropertyValueRetriever ();
                    userMailRetriever.AddCustomValue ("mail", UserMailPlaceholder);
                    if (customRetriever != null)
                    {
                        recipRetriever = new CompositePropertyValueRetriever (
                            userMailRetriever, customRetriever);
                    }
                    else
                        recipRetriever = userMailRetriever;
                }
            }
            catch (COMException exc)
            {
                // A COM error with this specific Win32 code is ignored and leaves the retriever as
                // customRetriever; any other COM error propagates.
                if (exc.ErrorCode != ComHresult.FromWin32 (8240))
                    throw;
            }

            var recipRefHelper = new ValueReferencesHelper (
                Strings.ErrorInvalidReferenceInNotificationRecipientsTemplate,
                Strings.ErrorInvalidReferencesInNotificationRecipientsTemplate,
                Strings.ErrorEmptyNotificationRecipientsAfterResolvingReferencesTemplate);

            RecipientAddresses = recipRefHelper.ResolveValueReference (
                RecipientAddresses, targetObject, recipRetriever);

            var subjRefHelper = new ValueReferencesHelper (
                Strings.ErrorInvalidReferenceInNotificationSubjectTemplate,
                Strings.ErrorInvalidReferencesInNotificationSubjectTemplate,
                Strings.ErrorEmptyNotificationSubjectAfterResolvingReferencesTemplate);

            Subject = subjRefHelper.ResolveValueReference (Subject, targetObject, customRetriever);

            var textRefHelper = new ValueReferencesHelper (
                Strings.ErrorInvalidReferenceInNotificationTextTemplate,
                Strings.ErrorInvalidReferencesInNotificationTextTemplate,
                Strings.ErrorEmptyNotificationTextAfterResolvingReferencesTemplate);

            Text = textRefHelper.ResolveValueReference (Text, targetObject, customRetriever);

            // Collect warnings.
            if (recipRefHelper.Warnings.Length > 0)
                warnings.AddRange (recipRefHelper.Warnings);
            if (subjRefHelper.Warnings.Length > 0)
                warnings.AddRange (subjRefHelper.Warnings);
            if (textRefHelper.Warnings.Length > 0)
                warnings.AddRange (textRefHelper.Warnings);
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        protected override void BuildOperationTypes (IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
                throw new ArgumentNullException ("operationTypes");

            // Adds exactly one type, the same one that IsOperationOfType accepts; no base types
            // are added.
            operationTypes.Add ("send mail notification");
        }

        protected override object ExecuteAction (IAdmTop targetObject)
        {
            if (targetObject == null)
                throw new ArgumentNullException ("targetObject");

            CheckTargetObject (targetObject, false);

            // Cast to get corresponding interface.
            var sendMailObj = targetObject as IAdmSendMail;
            // The type test is done on targetObject itself; when it passes, the as-cast above is
            // non-null.
            if (!(targetObject is IAdmSendMail))
                throw new InvalidCastException (
                    string.Format (CultureInfo.CurrentCulture, Strings.ErrorObjectNotImplementInterfaceTemplate,
                        typeof (IAdmSendMail).FullName));

            // Example: with recipients "<UserEmail>;A" and a target whose mail attribute is empty
            // but whose primary SMTP proxy is B, the result is "B;A".
            string recipients = EnsureUserMailTempStringResolved (RecipientAddresses, (Adsi.IAdmObject) targetObject);

            // Empty recipients give an empty array; otherwise each semicolon-separated part is
            // passed exactly as written, without the trimming that the display name applies.
            string[] recipList = string.IsNullOrEmpty (recipients)
                ? Array.Empty<string> ()
                : recipients.Split (';');

            // A null subject or text is sent as an empty string.
            sendMailObj.SendMail (Subject ?? string.Empty, Text ?? string.Empty, FormatAsHtml, recipList);

            return null;
        }

        protected override void BuildOperationDisplayData (BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull (context, "context");

            var differenceBuilder = context.ResultBuilder;
            // A subject that is null, empty or whitespace only is shown as the not-specified text;
            // otherwise it is shown as written, untrimmed.
            string subject = Subject == null || string.IsNullOrEmpty (Subject.Trim ()) ?
                Strings.SubjectIsNotSpecified : Subject;
            string subjectPropertyValue = context.IsXmlFormat
                ? context.Formatter.EnclosePropertyValue (subject)
                : subject;

            string recipientsName = BuildRecipientsDisplayName (context);

            string displayName;
            // When no recipient names are displayable, the template without a recipients part is
            // used.
            if (string.IsNullOrEmpty (recipientsName))
            {
                displayName = string.Format (CultureInfo.CurrentCulture,
                    ActionNameTemplates.SendMailNotificationPresentSpecificCapitalized, subjectPropertyValue);
            }
            else
            {
                displayName = string.Format (CultureInfo.CurrentCulture,
                    ActionNameTemplates.SendMailNotificationToPresentSpecificCapitalized, recipientsName,
                    subjectPropertyValue);
            }

            differenceBuilder.SetPrimaryItem (displayName, null);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Entries are trimmed and blank ones dropped, and null is returned when none remain. A
        /// single name is returned alone; several are joined with commas and the last is added
        /// through the And template. Example: " A; ;B;C" gives A, B and C, so AndTemplate is filled
        /// with "A, B" and "C".
        /// </summary>
        private string BuildRecipientsDisplayName (BuildDisplayDataContext context)
        {
            // No recipients, no names.
            if (string.IsNullOrEmpty (RecipientAddresses))
                return null;

            // Split & decorate.
            var recipientNames = new List<string> ();
            foreach (string recipient in RecipientAddresses.Split (';'))
            {
                string name = recipient.Trim ();
                if (!string.IsNullOrEmpty (name))
                {
                    string decoratedName = context.IsXmlFormat
                        ? context.Formatter.EnclosePropertyValue (name)
                        : name;

                    recipientNames.Add (decoratedName);
                }
            }

            if (recipientNames.Count == 0)
                return null;
            
            // Build the result.
            if (recipientNames.Count == 1)
                return recipientNames[0];
            
            string listPart = string.Join (", ",
                recipientNames.GetRange (0, recipientNames.Count - 1));
            return string.Format (CultureInfo.CurrentCulture,
                Strings.AndTemplate, listPart, recipientNames[recipientNames.Count - 1]);
        }

        /// <summary>
        /// Null or empty input returns the empty string, and input without the placeholder is
        /// returned unchanged without reading the target. Otherwise the mail attribute is preferred
        /// and the primary SMTP proxy address is used only when mail is empty. If neither yields an
        /// address, the placeholder is replaced with the empty string.
        /// </summary>
        private static string EnsureUserMailTempStringResolved (string recipientAddresses,
            Adsi.IAdmObject targetObject)
        {
            Debug.Assert (targetObject != null);
            if (string.IsNullOrEmpty (recipientAddresses))
                return string.Empty;

            // Workaround for the hardcoded $UserEmail substitution.

            if (recipientAddresses.IndexOf (
                    UserMailPlaceholder, StringComparison.Ordinal) < 0)
                return recipientAddresses;

            // The mail parameters are fetched before the mail attribute is read, so the delay
            // exception from TryGetMailParameters can arise even when mail has a value.
            IAdmExchangeMailParameters mailParams = TryGetMailParameters (targetObject);

            string userEmailAddr = AdsiHelper.GetAttributeValue (targetObject, "mail", string.Empty, false);

            // Use the proxy address if any.
            if (string.IsNullOrEmpty (userEmailAddr) && mailParams != null)
                userEmailAddr = GetUserEmailAddress (mailParams);

            // Replace substitutes every occurrence of the placeholder, not just the first.
            return recipientAddresses.Replace (UserMailPlaceholder, userEmailAddr);
        }

        /// <summary>
        /// Scans the proxy addresses in collection order and returns the first one that is both
        /// SMTP and primary; the per-address operation code is discarded. Finding no such address,
        /// or any exception while reading, gives the empty string.
        /// </summary>
        private static string GetUserEmailAddress (IAdmExchangeMailParameters mailParams)
        {
            try
            {
                IAdmExchangeProxyAddressModificationCollection proxyAddresses = mailParams.EmailAddresses;
                for (int i = 0; i < proxyAddresses.Count; i++)
                {
                    IAdmExchangeProxyAddress proxyAddr = proxyAddresses.GetAddress (i,
                        out ADS_PROPERTY_OPERATION_ENUM _);
                    if (proxyAddr.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP && proxyAddr.IsPrimary)
                        return proxyAddr.Address;
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null when the target does not expose IAdmExchangeMailParametersOps2, is not an
        /// Exchange recipient, or fails in any other way. A NotReadyException alone escapes, turned
        /// into a DelayCommandException with the mailbox-not-created message and a one-minute
        /// delay; it is thrown from a catch block, so the general catch below does not swallow it.
        /// </summary>
        [SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "other exceptions should not be allowed outside this action, the caller is not interested at those")]
        private static IAdmExchangeMailParameters TryGetMailParameters (Adsi.IAdmObject targetObject)
        {
            // Retrieve the e-mail address(es).
            var emailParamsHolder = targetObject as IAdmExchangeMailParametersOps2;
            if (emailParamsHolder == null)
                return null;

            try
            {
                return emailParamsHolder.GetMailParameters (0);
            }
            catch (NotReadyException)
            {
                throw new DelayCommandException (AdsiStrings.ErrorMbxNotCreatedEmailWillBeSentLater,
                    TimeSpan.FromMinutes (1));
            }
            catch (NotExchangeRecipientException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Constants

        private const string currentVersion = "2.0";

        /// <summary>
        /// These XML names must match between WriteXml and ReadXmlSubElement or ReadXmlAttributes,
        /// or the values will not round-trip.
        /// </summary>
        private const string tagRecipients = "recipients";
        private const string tagSubject = "subject";
        private const string tagText = "text";

        private const string attrFormatAsHtml = "formatAsHtml";

        private const string xsdType = "SendMailNotificationAction";

        private static readonly XmlQualifiedName xsdTypeQualifiedName =
            new XmlQualifiedName (xsdType, XmlSerializationHelper.AdaxesNamespace);

        #endregion

        #region Fields

        /// <summary>
        /// Backing fields for the public properties; ResolveContainedValueReferences overwrites the
        /// three strings in place with their resolved values.
        /// </summary>
        private string recipients;
        private string subject;
        private string text;
        private bool formatAsHtml;
        #endregion
    }
}
