/*
 * Builds a read-only properties section from configuration. Configure takes a fields section
 * element and, for each configured field, creates a PropertyViewer by the field's name, adds it to
 * Viewers and passes it the field's parameters. Viewers is created on first access over the
 * inherited properties table, so viewers end up as rows of that table.
 */
using System;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class DirectoryObjectDetailsViewSection : DirectoryObjectPropertiesSection
	{
		#region Fields

		private PropertyTableRowCollection<PropertyViewer> viewers;

		#endregion

		#region Public properties

		/// <summary>
		/// Built on first access and bound to PropertiesTable; that getter calls
		/// EnsureChildControls, so the table exists before the collection wraps it.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public PropertyTableRowCollection<PropertyViewer> Viewers
		{
			get
			{
				if (viewers == null)
				{
					viewers = new PropertyTableRowCollection<PropertyViewer>(PropertiesTable);
				}
				return viewers;
			}
		}

		#endregion

		#region Overrides of DirectoryObjectSection

		/// <summary>
		/// Adds a viewer for each field of a fields section element.
		/// </summary>
		public override void Configure(DirectoryObjectSectionElement configElement,
			DirectoryObjectTypeElementFacade objectTypeElementFacade)
		{
			// Checked before base.Configure, so a null element never reaches the base class.
			if (configElement == null)
			{
				throw new ArgumentNullException("configElement");
			}

			base.Configure(configElement, objectTypeElementFacade);
			EnsureChildControls();

			DirectoryObjectFieldsSectionElement element = configElement as DirectoryObjectFieldsSectionElement;
			// Section elements of other types add no viewers.
			if (element == null)
			{
				return;
			}

			// Fields are handled in configuration order, so rows appear in that order.
			foreach (DirectoryObjectFieldElement fieldElement in element.SectionFields)
			{
				PropertyViewer viewer = PropertyViewer.Create(fieldElement.Name);
				// The viewer is added to Viewers before its own Configure call receives the field
				// parameters and the object type facade.
				Viewers.Add(viewer);
				viewer.Configure(fieldElement.Parameters, objectTypeElementFacade);
			}
		}

		#endregion
	}
}
