using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AccessControl;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api.Operations
{
}
