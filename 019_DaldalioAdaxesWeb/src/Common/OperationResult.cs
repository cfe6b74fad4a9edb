/*
 * Describes the outcome of an operation for display: a name, a result message, a result type, an
 * optional help link and a list of inner messages. The static factory methods build it from an
 * IAdmOperationInfo and, for failures, an exception. The operation's execution log becomes the
 * inner messages, and any error or warning among them turns a success into a warning. A
 * pending-approval COM error turns a failure into a pending result with a suspended text. Derived
 * classes can copy an existing result through the protected constructor.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    public class OperationResult
    {
        /// <summary>
        /// COM error code that CreateErrorOperationResult treats as an operation held for approval
        /// rather than as a failure.
        /// </summary>
        private const int ErrorPendingCode = unchecked((int)0x8000000A);

        private string operationName;
        private string resultMessage;
        private HelpArticleInfo helpArticle;
        private OperationResultType resultType;
        private MessageCollection innerMessages;
        /// <summary>
        /// Marks the message text as HTML that may be rendered as is; it is reset whenever
        /// ResultMessage is replaced.
        /// </summary>
        private bool resultMessageContainsSafeHtml;

        public OperationResult(string resultMessage, OperationResultType resultType)
            : this(null, resultMessage, resultType)
        {
        }

        public OperationResult(string operationName, string resultMessage, OperationResultType resultType)
            : this(operationName, resultMessage, resultType, new MessageCollection())
        {
        }

        /// <summary>
        /// Copies fields from an existing result; the inner message collection is shared by
        /// reference rather than cloned, and the HTML flag is not copied, so it starts false.
        /// </summary>
        protected OperationResult(OperationResult prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.operationName = prototype.OperationName;
            this.resultMessage = prototype.ResultMessage;
            this.resultType = prototype.ResultType;
            this.innerMessages = prototype.InnerMessages;
            this.helpArticle = prototype.HelpArticle;
        }

        /// <summary>
        /// All public construction ends here. The result message must be non-empty and the inner
        /// message list non-null, but the operation name may be null.
        /// </summary>
        private OperationResult(string operationName, string resultMessage, OperationResultType resultType, MessageCollection innerMessages)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(resultMessage, "resultMessage");
            if (innerMessages == null)
            {
                throw new ArgumentNullException("innerMessages");
            }

            this.operationName = operationName;
            this.resultMessage = resultMessage;
            this.resultType = resultType;
            this.innerMessages = innerMessages;
        }

        public MessageCollection InnerMessages
        {
            get { return this.innerMessages; }
        }

        public HelpArticleInfo HelpArticle
        {
            get { return this.helpArticle; }
            set { this.helpArticle = value; }
        }

        public string OperationName
        {
            get { return this.operationName; }
            set { this.operationName = value; }
        }

        public string ResultMessage
        {
            get { return this.resultMessage; }
            set
            {
                this.resultMessage = value;
                // Assigning new text clears the HTML flag, so a caller that wants HTML must set
                // ResultMessageContainsSafeHtml after setting ResultMessage.
                this.resultMessageContainsSafeHtml = false;
            }
        }

        public bool ResultMessageContainsSafeHtml
        {
            get { return this.resultMessageContainsSafeHtml; }
            set { this.resultMessageContainsSafeHtml = value; }
        }

        public OperationResultType ResultType
        {
            get { return this.resultType; }
            set { this.resultType = value; }
        }

        public static OperationResult CreateSuccessOperationResult(IAdmOperationInfo operationInfo)
        {
            return CreateSuccessOperationResult(null, operationInfo);
        }

        public static OperationResult CreateSuccessOperationResult(string operationName, IAdmOperationInfo operationInfo)
        {
            // An explicit name wins. Otherwise the name is taken from operationInfo, and with
            // neither the name stays null or empty.
            if (string.IsNullOrEmpty(operationName) && operationInfo != null)
            {
                operationName = OperationResult.ExtractOperationName(operationInfo);
            }

            MessageCollection innerMessages;
            if (operationInfo != null)
            {
                innerMessages = OperationResult.CreateMessagesFromExecutionLog(operationInfo.ExecutionLog);
            }
            else
            {
                innerMessages = new MessageCollection();
            }

            OperationResultType resultType;
            string resultMessage;
            // For example, a log with one warning entry gives a Warning result with the
            // succeeded-with-warnings text, while a clean or absent log gives Success.
            if (HasWarnings(innerMessages))
            {
                resultType = OperationResultType.Warning;
                resultMessage = Strings.OperationSucceedWithWarnings;
            }
            else
            {
                resultMessage = Strings.OperationSucceed;
                resultType = OperationResultType.Success;
            }
            return new OperationResult(operationName, resultMessage, resultType, innerMessages);
        }

        public static OperationResult CreateErrorOperationResult(Exception exception, IAdmOperationInfo operationInfo)
        {
            return CreateErrorOperationResult(null, exception, operationInfo);
        }

        public static OperationResult CreateErrorOperationResult(string operationName, Exception exception,
            IAdmOperationInfo operationInfo)
        {
            return CreateErrorOperationResult(operationName, exception, operationInfo, false);
        }

        public static OperationResult CreateErrorOperationResult(string operationName, Exception exception,
            IAdmOperationInfo operationInfo, bool treatAsWarning)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            MessageCollection innerMessages;
            if (operationInfo != null)
            {
                if (string.IsNullOrEmpty(operationName))
                {
                    operationName = OperationResult.ExtractOperationName(operationInfo);
                }

                innerMessages = CreateMessagesFromExecutionLog(operationInfo.ExecutionLog);
            }
            else
            {
                // Without an execution log, only the exception's direct inner exception is shown,
                // as an information message; deeper inner exceptions are not walked.
                innerMessages = new MessageCollection();
                if (exception.InnerException != null)
                {
                    innerMessages.Add(new Message(MessageType.Information, exception.InnerException.Message));
                }
            }

            COMException comEx = exception as COMException;
            // treatAsWarning only chooses between Warning and Error; a pending COM error below
            // overrides either with Pending and replaces the exception text.
            OperationResultType resultType = treatAsWarning ? OperationResultType.Warning : OperationResultType.Error;
            string message = exception.Message;

            if (comEx != null && comEx.ErrorCode == ErrorPendingCode)
            {
                resultType = OperationResultType.Pending;
                message = HasWarnings(innerMessages) ? Strings.OperationSuspendedWithWarnings : Strings.OperationSuspended;
            }

            return new OperationResult(operationName, message, resultType, innerMessages);
        }

        private static bool HasWarnings(MessageCollection messages)
        {
            // Errors count as well as warnings, so a success whose log holds an error entry is
            // reported as Warning.
            var errorMessagesCount = messages.CalculateMessageCount(MessageType.Error);
            var warningMessagesCount = messages.CalculateMessageCount(MessageType.Warning);
            return errorMessagesCount > 0 || warningMessagesCount > 0;
        }

        private static string ExtractOperationName(IAdmOperationInfo operationInfo)
        {
            // Prefers the full name of the affected object. Any failure along the way, including
            // an invalid cast to IAdmOperationInfo2, falls back to the plain operation name.
            try
            {
                var operationInfo2 = (IAdmOperationInfo2)operationInfo;
                operationInfo2.PingIAdmOperationInfo2();
                AdsPath path = new AdsPath(operationInfo2.AffectedObjectAdsPath);
                return AdsiHelper.GetObjectFullName(path);
            }
            catch (Exception)
            {
                return operationInfo.OperationName;
            }
        }

        private static MessageCollection CreateMessagesFromExecutionLog(IAdmExecutionLogEntryCollection executionLog)
        {
            MessageCollection messages = new MessageCollection();

            // A log of exactly one error entry yields no inner messages, so the result shows only
            // its own message. Any other log, including an empty one, is converted entry by entry,
            // and each Message carries its sub-entries recursively.
            if (executionLog.Count == 1 && executionLog[0].Type == MessageType.Error)
            {
                return messages;
            }

            foreach (IAdmExecutionLogEntry entry in executionLog)
            {
                messages.Add(new Message(entry));
            }
            return messages;
        }
    }
}
