using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// The base abstract class that should be inherited
	/// by a classes for viewing various properties of a directory object.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]	
	public abstract class PropertyViewer : PropertyTableRow
	{
		#region Properties

		/// <summary>
		/// Gets the directory object details view that
		/// the control is inside.
		/// </summary>
		/// <exception cref="HttpException">The control is not
		/// inside a <see cref="DirectoryObjectDetailsView"/> control.</exception>
		protected DirectoryObjectDetailsView ParentDetailsView
		{
			get
			{
				// Walks up the parent chain and stops at the page, so a viewer placed outside any
				// details view throws instead of searching beyond the page.
				for (Control ctrl = this; ctrl != null && ctrl != Page; ctrl = ctrl.Parent)
				{
					DirectoryObjectDetailsView dodView = ctrl as DirectoryObjectDetailsView;
					if (dodView != null)
					{
						return dodView;
					}
				}

				string message = ExceptionHelper.FormatMessage(Resources.Strings.ControlMustBeInsideTemplate,
					ClientID, typeof(DirectoryObjectDetailsView).FullName);
				throw new HttpException(message);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds the names of properties required by the control to
		/// the provided collection of property names.
		/// </summary>
		/// <param name="propertyNames">Collection of property names
		/// required by the <see cref="DirectoryObjectDetailsView"/>
		/// to which this control adds its required properties.</param>
		/// <remarks>
		/// The <see cref="DirectoryObjectDetailsView"/> control calls this
		/// method when building a list of required properties.
		/// </remarks>
		public abstract void AddRequredPropertyNames(
			UniqueItemCollection<string> propertyNames);

		/// <summary>
		/// Gets an array of values of the specified property.
		/// </summary>
		/// <param name="propertyName">Name of the property for which
		/// values are requested.</param>
		/// <returns>An array of values of the specified property.</returns>
		/// <exception cref="COMException">An ADSI error occurred.</exception>
		protected object[] GetPropertyValues(string propertyName)
		{
			// Reads the snapshot already loaded by the parent view; the property must have been
			// requested through AddRequredPropertyNames to be there.
			IAdmPropertyList propertyList = ParentDetailsView.TargetObjectContext.Snapshot.PropertyList;

			try
			{
				IADsPropertyEntry propertyEntry =
					(IADsPropertyEntry) propertyList.Item(propertyName);

				return Adsi.AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, false);
			}
			catch (COMException e)
			{
				// A missing property returns null, not an empty array, so callers must check for
				// null; any other ADSI error is rethrown.
				if (e.ErrorCode == unchecked((int)AdsiError.E_ADS_PROPERTY_NOT_FOUND))
				{
					return null;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Populates the property values cell with controls.
		/// </summary>
		protected override void PopulatePropertyValuesCell()
		{
			// This class is abstract.
			// It makes sense to throw a NotSupportedException in this case.
			// However, this would complicate its inheritors.
			// To allow inheritors not to override this method,
			// it does nothing.
		}

		#endregion
	}
}
