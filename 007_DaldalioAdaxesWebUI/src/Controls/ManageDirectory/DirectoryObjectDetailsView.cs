using System;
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
		private DirectoryObjectContext targetObjectContext;
		private DirectoryObjectSectionCollection sections;

		private ValueViewContext valueViewContext;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the directory object to show
		/// the details about.
		/// </summary>
		public DirectoryObjectContext TargetObjectContext
		{
			get
			{
				return targetObjectContext;
			}
			set
			{
				targetObjectContext = value;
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
					sections = new DirectoryObjectSectionCollection(this);
				}
				return sections;
			}
		}

		/// <summary>
		/// Created lazily from TargetObjectContext on first use, so that context must be set before
		/// this is first read; later changes to it are not picked up.
		/// </summary>
		internal ValueViewContext ValueViewContext
		{
			get
			{
				if (valueViewContext == null)
				{
					valueViewContext = new ValueViewContext(TargetObjectContext);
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
		/// <param name="propertiesToLoad">Property names required by the control.</param>
		public void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
			{
				throw new ArgumentNullException("propertiesToLoad");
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
						// The collection keeps each name once, so viewers that request the same
						// property do not load it twice.
						viewer.AddRequredPropertyNames(propertiesToLoad);
					}
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Binds on every load, postbacks included, so TargetObjectContext must be set by then
			// because viewers read its snapshot while binding.
			DataBind();
		}

		#endregion
	}
}
