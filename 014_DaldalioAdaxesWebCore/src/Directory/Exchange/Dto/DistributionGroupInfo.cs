namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
}
