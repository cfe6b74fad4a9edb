using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Radio button list exposed through IRadioButtonList so presenters can work with it without
    /// the concrete Web Forms type.
    /// </summary>
    public class RadioButtonList : System.Web.UI.WebControls.RadioButtonList, IRadioButtonList
    {
        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(this.Context); }
        }

        Daldalio.Adaxes.Web.Common.Pages.IPage IControl.Page
        {
            get { return (Daldalio.Adaxes.Web.Common.Pages.IPage)this.Page; }
        }
    }
}
