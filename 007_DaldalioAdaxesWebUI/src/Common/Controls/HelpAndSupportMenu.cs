/*
 * View panel holding a help link, a separator literal and a support link, which its presenter
 * reaches through explicit interface members. Each accessor calls EnsureChildControls first, so
 * the presenter can use the controls before normal child-control creation. The controls are
 * created in a fixed order: help, separator, support. The panel adds its own CSS class after the
 * base classes and forwards the IControl events to the base control events.
 */
using System;
using System.Text;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
  public class HelpAndSupportMenu : ViewPanel, INamingContainer, HelpAndSupportMenuPresenter._IHelpAndSupportMenu, IControl
  {
    protected const string SeparatorText = "&nbsp|&nbsp;";
    private const string defaultCssClass = "helpSupportMenu";

    private HyperLink helpLink;
    private Literal helpSupportLinksSeparator;
    private HyperLink supportLink;


    IHyperLink HelpAndSupportMenuPresenter._IHelpAndSupportMenu.HelpLink
    {
      get
      {
        return HelpLink;
      }
    }

    ILiteral HelpAndSupportMenuPresenter._IHelpAndSupportMenu.HelpSupportLinksSeparator
    {
      get
      {
        return HelpSupportLinksSeparator;
      }
    }

    IHyperLink HelpAndSupportMenuPresenter._IHelpAndSupportMenu.SupportLink
    {
      get
      {
        return SupportLink;
      }
    }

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


    protected override void CreateChildControls()
    {
      helpLink = new HyperLink();
      Controls.Add(helpLink);

      helpSupportLinksSeparator = new Literal { Text = SeparatorText };
      Controls.Add(helpSupportLinksSeparator);

      supportLink = new HyperLink();
      Controls.Add(supportLink);
    }

    /// <summary>
    /// Requires a builder, and keeps the base classes ahead of the menu's own class.
    /// </summary>
    protected override void BuildCssClass(StringBuilder cssClassBuilder)
    {
      if (cssClassBuilder == null)
        throw new ArgumentNullException("cssClassBuilder");

      base.BuildCssClass(cssClassBuilder);

      HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
    }

    /// <summary>
    /// The presenter gets this control as its view; ViewPanel calls this during OnInit.
    /// </summary>
    protected override IPresenter CreatePresenter()
    {
      return new HelpAndSupportMenuPresenter(this);
    }


    /// <summary>
    /// Private accessors behind the explicit interface members; without EnsureChildControls the
    /// fields would be null until CreateChildControls runs.
    /// </summary>
    private IHyperLink HelpLink
    {
      get
      {
        EnsureChildControls();
        return helpLink;
      }
    }

    private ILiteral HelpSupportLinksSeparator
    {
      get
      {
        EnsureChildControls();
        return helpSupportLinksSeparator;
      }
    }

    private IHyperLink SupportLink
    {
      get
      {
        EnsureChildControls();
        return supportLink;
      }
    }
  }
}
