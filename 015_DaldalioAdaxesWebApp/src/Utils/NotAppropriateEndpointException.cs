namespace Daldalio.Adaxes.Web.App.Utils;

/// <summary>
/// Represents errors that occur when endpoint does not suit request.
/// </summary>
public class NotAppropriateEndpointException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NotAppropriateEndpointException"/> class.
    /// </summary>
    public NotAppropriateEndpointException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotAppropriateEndpointException"/> class with a specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public NotAppropriateEndpointException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotAppropriateEndpointException"/> class
    /// with a specified error message and a reference to the inner exception that
    /// is the cause of this exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception, or <see langword="null"/>.</param>
    public NotAppropriateEndpointException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
