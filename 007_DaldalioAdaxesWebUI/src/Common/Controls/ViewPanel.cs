/*
 * Base panel for views driven by a presenter. Each subclass supplies the presenter, which is
 * created in OnInit and then owns the control state. The IControl events forward to the base
 * control events.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
  public abstract class ViewPanel : Panel, IView2
  {
    #region Fields

    private IPresenter presenter;
    #endregion

    #region IControl Members

    event EventHandler IControl.Init
    {
      add
      {
        base.Init += value;
      }
      remove
      {
        base.Init -= value;
      }
    }

    event EventHandler IControl.Load
    {
      add
      {
        base.Load += value;
      }
      remove
      {
        base.Load -= value;
      }
    }

    event EventHandler IControl.PreRender
    {
      add
      {
        base.PreRender += value;
      }
      remove
      {
        base.PreRender -= value;
      }
    }
    #endregion

    protected abstract IPresenter CreatePresenter();
    
    #region IView Members

    public IPresenter Presenter
    {
      get
      {
        return presenter;
      }
    }

    protected override void OnInit(EventArgs e)
    {
      // Created before base.OnInit so Init handlers can already reach the presenter; Presenter is
      // null before this point.
      presenter = CreatePresenter();
      base.OnInit(e);

      // Control state is registered only when the presenter asks for it, and its loading and
      // saving are passed wholly to the presenter.
      if (Presenter.RequiredControlState)
        Page.RegisterRequiresControlState(this);
    }

    protected override void LoadControlState(object savedState)
    {
      Presenter.LoadControlState(savedState);
    }

    protected override object SaveControlState()
    {
      return Presenter.SaveControlState();
    }
    #endregion
  }
}
