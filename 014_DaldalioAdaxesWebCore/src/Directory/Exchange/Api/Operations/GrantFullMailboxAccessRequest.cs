using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AccessControl;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api.Operations
{
}
