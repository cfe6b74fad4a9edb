/*
 * Base class for entries in a directory object's additional operations panel. On init it asks the
 * subclass for a presenter and registers control state if that presenter requires it. All control
 * state is then handed to the presenter. PopulateContentCell lets the subclass build the main
 * control inside the content cell, and that control is exposed both as a Control and as IControl.
 * On pre-render the CSS class is rebuilt from the base classes plus the panel's own class.
 */
using System;
using System.Web;
using System.Text;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	#region AdditionalOperationPanel
	/// <summary>
	/// Layout and rendering support for Additional Operations of the directory object
	/// being managed. Extends OperationPanel class to unify its representation with other operation panels.
	/// </summary>
	public abstract class AdditionalOperationPanel : Common.Controls.OperationPanel, IAdditionalOperationPanel
	{
		#region Control settings members

		public const string AdditionalOperationLinkCssClass = "addOpLink";
		private const string defaultCssClass = "addOpPnl";

		#endregion Control settings members


		#region AdditionalOperationPanel members

		#region Protected abstraсt members

		protected abstract IPresenter CreatePresenter();
		protected abstract Control CreateMainControl(Control parentControl);

		#endregion Protected abstraсt members


		#region IAdditionalOperationPanel members

		/// <summary>
		/// Provides access to the presenter
		/// </summary>
		public IPresenter Presenter
		{
			get { return presenter; }
		}
		private IPresenter presenter;

		/// <summary>
		/// Main control indentifier for deriving classes
		/// </summary>
		protected Control MainControl
		{
			// EnsureChildControls lets child creation run first, since mainControl is assigned
			// only in PopulateContentCell and is null before that.
			get
			{
				EnsureChildControls();
				return mainControl;
			}
		}
		private Control mainControl;

		Daldalio.Adaxes.Web.Common.Controls.IControl IAdditionalOperationPanel.MainControl
		{
			// The cast throws InvalidCastException if the subclass's main control does not
			// implement IControl.
			get { return (Daldalio.Adaxes.Web.Common.Controls.IControl)MainControl; }
		}

		public BoundDirectoryObjectInfo TargetObject
		{
			get { return targetObject; }
			set { targetObject = value; }
		}
		private BoundDirectoryObjectInfo targetObject;


		/// <summary>
		/// Throws InvalidCastException if CreatePresenter returned another presenter type, and
		/// fails on null before OnInit has set the presenter.
		/// </summary>
		public void AddRequiredProperties(HashSet<string> requiredProperties)
		{
		    ((AdditionalOperationPanelPresenter) Presenter).AddRequiredProperties(requiredProperties);
		}

		#endregion IAdditionalOperationPanel members


		#region Protected methods

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		#endregion Protected methods

		#endregion AdditionalOperationPanel members


		#region Control members

		/// <summary>
		/// The presenter must exist before RequiredControlState is read. Without the registration,
		/// ASP.NET never calls LoadControlState or SaveControlState below.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			presenter = CreatePresenter();
			base.OnInit(e);

			if (Presenter.RequiredControlState)
			{
				Page.RegisterRequiresControlState(this);
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The class string is built from scratch each time, so it replaces any CssClass
			// assigned earlier rather than adding to it.
			StringBuilder cssClassBuilder = new StringBuilder();
			BuildCssClass(cssClassBuilder);
			CssClass = cssClassBuilder.ToString();
		}

		protected override void LoadControlState(Object savedState)
		{
			Presenter.LoadControlState(savedState);
		}

		protected override Object SaveControlState()
		{
			return Presenter.SaveControlState();
		}

		protected override void PopulateContentCell()
		{
			mainControl = CreateMainControl(ContentCell);
		}

		#endregion Control members
	}
	#endregion AdditionalOperationPanel
}
