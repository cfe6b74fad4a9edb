#region Using directives

using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// The exception that is thrown when it is tried to execute some Exchange-related operation on
/// an object that is not an Exchange recipient.
/// </summary>
public class NotExchangeRecipientException : DirectoryComException
{
    /// <summary>
    /// Win32 error 8245 is the HRESULT source carried by this exception.
    /// </summary>
    private const int ErrorDSUnwillingToPerform = 8245;

    /// <summary>
    /// Initializes a new instance of the <see cref="NotExchangeRecipientException" /> class.
    /// </summary>
    public NotExchangeRecipientException()
        : this(AdsiStrings.ErrorRecipientNeitherMailboxNorEmail)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotExchangeRecipientException" /> class with a specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public NotExchangeRecipientException(string message)
        : base(message, ComHresult.FromWin32(ErrorDSUnwillingToPerform))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotExchangeRecipientException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="inner">The exception that is the cause of the current exception, or a null reference (<see langword="Nothing"/> in Visual Basic) if no inner exception is specified.</param>
    public NotExchangeRecipientException(string message, Exception inner)
        : base(message, ComHresult.FromWin32(ErrorDSUnwillingToPerform), inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotExchangeRecipientException"/> class with serialized data.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
    protected NotExchangeRecipientException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Creates and returns a new exception based on the current one with the specified inner exception.
    /// </summary>
    /// <param name="innerException">The inner exception to be included in the new one. If <see langword="null"/>,
    /// no inner exception is included.</param>
    /// <returns>A new exception object based on the current one.</returns>
    public override Exception Clone(Exception innerException)
    {
        // Keeps the message and replaces only the inner exception.
        return new NotExchangeRecipientException(this.Message, innerException);
    }
}
