using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Common;

/// <summary>Specifies that a size limit has been exceeded while retrieving directory objects.</summary>
public class SizeLimitExceededException : Exception
{
    /// <summary>
    /// With no message given, the localized size-limit text is used.
    /// </summary>
    public SizeLimitExceededException() : this(Strings.ErrorSizeLimitExceeded)
    {
    }

    public SizeLimitExceededException(string? message) : base(message)
    {
    }

    public SizeLimitExceededException(string? message, Exception? innerException) : base(message, innerException)
    {
    }
}
