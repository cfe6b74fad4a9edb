/*
 * Hidden field that adds an optional CSS class and keeps its value across postbacks while
 * invisible. It registers for control state on init. SaveControlState stores the value only when
 * it is non-empty and the control is hidden, because a hidden control is not rendered and so does
 * not post its value back; LoadControlState restores the value when one was saved. The IControl
 * members wrap the context and the page and forward events to the base control.
 */
using System;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
  /// <summary>
  /// A customized <see cref="System.Web.UI.WebControls.HiddenField"/> that enables to set CSS class and makes value saved to view state even if the control is not visible.
  /// </summary>
  public class HiddenField : System.Web.UI.WebControls.HiddenField, IHiddenField, IControl
  {
    #region IControl Members

    IHttpContext IControl.Context
    {
      get
      {
        return HttpContextImpl.GetCurrent(Context);
      }
    }

    IPage IControl.Page
    {
      get
      {
        return (IPage)Page;
      }
    }
    #endregion

    public string CssClass
    {
      get
      {
        // Stored in view state; an unset class reads as an empty string, which Render treats as no
        // class.
        object value = ViewState["CssClass"];
        if (value == null)
          return string.Empty;
        return (string)value;
      }
      set
      {
        ViewState["CssClass"] = value;
      }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Page.RegisterRequiresControlState(this);
    }

    protected override void Render(HtmlTextWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      // The attribute is added before base.Render so it lands on the input tag the base class
      // writes.
      if (!String.IsNullOrEmpty(CssClass))
        writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);

      base.Render(writer);
    }

    protected override void LoadControlState(object savedState)
    {
      if (savedState != null)
        Value = (string)savedState;
    }

    protected override object SaveControlState()
    {
      if (!String.IsNullOrEmpty(Value) && !Visible)
        return Value;
      return null;
    }

    #region IControl Members

    string IControl.ResolveUrl(string relativeUrl)
    {
      return ResolveUrl(relativeUrl);
    }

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
  }
}
