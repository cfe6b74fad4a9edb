using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// The exception that is thrown when it is tried to perform an Exchange management-related operation
/// that is unsupported under current settings of Adaxes.
/// </summary>
internal class PowerlessExchangeApiException : DirectoryComException
{
    /// <summary>
    /// Win32 error 8245 is the HRESULT source carried by this exception.
    /// </summary>
    private const int ErrorDSUnwillingToPerform = 8245;

    /// <summary>
    /// Initializes a new instance of the <see cref="PowerlessExchangeApiException" /> class.
    /// </summary>
    public PowerlessExchangeApiException()
        : this(message: null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PowerlessExchangeApiException" /> class with a specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public PowerlessExchangeApiException(string? message)
        : this(message, inner: null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PowerlessExchangeApiException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="inner">The exception that is the cause of the current exception, or a null reference (<see langword="Nothing"/> in Visual Basic) if no inner exception is specified.</param>
    public PowerlessExchangeApiException(string? message, Exception? inner)
        : base(message, ComHresult.FromWin32(ErrorDSUnwillingToPerform), inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PowerlessExchangeApiException" /> class with serialized data.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
    protected PowerlessExchangeApiException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Creates and returns a new exception based on the current one with the specified inner exception.
    /// </summary>
    /// <param name="innerException">The inner exception to be included in the new one. If <see langword="null"/>,
    /// no inner exception is included.</param>
    /// <returns>A new exception object based on the current one.</returns>
    public override Exception Clone(Exception? innerException)
    {
        // Keeps the message and replaces only the inner exception; null is passed through as is.
        return new PowerlessExchangeApiException(this.Message, innerException);
    }
}
