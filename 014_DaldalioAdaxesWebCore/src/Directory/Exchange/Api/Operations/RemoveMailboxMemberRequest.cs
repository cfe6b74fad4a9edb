using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api.Operations
{
}
