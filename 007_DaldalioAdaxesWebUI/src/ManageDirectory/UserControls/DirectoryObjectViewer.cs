/*
 * Base for read-only views of a directory object, built from a header and an optional details
 * view; the target object, required property names and configuration go to both when present.
 * Print mode flags the header and hides the details view's navigation links. It is applied when
 * ForPrintView is set to true and again in OnPreRender. The print view configuration provider is
 * stored on the header itself.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public abstract class DirectoryObjectViewer : DirectoryObjectControl, IDirectoryObjectViewer
	{
		private bool forPrintView;
		#region Properties
			
		protected abstract DirectoryObjectHeader Header { get; }

		protected abstract DirectoryObjectDetailsView ObjectDetailsView { get; }

		public ConfigurationElementProvider PrintViewConfigurationElementProvider
		{
			get { return Header.PrintViewConfigurationElementProvider; }
			set { Header.PrintViewConfigurationElementProvider = value; }
		}
		#endregion
		
		/// <summary>
		/// The setter also calls MakeForPrintView, so it runs twice when the flag is set before
		/// pre-render, and overrides must tolerate repeated calls.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (ForPrintView)
			{
				MakeForPrintView();
			}
		}

		protected override IPresenter CreatePresenter()
		{
			return new DirectoryObjectViewerPresenter(this);
		}

		public override void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			base.AddRequiredProperties(requiredProperties);

			Header.AddRequiredProperties(requiredProperties);

			if (ObjectDetailsView != null)
			{
				ObjectDetailsView.AddRequiredProperties(requiredProperties);
			}
		}

		/// <summary>
		/// Without a details view nothing is configured; otherwise controlElement must be a
		/// DirectoryObjectViewerElement or the cast throws.
		/// </summary>
		public override void Configure(DirectoryObjectControlElement controlElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
		{
			if (controlElement == null)
			{
				throw new ArgumentNullException("controlElement");
			}

			if (ObjectDetailsView != null)
			{
				var viewerControlElement = (DirectoryObjectViewerElement)controlElement;
				ObjectDetailsView.Configure(viewerControlElement.DetailsView, objectTypeElementFacade);
			}
		}


		protected override void OnTargetObjectSet()
		{
			base.OnTargetObjectSet();

			Header.TargetObject = TargetObject;

			if (ObjectDetailsView != null)
			{
				ObjectDetailsView.TargetObject = TargetObject;
			}
		}

		/// <summary>
		/// Setting false only clears the flag; print changes already made stay in place.
		/// </summary>
		public bool ForPrintView
		{
			get
			{
				return forPrintView;
			}
			set
			{
				forPrintView = value;
				if (value)
					MakeForPrintView();
			}
		}

		protected virtual void MakeForPrintView()
		{
			Header.ForPrintView = true;
			// The details view may be absent; it is skipped when null.
			if (ObjectDetailsView != null)
			{
				ObjectDetailsView.DisplayNavigationLinks = false;
			}
		}
	}
}
