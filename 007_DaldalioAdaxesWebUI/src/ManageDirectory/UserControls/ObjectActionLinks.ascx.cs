/*
 * Acts as the view half of a presenter pair for a directory object's action links: edit, rename,
 * move, copy, export, delete, send mail, print and favorite. The presenter created in
 * CreatePresenter reaches the markup controls only through the explicit interface members. The
 * control itself sets icons and the move and export targets in OnLoad, and marks the last visible
 * panel in OnPreRender. It also passes client IDs and a delete confirmation text to the client
 * component. TargetObject must be assigned before OnLoad, because OnLoad and BuildScriptDescriptor
 * both dereference it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Web.UI;

using Resources;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Favorites.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Favorites.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	/// <summary>
	/// The client component type and script file named here receive the properties that
	/// BuildScriptDescriptor adds.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.ObjectActionLinksControl")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ObjectActionLinksControl.js")]
	[RequiredScript(typeof(CommonScripts))]
	public class ObjectActionsLinks : ViewScriptUserControlBase, ObjectActionsControlPresenter._IObjectActionsControl, ITargetDirectoryObjectView
	{
		/// <summary>
		/// Backing field for PrintViewConfigurationElementProvider. The hosting code sets it and
		/// the presenter reads it through the interface, so it stays null until assigned.
		/// </summary>
		private ConfigurationElementProvider printViewConfigurationElementProvider;
		/// <summary>
		/// OnLoad reads its Path and ObjectType and BuildScriptDescriptor reads its Name, so it
		/// must be non-null by then.
		/// </summary>
		private BoundDirectoryObjectInfo targetObject;
		
		/// <summary>
		/// OnPreRender scans the direct children of this panel from the end to find the last
		/// visible panel.
		/// </summary>
		protected PanelWithoutID OperationsPanel;
		protected OperationPanel EditPanel;
		protected PanelWithoutID RenamePanel;
		protected RollupButton RenameRBtn;
		protected HyperLinkWithoutID RenameLink;
		protected PanelWithoutID MovePanel;
		protected MoveObjectTargetContainerSelector MCSelector;
		protected PanelWithoutID CopyPanel;
		protected HyperLink CopyLink;
		protected Panel ExportPanel;
		protected ExportRollupButton ExportRollupButton;
		protected Panel DeletePanel;
		protected LinkButton DeleteLBtn;
		protected OperationIcon DeleteIcon;
		protected PanelWithoutID SendMailPanel;
		protected LinkButton SendMailLinkButton;
		protected OperationIcon SendMailIcon;
		protected PanelWithoutID PrintPanel;
		protected HyperLinkWithoutID PrintLink;
		protected OperationIcon PrintIcon;
		protected PanelWithoutID StarPanel;
		protected FavoriteSwitch FSwitch;
		#region _IObjectActionsControl

		/// <summary>
		/// Explicit implementations keep these members off the public surface. Each one returns
		/// either a markup field or a child control looked up by ID inside a container.
		/// </summary>
		IPanel ObjectActionsControlPresenter._IObjectActionsControl.EditPanel
		{
			[DebuggerStepThrough]
			get { return EditPanel; }
		}

		/// <summary>
		/// EditLink sits inside EditPanel rather than being a field, so it is looked up by ID. A
		/// missing child gives null, and a child of another type makes the cast throw.
		/// </summary>
		IHyperLink ObjectActionsControlPresenter._IObjectActionsControl.EditLink
		{
			[DebuggerStepThrough]
			get { return (IHyperLink) EditPanel.FindControl("EditLink"); }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.RenamePanel
		{
			[DebuggerStepThrough]
			get { return RenamePanel; }
		}

		IHyperLink ObjectActionsControlPresenter._IObjectActionsControl.RenameLink
		{
			[DebuggerStepThrough]
			get { return RenameLink; }
		}

		ITextBox ObjectActionsControlPresenter._IObjectActionsControl.RenameTextBox
		{
			// The rename text box and button live inside the rename rollup button, so they are
			// found there by ID in the same way.
			[DebuggerStepThrough]
			get { return (ITextBox) RenameRBtn.FindControl("NewNameTextBox"); }
		}

		IButton ObjectActionsControlPresenter._IObjectActionsControl.RenameButton
		{
			[DebuggerStepThrough]
			get { return (IButton) RenameRBtn.FindControl("RenameButton"); }
		}

		IRollupButton ObjectActionsControlPresenter._IObjectActionsControl.RenameRollupButton
		{
			[DebuggerStepThrough]
			get { return RenameRBtn; }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.MovePanel
		{
			[DebuggerStepThrough]
			get { return MovePanel; }
		}

		IMoveObjectTargetContainerSelector ObjectActionsControlPresenter._IObjectActionsControl.MoveObjectTargetContainerSelector
		{
			[DebuggerStepThrough]
			get { return MCSelector; }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.CopyPanel
		{
			[DebuggerStepThrough]
			get { return CopyPanel; }
		}

		IHyperLink ObjectActionsControlPresenter._IObjectActionsControl.CopyLink
		{
			[DebuggerStepThrough]
			get { return CopyLink; }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.DeletePanel
		{
			[DebuggerStepThrough]
			get { return DeletePanel; }
		}

		ILinkButton ObjectActionsControlPresenter._IObjectActionsControl.DeleteLinkButton
		{
			[DebuggerStepThrough]
			get { return DeleteLBtn; }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.SendMailPanel
		{
			[DebuggerStepThrough]
			get { return SendMailPanel; }
		}

		ILinkButton ObjectActionsControlPresenter._IObjectActionsControl.SendMailLinkButton
		{
			[DebuggerStepThrough]
			get { return SendMailLinkButton; }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.PrintPanel
		{
			[DebuggerStepThrough]
			get { return PrintPanel; }
		}

		IHyperLink ObjectActionsControlPresenter._IObjectActionsControl.PrintHyperLink
		{
			[DebuggerStepThrough]
			get { return PrintLink; }
		}

		ConfigurationElementProvider ObjectActionsControlPresenter._IObjectActionsControl.PrintViewConfigurationElementProvider
		{
			[DebuggerStepThrough]
			get { return PrintViewConfigurationElementProvider; }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.ExportPanel
		{
			[DebuggerStepThrough]
			get { return ExportPanel; }
		}

		IExportRollupButton ObjectActionsControlPresenter._IObjectActionsControl.ExportRollupButton
		{
			[DebuggerStepThrough]
			get { return ExportRollupButton; }
		}

		IPanel ObjectActionsControlPresenter._IObjectActionsControl.AddRemoveFavoritePanel
		{
			[DebuggerStepThrough]
			get { return StarPanel; }
		}

		IFavoriteSwitch ObjectActionsControlPresenter._IObjectActionsControl.AddRemoveFavoriteSwitch
		{
			[DebuggerStepThrough]
			get { return FSwitch; }
		}

		#endregion

		public BoundDirectoryObjectInfo TargetObject
		{
			get { return targetObject; }
			set { targetObject = value; }
		}
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Fixed icon indexes are handed to the icon controls, and the edit panel gets a
			// standard-type icon info object.
			EditPanel.IconInfo = new OperationIconInfo(OperationIconType.Standard, 8);
			// The move selector and the export button are bound to the target object's path and
			// type on every load.
			MCSelector.MovingObjectPath = TargetObject.Path;
			ExportRollupButton.DirectoryObjectType = TargetObject.ObjectType;
			DeleteIcon.IconIndex = 1;
			SendMailIcon.IconIndex = 6;
			PrintIcon.IconIndex = 7;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Uses the rename rollup button's visibility as it stands at prerender, so changes
			// made earlier in the page cycle are reflected.
			RenamePanel.CssClass = (RenameRBtn.Visible ?
									"item itemWithRollupButton" :
									"item");
			// Последней отображаемой панелью делается "last"
			for (int i = OperationsPanel.Controls.Count - 1; i >= 0; i--)
			{
				// Children that are not Panel instances give null here and are skipped just like
				// hidden panels. Take children Edit (visible), Rename (visible) and Delete
				// (hidden): the loop passes over Delete, tags Rename and stops. If no panel is
				// visible, nothing is tagged.
				Panel panel = OperationsPanel.Controls[i] as Panel;
				if (panel == null || !panel.Visible)
				{
					continue;
				}

				panel.CssClass = HtmlUtils.AddCssClass(panel.CssClass, "last");
				// Stopping here means only one panel per render receives the class.
				break;
			}
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// Hidden server controls are not rendered, so their client IDs are passed only when
			// the elements exist in the page.
			if (RenameRBtn.Visible)
			{
				descriptor.AddComponentProperty("renameRollupButton", RenameRBtn.ClientID);
				// FindControl's result is dereferenced, so the rollup button's content must
				// contain a control with ID NewNameTextBox whenever the button is visible.
				descriptor.AddElementProperty("newNameTextBox", RenameRBtn.FindControl("NewNameTextBox").ClientID);
			}
			if (DeletePanel.Visible)
			{
				descriptor.AddElementProperty("deleteLinkButton", DeleteLBtn.ClientID);
			}

			// This is added even when the delete panel is hidden. The confirmation template is
			// filled with the object's name using the current culture.
			descriptor.AddProperty("deleteObjectMessage",
									string.Format(CultureInfo.CurrentCulture, Strings.ConfirmDeleteObjectTemplate, TargetObject.Name));
		}

		protected override IPresenter CreatePresenter()
		{
			// Passes this control to the presenter as its view, which is how the presenter reaches
			// the interface members above.
			return new ObjectActionsControlPresenter(this);
		}
		
		/// <summary>
		/// Public switches let a hosting control hide the edit or rename panel. The last-panel
		/// tagging in OnPreRender follows the resulting visibility.
		/// </summary>
		public bool EditPanelVisible
		{
			[DebuggerStepThrough]
			get { return this.EditPanel.Visible; }

			[DebuggerStepThrough]
			set { this.EditPanel.Visible = value; }
		}

		public bool RenamePanelVisible
		{
			[DebuggerStepThrough]
			get { return this.RenamePanel.Visible; }

			[DebuggerStepThrough]
			set { this.RenamePanel.Visible = value; }
		}

		public ConfigurationElementProvider PrintViewConfigurationElementProvider
		{
			[DebuggerStepThrough]
			get { return printViewConfigurationElementProvider; }

			[DebuggerStepThrough]
			set { printViewConfigurationElementProvider = value; }
		}

		/// <summary>
		/// Adds to the given set whatever the presenter's static AddRequiredProperties adds. The
		/// control contributes nothing of its own.
		/// </summary>
		public void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			ObjectActionsControlPresenter.AddRequiredProperties(requiredProperties);
		}
	}
}
