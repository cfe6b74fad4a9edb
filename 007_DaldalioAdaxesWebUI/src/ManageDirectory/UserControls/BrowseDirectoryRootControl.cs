/*
 * Builds the root view for browsing the directory: one pane lists managed forests with their
 * domains, another lists business unit containers and business units, and each pane has a count
 * label and an empty-state panel. The constructor passes this control to a
 * BrowseDirectoryRootControlPresenter as its view, and OnLoad calls that presenter's Load. The
 * visibility and text properties and the three DataBind methods are the view surface the presenter
 * can use. OnInit attaches item handlers beforehand, so each bound item gets its forest label, its
 * domain link and status icon, or its business unit link.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Utils;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Image = System.Web.UI.WebControls.Image;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Repeater = Daldalio.Adaxes.Web.UI.Common.Controls.Repeater;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public

	class BrowseDirectoryRootControl :

		UserControlBase,

		IBrowseDirectoryRootControl
	{
		public
		BrowseDirectoryRootControl()
		{
			// The presenter receives this instance as its view and exists from construction, so it
			// is ready by the time OnLoad calls it.
			presenter =
				new BrowseDirectoryRootControlPresenter(this);
		}

		/// <summary>
		/// The visibility and text properties pass straight through to the named markup control and
		/// store nothing themselves.
		/// </summary>
		public
		bool ActiveDirectoryPaneVisible
		{
			get {
				return ActiveDirectoryPanel.Visible;
			}
			set {
				ActiveDirectoryPanel.Visible = value;
			}
		}

		public
		bool BusinessUnitPaneVisible
		{
			get {
				return BusinessUnitPanel.Visible;
			}
			set {
				BusinessUnitPanel.Visible = value;
			}
		}

		public
		string DomainCountLabelText
		{
			get {
				return DomainCountLabel.Text;
			}
			set {
				DomainCountLabel.Text = value;
			}
		}

		public
		bool ForestRepeaterVisible
		{
			get {
				return ForestRepeater.Visible;
			}
			set {
				ForestRepeater.Visible = value;
			}
		}

		public
		bool NoDomainsPanelVisible
		{
			get {
				return NoDomainsPanel.Visible;
			}
			set {
				NoDomainsPanel.Visible = value;
			}
		}

		public
		string BusinessUnitCountLabelText
		{
			get {
				return BusinessUnitCountLabel.Text;
			}
			set {
				BusinessUnitCountLabel.Text = value;
			}
		}

		public
		bool BusinessUnitContainerRepeaterVisible
		{
			get {
				return BusinessUnitContainerRepeater.Visible;
			}
			set {
				BusinessUnitContainerRepeater.Visible = value;
			}
		}

		public
		bool BusinessUnitRepeaterVisible
		{
			get {
				return BusinessUnitRepeater.Visible;
			}
			set {
				BusinessUnitRepeater.Visible = value;
			}
		}

		public
		bool NoBusinessUnitPanelVisible
		{
			get {
				return NoBusinessUnitPanel.Visible;
			}
			set {
				NoBusinessUnitPanel.Visible = value;
			}
		}

		public
		string NoBusinessUnitPanelText
		{
			get {
				return NoBusinessUnitLabel.Text;
			}
			set {
				NoBusinessUnitLabel.Text = value;
			}
		}

		/// <summary>
		/// A null list is refused with ArgumentNullException, while an empty list binds normally
		/// and renders no items. Each bound item passes through BusinessUnitRepeaters_ItemDataBound
		/// to get its link.
		/// </summary>
		public
		void DataBindBusinessUnitContainers(IList<DirectoryObjectInfo>
			containers)
		{
			if (containers == null)
			{
				throw new ArgumentNullException("containers");
			}

			BusinessUnitContainerRepeater.DataSource = containers;
			BusinessUnitContainerRepeater.DataBind();
		}

		/// <summary>
		/// Has the same null and empty rules as DataBindBusinessUnitContainers, and its items share
		/// the same link handler.
		/// </summary>
		public
		void DataBindBusinessUnits(IList<DirectoryObjectInfo>
			businessUnits)
		{
			if (businessUnits == null)
			{
				throw new ArgumentNullException("businessUnits");
			}

			BusinessUnitRepeater.DataSource = businessUnits;
			BusinessUnitRepeater.DataBind();
		}

		/// <summary>
		/// Each forest item raises ManagedForestRepeater_ItemDataBound. The domain repeater nested
		/// in that item then raises ManagedDomainRepeater_ItemDataBound for each domain, using the
		/// handler attached in ItemCreated.
		/// </summary>
		public
		void DataBindForests(IList<ManagedForest>
			forests)
		{
			if (forests == null)
			{
				throw new ArgumentNullException("forests");
			}

			ForestRepeater.DataSource = forests;
			ForestRepeater.DataBind();
		}

		/// <summary>
		/// Handlers are attached here, before OnLoad runs the presenter, so every DataBind it
		/// triggers already reaches them. Both business unit repeaters share one handler because
		/// both bind DirectoryObjectInfo items to a Link control.
		/// </summary>
		protected override
		void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ForestRepeater.ItemCreated +=
				ManagedForestRepeater_ItemCreated;
			ForestRepeater.ItemDataBound +=
				ManagedForestRepeater_ItemDataBound;

			BusinessUnitContainerRepeater.ItemDataBound +=
				BusinessUnitRepeaters_ItemDataBound;
			BusinessUnitRepeater.ItemDataBound +=
				BusinessUnitRepeaters_ItemDataBound;
		}

		protected override
		void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			presenter.Load();
		}

		/// <summary>
		/// ItemCreated fires for an item before that item is data bound. Attaching the nested
		/// ManagedDomainRepeater handler here puts it in place before the domains inside that
		/// forest item are bound. Header, footer and separator items are skipped, and an item
		/// without a domain repeater is left alone.
		/// </summary>
		void ManagedForestRepeater_ItemCreated(Object sender,
			RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType != ListItemType.Item &&
				e.Item.ItemType != ListItemType.AlternatingItem)
			{
				return;
			}

			Repeater managedDomainRepeater = e.Item.FindControl(
				"ManagedDomainRepeater") as Repeater;

			if (managedDomainRepeater != null)
			{
				managedDomainRepeater.ItemDataBound +=
					ManagedDomainRepeater_ItemDataBound;
			}
		}

		/// <summary>
		/// A forest with a null or empty Name gets the localized NonOperationalDomains text in its
		/// label, while a named forest keeps whatever text the markup gives it. Items without a
		/// ForestNameLabel, or whose DataItem is not a ManagedForest, are skipped.
		/// </summary>
		void ManagedForestRepeater_ItemDataBound(Object sender,
			RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType != ListItemType.Item &&
				e.Item.ItemType != ListItemType.AlternatingItem)
			{
				return;
			}

			Label forestNameLabel = e.Item.FindControl(
				"ForestNameLabel") as Label;

			ManagedForest forest = e.Item.DataItem as ManagedForest;

			if (forestNameLabel == null || forest == null)
			{
				return;
			}

			if (String.IsNullOrEmpty(forest.Name))
			{
				forestNameLabel.Text = (String)GetLocalResourceObject(
					"NonOperationalDomains");
			}
		}

		/// <summary>
		/// Styles one domain tile by its status. An operating domain becomes a link to its
		/// ViewObject page and shows the plain icon with the domain name as alt text. An
		/// unregistered domain gets the unregistered icon with localized alt text and tooltip.
		/// Every other status falls to the unavailable icon. Items whose DataItem is not a
		/// ManagedDomain are left untouched.
		/// </summary>
		void ManagedDomainRepeater_ItemDataBound(Object sender,
			RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType != ListItemType.Item &&
				e.Item.ItemType != ListItemType.AlternatingItem)
			{
				return;
			}

			ManagedDomain managedDomain = e.Item.DataItem as ManagedDomain;

			if (managedDomain == null)
			{
				return;
			}

			if (managedDomain.Status ==
				Adaxes.Interop.Adsi.PersistentObjects.
					ADM_MANAGEDDOMAINSTATUS_ENUM.
						ADM_MANAGEDDOMAINSTATUS_OPERATING)
			{
				HyperLink hyperLink = new HyperLink();
				// The path is built from the domain name and its DefaultNamingContext, and its
				// string form becomes the path query parameter of ViewObject.aspx.
				Daldalio.Adaxes.Adsi.AdsPath domainPath = new Daldalio.
					Adaxes.Adsi.AdsPath(managedDomain.Name, managedDomain.
						DefaultNamingContext);
				hyperLink.NavigateUrl = UrlBuilder.BuildUrl(
					"~/ViewObject.aspx",
					"path", domainPath.ToString());

				Panel instancePanel = (Panel)e.Item.FindControl(
					"ItemPanel");

				// The panel's children are first copied into a list for two reasons. Clear empties
				// the panel, and moving each child to a new parent while enumerating the panel's
				// collection would change that collection mid-loop. The list keeps every
				// reference, so the children can be re-added under the hyperlink in their original
				// order.
				List<Control> originalControls = new List<Control>(
					e.Item.Controls.Count);
				foreach (Control originalControl in instancePanel.Controls)
				{
					originalControls.Add(originalControl);
				}

				instancePanel.Controls.Clear();

				for (Int32 i = 0; i < originalControls.Count; i++)
				{
					hyperLink.Controls.Add(originalControls[i]);
				}
				// The hyperlink becomes the panel's only child, so the whole tile, with all its
				// original content, is clickable.
				instancePanel.Controls.Add(hyperLink);
				{
					Image DomainImage = (Image)e.Item.FindControl(
						"DomainImage");

					DomainImage.ImageUrl = CommonImages.
						BuildObjectTypeIconUrl("domain.big.png");
					DomainImage.AlternateText = managedDomain.Name;
				}
			}
			else if (managedDomain.Status ==
				Adaxes.Interop.Adsi.PersistentObjects.
					ADM_MANAGEDDOMAINSTATUS_ENUM.
						ADM_MANAGEDDOMAINSTATUS_UNREGISTERED)
			{
				Image DomainImage = (Image)e.Item.FindControl(
					"DomainImage");

				DomainImage.ImageUrl = CommonImages.
					BuildObjectTypeIconUrl(
						"domain.big.unregistered.png");
				DomainImage.AlternateText = (String)
					GetLocalResourceObject(
						"DomainUnregisteredAlternateText");
				DomainImage.ToolTip = (String)GetLocalResourceObject(
					"DomainUnregisteredToolTip");
			}
			else
			{
				Image DomainImage = (Image)e.Item.FindControl(
					"DomainImage");

				DomainImage.ImageUrl = CommonImages.
					BuildObjectTypeIconUrl(
						"domain.big.unavailable.png");
				DomainImage.AlternateText = (String)
					GetLocalResourceObject(
						"DomainUnavailableAlternateText");
				DomainImage.ToolTip = (String)GetLocalResourceObject(
					"DomainUnavailableToolTip");
			}
		}

		/// <summary>
		/// Shared by both business unit repeaters, and static because it uses no instance state. It
		/// points the item's Link at the ViewObject page for the item's directory path. Items
		/// without a Link control, or whose DataItem is not a DirectoryObjectInfo, keep the URL
		/// from the markup.
		/// </summary>
		static
		void BusinessUnitRepeaters_ItemDataBound(Object sender,
			RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType != ListItemType.Item &&
				e.Item.ItemType != ListItemType.AlternatingItem)
			{
				return;
			}

			HyperLink hyperLink = e.Item.FindControl("Link") as
				HyperLink;

			DirectoryObjectInfo objectInfo = e.Item.DataItem
				as DirectoryObjectInfo;

			if (hyperLink == null || objectInfo == null)
			{
				return;
			}

			hyperLink.NavigateUrl = UrlBuilder.BuildUrl(
				"~/ViewObject.aspx", "path",
				objectInfo.Path.ToString());
		}

		/// <summary>
		/// ASP.NET fills these protected fields from the markup controls with the same IDs, and the
		/// properties and handlers above read them directly.
		/// </summary>
		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected PanelWithoutID ActiveDirectoryPanel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Label DomainCountLabel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected HyperLink ActiveDirectoryWhatIsThisLink;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Repeater ForestRepeater;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Panel NoDomainsPanel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected PanelWithoutID BusinessUnitPanel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Label BusinessUnitCountLabel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected HyperLink BusinessUnitsWhatIsThisLink;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Repeater BusinessUnitContainerRepeater;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Repeater BusinessUnitRepeater;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Panel NoBusinessUnitPanel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected Label NoBusinessUnitLabel;

		/// <summary>
		/// Assigned once in the constructor and never replaced.
		/// </summary>
		private
		BrowseDirectoryRootControlPresenter presenter;
	}
}
