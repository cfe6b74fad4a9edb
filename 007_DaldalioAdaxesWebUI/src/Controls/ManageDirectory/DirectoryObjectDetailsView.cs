using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi;
using System.Security.Permissions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Web.UI;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Configuration.O365;
using DirectoryObjectInfo = Daldalio.Adaxes.Web.Common.DirectoryObjectInfo;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A control for viewing details about a directory object.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[ParseChildren(true)]
	public class DirectoryObjectDetailsView : Panel
	{
		#region Fields

		// Properties
		private BoundDirectoryObjectInfo targetObject;
		private DirectoryObjectSectionCollection sections;
		private Panel sectionsPanel;
		private Panel navigationLinksPanel;
		private DirectoryObjectSectionNavigationMenu navigationMenu;

		private ValueViewContext valueViewContext;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the directory object to show
		/// the details about.
		/// </summary>
		public BoundDirectoryObjectInfo TargetObject
		{
			get
			{
				return targetObject;
			}
			set
			{
				targetObject = value;
			}
		}

		/// <summary>
		/// Gets the directory object to show the details about.
		/// </summary>
		public DirectoryObjectInfo TargetObjectInfo
		{
			get
			{
				return targetObject;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the links to the sections are shown.
		/// </summary>
		public bool DisplayNavigationLinks
		{
			get
			{
				EnsureChildControls();
				return navigationLinksPanel.Visible;
			}
			set
			{
				EnsureChildControls();
				navigationLinksPanel.Visible = value;
			}
		}

		/// <summary>
		/// Gets the collection of sections of the control.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public DirectoryObjectSectionCollection Sections
		{
			get
			{
				if (sections == null)
				{
					// The sections stand in a panel of their own, after the navigation links.
					sectionsPanel = new Panel();
					sections = new DirectoryObjectSectionCollection(sectionsPanel);
				}
				return sections;
			}
		}

		/// <summary>
		/// Created lazily from TargetObject on first use, so that object must be set before
		/// this is first read; later changes to it are not picked up.
		/// </summary>
		internal ValueViewContext ValueViewContext
		{
			get
			{
				if (valueViewContext == null)
				{
					valueViewContext = new ValueViewContext(TargetObject);
				}
				return valueViewContext;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds the names of properties required by the control to
		/// the provided collection of property names.
		/// </summary>
		/// <param name="requiredProperties">Property names required by the control.</param>
		public void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			// Only sections of the details-view kind add properties; other section types are
			// skipped.
			foreach (DirectoryObjectSection section in Sections)
			{
				DirectoryObjectDetailsViewSection dvSection =
					section as DirectoryObjectDetailsViewSection;
				
				if (dvSection != null)
				{
					foreach (PropertyViewer viewer in dvSection.Viewers)
					{
						// The set keeps each name once, so viewers that request the same
						// property do not load it twice.
						viewer.AddRequredPropertyNames(requiredProperties);
					}
				}
			}
		}

		/// <summary>
		/// Creates the sections that the configuration element lists.
		/// </summary>
		public void Configure(DirectoryObjectDetailsViewElement configElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
		{
			// The configuration element may be absent; the sections in markup are then kept.
			if (configElement == null)
			{
				return;
			}

			EnsureChildControls();

			foreach (DirectoryObjectSectionElement se in configElement.Sections)
			{
				DirectoryObjectSection section = CreateSection(se);
				// Element types that CreateSection does not recognize are skipped.
				if (section != null)
				{
					Sections.Add(section);
					section.Configure(se, objectTypeElementFacade);
				}
			}

			DisplayNavigationLinks = configElement.DisplaySectionNavigationLinks;
		}

		/// <summary>
		/// Hides the navigation links and makes each section printable.
		/// </summary>
		public void MakeForPrintView()
		{
			DisplayNavigationLinks = false;
			foreach (DirectoryObjectSection section in Sections)
			{
				DirectoryObjectCustomSection customSection = section as DirectoryObjectCustomSection;
				if (customSection != null)
				{
					customSection.MakeForPrintView();
				}
			}
		}

		/// <summary>
		/// Adds the panel with the links to the sections in front of the sections.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			navigationLinksPanel = new Panel();
			Controls.Add(navigationLinksPanel);
			navigationLinksPanel.Visible = false;

			navigationMenu = new DirectoryObjectSectionNavigationMenu();
			navigationLinksPanel.Controls.Add(navigationMenu);

			DirectoryObjectSectionCollection collection = Sections;
			Controls.Add(sectionsPanel);
		}

		/// <summary>
		/// Gives the navigation menu the sections.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			List<DirectoryObjectSection> sectionList = new List<DirectoryObjectSection>();
			foreach (DirectoryObjectSection section in Sections)
			{
				sectionList.Add(section);
			}
			navigationMenu.SetSections(sectionList);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			EnsureChildControls();
			if (TargetObject != null)
			{
				foreach (DirectoryObjectSection section in Sections)
				{
					DirectoryObjectCustomSection customSection = section as DirectoryObjectCustomSection;
					if (customSection != null)
					{
						customSection.InitSection(TargetObject);
					}
				}
			}
			// Binds on every load, postbacks included, so TargetObject must be set by then
			// because viewers read its snapshot while binding.
			DataBind();
		}

		/// <summary>
		/// Each known configuration element type maps to one section type. Any other type returns
		/// null, and the caller skips it.
		/// </summary>
		private static DirectoryObjectSection CreateSection(DirectoryObjectSectionElement configElement)
		{
			if (configElement is DirectoryObjectFieldsSectionElement)
			{
				return new DirectoryObjectDetailsViewSection();
			}
			if (configElement is DirectoryObjectMemberOfSectionElement)
			{
				return new DirectoryObjectParentGroupsSection();
			}
			if (configElement is DirectoryObjectMemberSectionElement)
			{
				return new DirectoryObjectMembersSection();
			}
			if (configElement is DirectoryObjectO365SectionElement)
			{
				return new DirectoryObjectO365PropertySection();
			}

			return null;
		}

		#endregion
	}
}
