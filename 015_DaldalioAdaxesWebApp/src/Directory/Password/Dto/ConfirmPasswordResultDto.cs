/*
 * Result of a password confirmation: a result type plus untyped data that goes with it.
 */
using Daldalio.Adaxes.Adsi.ChangePassword;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Dto;

public class ConfirmPasswordResultDto {
    public ConfirmPasswordResultType Type { get; set; }
    public object Data { get; set; }
}
