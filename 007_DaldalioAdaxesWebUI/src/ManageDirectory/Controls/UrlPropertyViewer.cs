using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
}
