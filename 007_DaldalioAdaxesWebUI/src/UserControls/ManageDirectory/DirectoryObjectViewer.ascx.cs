using System;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a base class for Directory Object Viewers.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class DirectoryObjectViewer : UserControlBase
	{
		/// <summary>
		/// Base viewer: a header plus an optional details view; derived viewers return null for
		/// ObjectDetailsView when they have none.
		/// </summary>
		DirectoryObjectContext targetObjectContext;
		bool forPrintView;

		/// <summary>
		/// When overriden in inherited class, returns Header of current DirectoryObjectViewer.
		/// </summary>
		protected abstract DirectoryObjectHeaderBase Header
		{ get; }

		/// <summary>
		/// When overriden in inherited class, returns DirectoryObjectDetailsView of current DirectoryObjectViewer.
		/// </summary>
		protected abstract DirectoryObjectDetailsView ObjectDetailsView
		{ get; }

		/// <summary>
		/// Returns true when page is in print view mode.
		/// </summary>
		public bool ForPrintView
		{
			get { return this.forPrintView; }
			set
			{
				// Print mode is applied at once when set, and again in OnPreRender, so that child
				// controls created after the setter also get it.
				this.forPrintView = value;
				if (value)
					MakeForPrintView();
			}
		}

		/// <summary>
		/// Returns <see cref="DirectoryObjectContext"/> of object being viewed.
		/// </summary>
		public DirectoryObjectContext TargetObjectContext
		{
			get { return this.targetObjectContext; }
			set { this.targetObjectContext = value; }
		}

		/// <inheritdoc />
		public virtual void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			this.Header.AddPropertiesToLoad(propertiesToLoad);
			if (this.ObjectDetailsView != null)
				this.ObjectDetailsView.AddPropertiesToLoad(propertiesToLoad);
		}

		/// <summary>
		/// Prepares the current control for print page.
		/// </summary>
		protected virtual void MakeForPrintView()
		{
			// MakeForPrintView may run twice, so overrides must tolerate repeated calls.
			this.Header.ForPrintView = true;
		}
		#region Page Event Handlers

		/// <inheritdoc />
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// ObjectDetailsView may be null; every use checks it first.
			if (this.ObjectDetailsView != null)
				DirectoryObjectDetailsViewInitializer.InitDetailsView(this.ObjectDetailsView);
		}

		/// <inheritdoc />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// TargetObjectContext must be set before OnLoad.
			this.Header.TargetObjectContext = this.TargetObjectContext;
			if (this.ObjectDetailsView != null)
				this.ObjectDetailsView.TargetObjectContext = this.TargetObjectContext;
		}

		/// <inheritdoc />
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (ForPrintView)
				MakeForPrintView();
		}
		#endregion
	}
}
