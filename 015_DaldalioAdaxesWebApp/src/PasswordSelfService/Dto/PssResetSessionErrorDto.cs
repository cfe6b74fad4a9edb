/*
 * An error code paired with a free-form data object.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssResetSessionErrorDto
    {
        public PssResetSessionErrorCode Code { get; set; }
        public object Data { get; set; } = default!;
    }
}
