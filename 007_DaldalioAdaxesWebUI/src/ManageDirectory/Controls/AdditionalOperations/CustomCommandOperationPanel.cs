using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// The <see cref="AdditionalOperationPanel"/> implementation responsible for displaying
	/// a block representing the specified custom command.
	/// </summary>
	public class CustomCommandOperationPanel : LinkButtonOperationPanel, ICustomCommandOperationPanel
	{
		private CustomCommandInfo customCommandInfo;

		/// <summary>
		/// The presenter type is passed rather than an instance; the base class is left to create
		/// it.
		/// </summary>
		public CustomCommandOperationPanel() :
			base(typeof(CustomCommandOperationPanelPresenter))
		{
		}

		/// <summary>
		/// Gets or sets information about the custom command that will be represented
		/// by <see cref="CustomCommandOperationPanel"/> instance.
		/// </summary>
		public CustomCommandInfo CustomCommandInfo
		{
			get { return customCommandInfo; }
			set { customCommandInfo = value; }
		}

		/// <summary>
		/// These explicit implementations forward the interface events to the ASP.NET control
		/// events, so a presenter can subscribe through the interface alone.
		/// </summary>
		event EventHandler IControl.Init
		{
			add { Init += value; }
			remove { Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}
	}
}
