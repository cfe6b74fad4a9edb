using System;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Represents a message.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// COM error code that marks an operation as pending rather than failed; OperationResult
        /// checks the same value.
        /// </summary>
        private const int ErrorPendingCode = unchecked((int)0x8000000A);

        private MessageType messageType;
        private string text;
        private string source;
        private HelpArticleInfo helpArticle;
        private MessageCollection innerMessages;

        /// <summary>
        /// Creates a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <remarks>
        /// The <see cref="HelpArticle"/> and <see cref="Source"/> properties are set to <c>null</c>.
        /// </remarks>
        /// <param name="messageType">One of the <see cref="MessageType"/> enumeration values.</param>
        /// <param name="text">The message text.</param>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="text"/> is <see cref="string.Empty"/>.</exception>
        public Message(MessageType messageType, string text)
            : this(messageType, text, null, null)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="messageType">One of the <see cref="MessageType"/> enumeration values.</param>
        /// <param name="text">The message text.</param>
        /// <param name="source">The source of the message.</param>
        /// <param name="helpArticle">Help article information.</param>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="text"/> is <see cref="string.Empty"/>.</exception>
        public Message(MessageType messageType, string text, string source, HelpArticleInfo helpArticle)
        {
            // Text must be non-empty; only this constructor enforces it, while the exception and
            // log-entry constructors copy text as given.
            ExceptionHelper.ThrowIfNullOrEmpty(text, "text");



            this.messageType = messageType;
            this.text = text;
            this.source = source;
            this.helpArticle = helpArticle;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="exception">The exception to wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="exception"/> is <c>null</c>.</exception>
        public Message(Exception exception)
            : this(exception, null)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="exception">The exception to wrap.</param>
        /// <param name="helpArticle">Help article information.</param>
        /// <exception cref="ArgumentNullException"><paramref name="exception"/> is <c>null</c>.</exception>
        public Message(Exception exception, HelpArticleInfo helpArticle)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // A pending COM error is shown as an instruction instead of an error, because the
            // operation is waiting rather than failed.
            var comEx = exception as System.Runtime.InteropServices.COMException;
            if (comEx != null && comEx.ErrorCode == ErrorPendingCode)
            {
                this.messageType = MessageType.ApprovalRequired;
            }
            else
            {
                this.messageType = MessageType.Error;
            }

            this.text = exception.Message;
            // Only the direct inner exception is taken here, but the recursive constructor call
            // wraps its own inner exception in turn, so the whole chain becomes nested messages.
            if (exception.InnerException != null)
            {
                this.InnerMessages.Add(new Message(exception.InnerException));
            }

            this.helpArticle = helpArticle;
        }
        
        /// <summary>
        /// Creates a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="logEntry">The <see cref="IAdmExecutionLogEntry"/> instance to wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="logEntry"/> is <c>null</c>.</exception>
        public Message(IAdmExecutionLogEntry logEntry)
              : this(logEntry, null)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="logEntry">The <see cref="IAdmExecutionLogEntry"/> instance to wrap.</param>
        /// <param name="helpArticle">Help article information.</param>
        /// <exception cref="ArgumentNullException"><paramref name="logEntry"/> is <c>null</c>.</exception>
        public Message(IAdmExecutionLogEntry logEntry, HelpArticleInfo helpArticle)
        {
            if (logEntry == null)
            {
                throw new ArgumentNullException("logEntry");
            }

            this.messageType = logEntry.Type;
            this.text = logEntry.Message;
            this.source = logEntry.Source;
            // Sub-entries become nested messages recursively, keeping the log tree's shape; nested
            // messages get no help article.
            foreach (IAdmExecutionLogEntry subEntry in logEntry.SubEntries)
            {
                this.InnerMessages.Add(new Message(subEntry));
            }

            this.helpArticle = helpArticle;
        }

        /// <summary>
        /// Gets the collection of inner messages.
        /// </summary>
        public MessageCollection InnerMessages
        {
            // Created on first access, so a message without children never allocates a collection,
            // and callers never see null.
            get
            {
                if (this.innerMessages == null)
                {
                    this.innerMessages = new MessageCollection();
                }

                return this.innerMessages;
            }
        }

        /// <summary>
        /// Gets or sets the help article information
        /// </summary>
        public HelpArticleInfo HelpArticle
        {
            get { return this.helpArticle; }
            protected set { this.helpArticle = value; }
        }

        /// <summary>
        /// Gets or sets the source of the message.
        /// </summary>
        public string Source
        {
            get { return this.source; }
            protected set { this.source = value; }
        }

        /// <summary>
        /// Gets or sets the text of the message.
        /// </summary>
        public string Text
        {
            get { return this.text; }
            protected set { this.text = value; }
        }

        /// <summary>
        /// Gets or sets the message type.
        /// </summary>
        public MessageType MessageType
        {
            get { return this.messageType; }
            protected set { this.messageType = value; }
        }
    }
}
