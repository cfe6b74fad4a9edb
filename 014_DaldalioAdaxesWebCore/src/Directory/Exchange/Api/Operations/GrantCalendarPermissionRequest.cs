using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api.Operations
{
}
