/*
 * Defines a pipeline action that enrolls a user in password self-service with a policy and
 * question-answer pairs, or disenrolls the user when no enrollment info is set. The single
 * enrollmentInfo field decides the operation type name, which IAdmPasswordSelfServiceOps method
 * ExecuteAction calls, and the wording of the description. For the description, the policy GUID is
 * resolved to a name by binding the policy object. The result is cached per GUID, and the GUID
 * itself is shown if binding fails. Enrollment info is serialized as a child element with one
 * element per question and answer, written after the base content and read back in
 * ReadXmlSubElement.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.PasswordSelfService;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    [System.Runtime.InteropServices.ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class SetPasswordSelfServiceEnrollmentInfoAction : ActionBase, IAdmSetPasswordSelfServiceEnrollmentInfoAction
    {
        private const string currentVersion = "1.0";
        private const string xsdType = "SetPasswordSelfServiceEnrollmentInfoAction";

        private const string attrPolicyGuid = "policyGuid";
        private const string tagEnrollmentInfo = "enrollmentInfo";
        private const string tagQuestionWithAnswer = "questionWithAnswer";
        private const string tagQuestion = "question";
        private const string tagAnswer = "answer";

        /// <summary>
        /// Built once and shared by GetSchema and XsdTypeQualifiedName, so both report the same
        /// type.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName =
            new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);

        /// <summary>
        /// Null means disenroll; a non-null value means enroll with its policy and answers.
        /// </summary>
        private IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfo;

        /// <summary>
        /// Holds the last resolved policy GUID and name; it is replaced whenever the GUID in
        /// enrollmentInfo changes.
        /// </summary>
        private CachedPolicyNameInfo cachedPolicyNameInfo;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SetPasswordSelfServiceEnrollmentInfoAction()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetPasswordSelfServiceEnrollmentInfoAction"/> class.
        /// </summary>
        /// 
        /// <param name="clientContext">The client execution context.</param>
        /// 
        /// <param name="pipelined">A flag indicating whether the action can be used as part of a 
        /// command pipeline.</param>
        public SetPasswordSelfServiceEnrollmentInfoAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        { }

        /// <summary>
        /// Setting this also switches the operation between enroll and disenroll, since
        /// GetOperationTypeName reads the same field.
        /// </summary>
        public IAdmPasswordSelfServiceEnrollmentInfo EnrollmentInfo
        {
            get { return enrollmentInfo; }
            set { enrollmentInfo = value; }
        }

        /// <inheritdoc />
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Base content is written first and the enrollmentInfo element after it; with null
            // info the element is omitted, which reads back as disenroll.
            base.WriteXml(writer);

            if (enrollmentInfo != null)
            {
                writer.WriteStartElement(tagEnrollmentInfo, XmlSerializationHelper.AdaxesNamespace);

                // An empty GUID writes no attribute, and the XmlReader indexer returns null for a
                // missing attribute, so an empty GUID comes back as null.
                if (!string.IsNullOrEmpty(enrollmentInfo.PolicyGuid))
                {
                    writer.WriteAttributeString(
                        attrPolicyGuid,
                        enrollmentInfo.PolicyGuid);
                }

                if (enrollmentInfo.QuestionsWithAnswers != null)
                {
                    // Each pair becomes a questionWithAnswer element with question and then answer
                    // children, the fixed order ReadXmlSubElement expects.
                    for (int i = 0; i < enrollmentInfo.QuestionsWithAnswers.Length; i++)
                    {
                        IAdmPasswordSelfServiceQuestionWithAnswer qna =
                            enrollmentInfo.QuestionsWithAnswers[i];

                        writer.WriteStartElement(tagQuestionWithAnswer, XmlSerializationHelper.AdaxesNamespace);

                        writer.WriteElementString(tagQuestion, XmlSerializationHelper.AdaxesNamespace, qna.Question);
                        writer.WriteElementString(tagAnswer, XmlSerializationHelper.AdaxesNamespace, qna.Answer);

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
            }
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }

        /// <summary>
        /// Returns true when the current element was consumed here or by the base, and false to let
        /// the caller handle it; the base gets the first chance.
        /// </summary>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagEnrollmentInfo, XmlSerializationHelper.AdaxesNamespace))
            {
                // A fresh object replaces any existing info, so an enrollmentInfo element yields
                // enroll even when it has no pairs.
                enrollmentInfo = new AdmPasswordSelfServiceEnrollmentInfo();
                enrollmentInfo.PolicyGuid = reader[attrPolicyGuid];

                // Captured before reading, because IsEmptyElement describes only the current start
                // tag.
                bool isEmptyEnrollmentInfo = reader.IsEmptyElement;

                // read the start tag of the Enrollment Info element; an empty element is its own
                // last node, so the reader stays on it
                if (!isEmptyEnrollmentInfo)
                {
                    reader.ReadStartElement();
                    reader.MoveToContent();
                }

                // Example: for an enrollmentInfo element holding one questionWithAnswer with
                // question Q1 and answer A1, the loop runs once and QuestionsWithAnswers gets the
                // single pair (Q1, A1); an empty enrollmentInfo element skips the loop and gets an
                // empty array.
                List<AdmPasswordSelfServiceQuestionWithAnswer> questions =
                    new List<AdmPasswordSelfServiceQuestionWithAnswer>();

                // The loop stops at the first node that is not a questionWithAnswer start tag in
                // the Adaxes namespace, such as the closing enrollmentInfo tag, which this method
                // does not consume.
                while (!isEmptyEnrollmentInfo &&
                    reader.LocalName == tagQuestionWithAnswer &&
                    reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace &&
                    reader.NodeType == XmlNodeType.Element)
                {
                    AdmPasswordSelfServiceQuestionWithAnswer qna =
                        new AdmPasswordSelfServiceQuestionWithAnswer();

                    // read the start tag of the Question With Answer element
                    reader.ReadStartElement();
                    reader.MoveToContent();

                    // ReadElementString requires the question element here and the answer element
                    // next; any other name or order raises an XmlException.
                    qna.Question = reader.ReadElementString(tagQuestion, XmlSerializationHelper.AdaxesNamespace);

                    reader.MoveToContent();

                    qna.Answer = reader.ReadElementString(tagAnswer, XmlSerializationHelper.AdaxesNamespace);

                    questions.Add(qna);

                    // Skips whitespace so that ReadEndElement lands on the questionWithAnswer end
                    // tag.
                    reader.MoveToContent();

                    // read the end tag of the Question With Answer element
                    reader.ReadEndElement();
                }

                enrollmentInfo.QuestionsWithAnswers = questions.ToArray();

                return true;
            }

            return false;
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        public override bool IsOperationOfType(
            IAdmTop targetObjectArg,
            string typeArg)
        {
            // The expected name depends on the current enrollmentInfo, so one action matches
            // either enroll or disenroll, never both.
            string typeName = GetOperationTypeName();
            return StringComparer.OrdinalIgnoreCase.Equals(typeArg, typeName);

        }

        protected override void BuildOperationTypes(
            IAdmTop targetObject,
            IList<string> operationTypes)
        {
            // Unlike the other overrides, a null target is accepted here because the type name
            // does not depend on it.
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            string typeName = GetOperationTypeName();
            operationTypes.Add(typeName);
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            CheckTargetObject(targetObject, true);

            IAdmPasswordSelfServiceOps ops = targetObject as IAdmPasswordSelfServiceOps;

            if (ops == null)
            {
                throw new InvalidCastException(
                    string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorObjectNotImplementInterfaceTemplate,
                        typeof(IAdmPasswordSelfServiceOps).FullName));
            }

            // Null info disenrolls; otherwise the whole info object is handed to EnrollUser.
            if (enrollmentInfo == null)
            {
                ops.DisenrollUser();
            }
            else
            {
                ops.EnrollUser(enrollmentInfo);
            }

            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string primaryItemText;

            // Enroll text names the policy and is phrased either for the user's own account or
            // with the target's display name; disenroll text names only the target.
            if (enrollmentInfo != null)
            {
                string policyNameFormatted = context.Formatter.EncloseObjectName(
                    GetPolicyName());

                if (context.IsTargetObjectOwnAccount)
                {
                    primaryItemText = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.EnrollOwnCapitalizedTemplate,
                        policyNameFormatted);
                }
                else
                {
                    primaryItemText = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.EnrollPresentSpecificCapitalizedTemplate,
                        context.GetTargetObjectDisplayName(),
                        policyNameFormatted);
                }
            }
            else
            {
                primaryItemText = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.DisenrollPresentCapitalizedTemplate,
                    context.GetTargetObjectDisplayName());
            }

            context.ResultBuilder.SetPrimaryItem(primaryItemText, null);
        }

        private string GetOperationTypeName()
        {
            if (enrollmentInfo == null)
            {
                return "pwd self-service disenroll";
            }
            else
            {
                return "pwd self-service enroll";
            }
        }

        /// <summary>
        /// Returns the not-available text when there is no info or no GUID, and otherwise the
        /// cached or freshly resolved name. Example: two calls with the same GUID bind the policy
        /// once; after PolicyGuid changes, the ordinal comparison fails and the name is resolved
        /// again.
        /// </summary>
        private string GetPolicyName()
        {
            if (enrollmentInfo == null)
            {
                return Strings.NotAvailable;
            }

            if (string.IsNullOrEmpty(enrollmentInfo.PolicyGuid))
            {
                return Strings.NotAvailable;
            }

            // check if cached value should be re-queried
            if (cachedPolicyNameInfo == null ||
                !StringComparer.Ordinal.Equals(cachedPolicyNameInfo.PolicyGuid, enrollmentInfo.PolicyGuid))
            {
                cachedPolicyNameInfo =
                    CreatePolicyNameInfo(enrollmentInfo.PolicyGuid);
            }

            return cachedPolicyNameInfo.PolicyName;
        }

        /// <summary>
        /// Binds the policy object by GUID on the backend server and reads its name. Any failure,
        /// including a string that Guid cannot parse, is caught and the GUID string is used as the
        /// name, so the description still renders.
        /// </summary>
        private static CachedPolicyNameInfo CreatePolicyNameInfo(string policyGuidStr)
        {
            try
            {
                AdsPath policyPath = new AdsPath(
                    "Adaxes",
                    Backend.BackendInfo.Instance.Server,
                    new Guid(policyGuidStr));

                IADs policy = (IADs)AdmObjectBinder.BindToObject(
                    policyPath,
                    null,
                    false,
                    null);

                string policyName = ObjectNameHelper.GetObjectName(policy);

                return new CachedPolicyNameInfo(
                    policyGuidStr,
                    policyName);
            }
            catch (Exception)
            {
                // do not fail - worst case, display GUID
                return new CachedPolicyNameInfo(
                    policyGuidStr,
                    policyGuidStr);
            }
        }

        /// <summary>
        /// Immutable pair linking a policy GUID string to its resolved name.
        /// </summary>
        private class CachedPolicyNameInfo
        {
            private readonly string policyGuid;
            private readonly string policyName;

            public CachedPolicyNameInfo(
                string policyGuid,
                string policyName)
            {
                this.policyGuid = policyGuid;
                this.policyName = policyName;
            }

            public string PolicyGuid
            {
                get { return policyGuid; }
            }

            public string PolicyName
            {
                get { return policyName; }
            }
        }
    }
}
