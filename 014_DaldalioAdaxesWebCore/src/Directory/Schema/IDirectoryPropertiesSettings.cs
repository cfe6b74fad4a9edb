using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory.Office365.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Office365.Dto.Licenses;
using Daldalio.Adaxes.Web.Core.Directory.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Sip.Dto.Settings;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
}
