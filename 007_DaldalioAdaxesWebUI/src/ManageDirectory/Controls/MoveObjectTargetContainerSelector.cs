/*
 * Lets the user pick a target container for moving a directory object, either through a rollup
 * button holding a tree view or, if that can't be used, through a plain "Move" link. A choice can
 * arrive in two ways: the tree's node-selected event or a postback to RaisePostBackEvent. Both end
 * in OnContainerSelected, which raises ContainerSelected with the chosen container string. The
 * child controls are built lazily. The private RollupButton and Link accessors call
 * EnsureChildControls so that properties can be set before creation. At PreRender,
 * CanRollupButtonBeUsed decides whether the link replaces the rollup. BuildScriptDescriptor then
 * passes the moving object's path, its domain, a postback reference and the dialog page URL to the
 * client component.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using HtmlUtils=Daldalio.Adaxes.Web.Utils.HtmlUtils;
using HyperLink=Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/MoveObjectTargetContainerSelector.js")]
	[Common.ClientScriptComponentType("Daldalio.Adaxes.MoveObjectTargetContainerSelector")]
	public class MoveObjectTargetContainerSelector : ScriptControlBase, INamingContainer, IPostBackEventHandler,
			IMoveObjectTargetContainerSelector
	{
		private const string defaultCssClass = "moveContainerSelector";
		private const string rollupButtonCssClass = "moveContainerSelector-rpBtn";
		private const string linkCssClass = "moveContainerSelector-lnk inline-block";
		/// <summary>
		/// Key into each control's own Events list. One static object is enough because the
		/// handlers are stored per instance.
		/// </summary>
		private static readonly object containerSelectedEventKey = new object();

		private MoveObjectTreeViewRollupButton rollupButton;
		private HyperLink link;

		public event EventHandler<DirectoryContainerSelectedEventArgs> ContainerSelected
		{
			add { Events.AddHandler(containerSelectedEventKey, value); }
			remove { Events.RemoveHandler(containerSelectedEventKey, value); }
		}

		/// <summary>
		/// Runs when the page posts back with this control as the target. The argument fills the
		/// {0} slot of the reference built in BuildScriptDescriptor, and an empty argument raises
		/// nothing.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			if (String.IsNullOrEmpty(eventArgument))
			{
				return;
			}

			DirectoryContainerSelectedEventArgs args = new DirectoryContainerSelectedEventArgs(
				eventArgument);
			OnContainerSelected(args);
		}

		protected override void CreateChildControls()
		{
			rollupButton = new MoveObjectTreeViewRollupButton();
			rollupButton.ID = "RpBtn";
			Controls.Add(rollupButton);

			rollupButton.CssClass = rollupButtonCssClass;
			// Selecting a node does not post back by itself.
			rollupButton.TreeView.AutoPostBackOnItemSelect = false;
			rollupButton.TreeView.EmptyContentText = global::Resources.Strings.NoObjects;
			rollupButton.SubmitButtonText = global::Resources.Strings.Move;
			rollupButton.SubmitButtonWidth = new Unit(global::Resources.Strings.MoveButtonWidth, CultureInfo.InvariantCulture);
			rollupButton.ContentMinimumWidth = 300;
			rollupButton.ContentMinimumHeight = 310;
			// Roots are loaded only after the rollup is opened, not when the page first renders.
			rollupButton.LoadRootsOnlyAfterOpening = true;
			rollupButton.DisabledHoverBehavior = true;

			link = new HyperLink();
			Controls.Add(link);
			link.CssClass = linkCssClass;
			link.Text = global::Resources.Strings.Move;
			// The link navigates nowhere on its own. It starts hidden and is shown only when
			// PreRender finds the rollup unusable.
			link.NavigateUrl = "javascript:{}";
			link.Visible = false;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The RollupButton accessor creates the child controls here if they don't exist yet,
			// so the handler can be attached during Init.
			RollupButton.TreeViewNodeSelected += RollupButton_TreeViewNodeSelected;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// If neither the business-unit rule nor any default-bindable domain applies, the
			// rollup is hidden and the link is shown in its place.
			if (!CanRollupButtonBeUsed())
			{
				RollupButton.Visible = false;
				Link.Visible = true;
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			if (MovingObjectPath != null)
			{
				descriptor.AddProperty("movingObjectPath", MovingObjectPath.ToString());
			}

			if (MovingObjectsDomain != null)
			{
				descriptor.AddProperty("movingObjectsDomain", MovingObjectsDomain);
			}

			// The literal {0} is kept in the reference as the slot for the container argument that
			// RaisePostBackEvent later receives.
			descriptor.AddProperty("postBackEventReference", Page.ClientScript.GetPostBackEventReference(this, "{0}"));
			descriptor.AddProperty("dialogPage", ResolveClientUrl("~/SelectContainer.aspx"));
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			// The classes are added after whatever the base contributes.
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		public string CaptionCssClass
		{
			get { return RollupButton.CaptionLabelCssClass; }
			set
			{
				RollupButton.CaptionLabelCssClass = value;
				// The link class is rebuilt from the fixed link classes plus the new value, so an
				// earlier caption class is replaced rather than piled up.
				Link.CssClass = HtmlUtils.AddCssClass(linkCssClass, value);
			}
		}

		/// <summary>
		/// Stored on the tree view. CanRollupButtonBeUsed and BuildScriptDescriptor read it back
		/// from there.
		/// </summary>
		public Adsi.AdsPath MovingObjectPath
		{
			get { return RollupButton.TreeView.MovingObjectPath; }
			set { RollupButton.TreeView.MovingObjectPath = value; }
		}

		public string MovingObjectsDomain
		{
			get { return RollupButton.TreeView.MovingObjectsDomain; }
			set { RollupButton.TreeView.MovingObjectsDomain = value; }
		}

		private MoveObjectTreeViewRollupButton RollupButton
		{
			get
			{
				EnsureChildControls();
				return rollupButton;
			}
		}

		private HyperLink Link
		{
			get
			{
				EnsureChildControls();
				return link;
			}
		}

		protected virtual void OnContainerSelected(DirectoryContainerSelectedEventArgs args)
		{
			// Handlers are looked up when the event is raised, so those added or removed through
			// the custom accessors take effect. With no handler, nothing happens.
			EventHandler<DirectoryContainerSelectedEventArgs> eventHandler
					= Events[containerSelectedEventKey] as EventHandler<DirectoryContainerSelectedEventArgs>;

			if (eventHandler != null)
			{
				eventHandler(this, args);
			}
		}

		/// <summary>
		/// Returns true if only business-unit containers are allowed as roots, or if any allowed
		/// managed domain is default-context bindable. For example, with domains A (not bindable)
		/// and B (bindable), the loop returns true at B. An empty list returns false.
		/// </summary>
		private bool CanRollupButtonBeUsed()
		{
			MoveObjectRootBuilder rootBuilder = MoveObjectRootBuilder.Create(
				MovingObjectPath, MovingObjectsDomain, HttpContextImpl.GetCurrent(Context));

			if (rootBuilder.IsBusinessUnitContainerOnlyAllowedRoot())
			{
				return true;
			}

			IList<ManagedDomain> managedDomains = rootBuilder.GetAllowedManagedDomains();

			foreach (ManagedDomain managedDomain in managedDomains)
			{
				if (managedDomain.IsDefaultContextBindable)
				{
					return true;
				}
			}

			return false;
		}

		private void RollupButton_TreeViewNodeSelected(object sender, TreeViewNodeEventArgs treeViewNodeEventArgs)
		{
			// A node with no extra info is ignored. Otherwise its extra info becomes the container
			// value, exactly as in the postback path.
			if (String.IsNullOrEmpty(treeViewNodeEventArgs.NodeExtraInfo))
			{
				return;
			}

			DirectoryContainerSelectedEventArgs args = new DirectoryContainerSelectedEventArgs(
				treeViewNodeEventArgs.NodeExtraInfo);
			OnContainerSelected(args);
		}

		/// <summary>
		/// The explicit IControl events forward to the Control events of the same name.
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
