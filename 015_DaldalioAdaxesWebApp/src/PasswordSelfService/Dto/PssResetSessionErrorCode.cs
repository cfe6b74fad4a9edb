namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
}
