/*
 * Hosts one Exchange task form on a single page and swaps the form in according to which Load
 * method runs. The constructor builds a presenter and passes it the page. Each Load method loads
 * an .ascx user control, places it in CtrlContainer through SetMainControl, and sets the
 * navigation panel title. The loaded control becomes the page's MainControl, and
 * SetOperationResults forwards results to it. A Load method must therefore run before results are
 * set, because mainControl stays null until then. The IControl events are forwarded to the page's
 * own Init, Load and PreRender events.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Principal;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.Utils;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

using ManageDirectoryStrings = global::Resources.ManageDirectoryStrings;

namespace Daldalio.Adaxes.Web.UI
{
	public class ExchangeTasks : MultipleDirectoryObjectPage, ExchangeTasksPagePresenter._IExchangeTasksPage
	{
		/// <summary>
		/// Created once per page instance in the constructor and exposed through the internal
		/// Presenter property.
		/// </summary>
		private ExchangeTasksPagePresenter presenter;
		/// <summary>
		/// Assigned only by SetMainControl and replaced whenever another Load method runs.
		/// </summary>
		private IMultipleDirectoryObjectControl mainControl;

		protected SimpleNavigationPanel NavPanel;
		protected CrossPageDataPinger Pinger;
		protected Panel CtrlContainer;

		public ExchangeTasks()
		{
			// The page hands itself to the presenter, so the presenter works with it through the
			// page interface.
			presenter = new ExchangeTasksPagePresenter(this);
		}

		#region event handlers

		/// <summary>
		/// Explicit interface implementations: handlers added through IControl subscribe to the
		/// page's real lifecycle events, so interface users see the same Init, Load and PreRender
		/// the page raises.
		/// </summary>
		event EventHandler IControl.Init
		{
			add { Init += value; }
			remove { Init -= value; }
		}//event Init


		event EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}//event Load


		event EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}//event PreRender

		#endregion event handlers

		public void LoadCreateMailboxControl()
		{
			// Throws InvalidCastException if the loaded control does not derive from
			// ExchangeTaskFormViewBaseControl. SetMainControl then also needs it to implement
			// IMultipleDirectoryObjectControl.
			SetMainControl((ExchangeTaskFormViewBaseControl)LoadControl(
				"~/ManageDirectory/UserControls/ExchangeMailboxCreator.ascx"));
			NavPanel.Name = ManageDirectoryStrings.CreateMailbox;
		}

		public void LoadMailEnableControl()
		{
			ExchangeMailEnableControl controlToLoad 
                = (ExchangeMailEnableControl)LoadControl(
				"~/ManageDirectory/UserControls/ExchangeMailEnableControl.ascx");
			// This user variant shows the e-mail address editor. LoadGroupMailEnableControl loads
			// the same .ascx with the editor hidden, and both set the same title.
			controlToLoad.EmailAddressEditorVisible = true;
			SetMainControl(controlToLoad);
			NavPanel.Name = ManageDirectoryStrings.EstablishEmailAddress;
		}

		public void LoadGroupMailEnableControl()
		{
			ExchangeMailEnableControl controlToLoad 
                = (ExchangeMailEnableControl)LoadControl(
				"~/ManageDirectory/UserControls/ExchangeMailEnableControl.ascx");
			controlToLoad.EmailAddressEditorVisible = false;
			SetMainControl(controlToLoad);
			NavPanel.Name = ManageDirectoryStrings.EstablishEmailAddress;
		}

		public void LoadMoveMailboxControl()
		{
			ExchangeMoveMailboxControl controlToLoad 
                = (ExchangeMoveMailboxControl)LoadControl(
				"~/ManageDirectory/UserControls/ExchangeMoveMailboxControl.ascx");
			SetMainControl(controlToLoad);
			NavPanel.Name = ManageDirectoryStrings.MoveExchangeMailbox;
		}

		public void LoadExchangePropertiesEditor()
		{
			ExchangeAggregatePropertiesEditor controlToLoad 
                = (ExchangeAggregatePropertiesEditor)LoadControl(
				"~/ManageDirectory/UserControls/ExchangeAggregatePropertiesEditor.ascx");
			SetMainControl(controlToLoad);
			NavPanel.Name = ManageDirectoryStrings.ExchangeProperties;
		}

		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);
			// Added after the base class's entries, so this stylesheet follows those already
			// required.
			files.Add("ManageDirectoryPages.css");
		}

        public override IMultipleDirectoryObjectControl MainControl
        {
			get { return mainControl; }
		}

        protected override CrossPageDataPinger CrossPageDataPinger
        {
            get { return Pinger; }
        }

		public override void SetOperationResults(IList<OperationInfo> operations)
		{
			if (operations == null)
			{
				throw new ArgumentNullException("operations");
			}

			// Results go to whichever control was loaded last. If no Load method has run,
			// mainControl is null here.
			mainControl.DisplayOperationResults(operations);
		}

		internal ExchangeTasksPagePresenter Presenter
		{
			get { return presenter; }
		}

		private void SetMainControl(UserControl objectControl)
		{
			if (objectControl == null)
			{
				throw new ArgumentNullException("objectControl");
			}

			// The cast runs before the container is cleared, so a control that lacks the interface
			// throws and leaves the previous control in place.
			mainControl = (IMultipleDirectoryObjectControl)objectControl;
			// Clearing first keeps exactly one task control in the container when Load methods are
			// called more than once.
			CtrlContainer.Controls.Clear();
			CtrlContainer.Controls.Add(objectControl);
		}

		public new Skeleton Master 
        {
			// Throws InvalidCastException if the page's master page is not a Skeleton.
			get { return (Skeleton)base.Master; }
		}

		protected override bool IsPageComponentEnabled
		{
			get { return true; }
		}
    }
}
