/*
 * An immutable wrapper holding either a result or an error. Each constructor sets exactly one of
 * the two properties and leaves the other null.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssResetSessionResponseDto
    {
        public object? Result { get; }
        public PssResetSessionErrorDto? Error { get; }

        public PssResetSessionResponseDto(object? result)
        {
            Result = result;
        }

        public PssResetSessionResponseDto(PssResetSessionErrorDto error)
        {
            Error = error;
        }
    }
}
