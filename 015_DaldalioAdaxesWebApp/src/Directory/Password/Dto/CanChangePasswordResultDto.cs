/*
 * Result of a can-change-password check: a result type plus untyped data that goes with it.
 */
using Daldalio.Adaxes.Adsi.ChangePassword;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Dto;

public class CanChangePasswordResultDto {
    public CanChangePasswordResultType Type { get; set; }
    public object Data { get; set; }
}
