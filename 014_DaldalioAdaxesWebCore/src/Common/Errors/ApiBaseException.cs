/*
 * Root of the API error hierarchy. Each subclass names a short machine-readable code, and ToDto
 * packs that code with the exception message into an ErrorDto.
 */
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;

namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public abstract class ApiBaseException : Exception
{
    /// <summary>
    /// Protected, so outside code sees it only through the DTO.
    /// </summary>
    protected abstract string Code { get; }

    protected ApiBaseException()
    {
    }

    protected ApiBaseException(string message)
        : base(message)
    {
    }

    protected ApiBaseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected ApiBaseException(System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Virtual so a subclass can return a richer DTO, as InvalidRequestException does.
    /// </summary>
    public virtual ErrorDto ToDto()
    {
        return new ErrorDto
        {
            Message = Message,
            Code = Code
        };
    }
} // end of class ApiBaseException
