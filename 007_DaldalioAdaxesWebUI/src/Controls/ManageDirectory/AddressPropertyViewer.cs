using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// A control for viewing a mailing address of a directory object.
	/// </summary>
	public class AddressPropertyViewer : PropertyViewer
	{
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
		public override void AddRequredPropertyNames(
			UniqueItemCollection<string> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			// These names must match the ones read in DataBindChildren, or the snapshot lacks them
			// when the address is formatted.
			propertyNames.Add("streetAddress");
			propertyNames.Add("l");
			propertyNames.Add("st");
			propertyNames.Add("postalCode");
			propertyNames.Add("co");
		}

		/// <summary>
		/// Binds a data source to the control's child controls.
		/// </summary>
		protected override void DataBindChildren()
		{
			// Clears the cell first so binding again replaces the address instead of appending a
			// second one.
			PropertyValuesCell.Controls.Clear();
			
			IAdmPropertyList propertyList = ParentDetailsView.TargetObjectContext.Snapshot.PropertyList;

			string streetAddress = AdsiHelper.GetSinglePropertyValue<string>(
				propertyList, "streetAddress");

			string city = AdsiHelper.GetSinglePropertyValue<string>(
				propertyList, "l");

			string state = AdsiHelper.GetSinglePropertyValue<string>(
				propertyList, "st");

			string postalCode = AdsiHelper.GetSinglePropertyValue<string>(
				propertyList, "postalCode");

			string country = AdsiHelper.GetSinglePropertyValue<string>(
				propertyList, "co");

			AddressFormatter formatter = new AddressFormatter(
				streetAddress, city, state, postalCode, country);

			// The formatted text goes out as a literal control with no HTML encoding applied here.
			PropertyValuesCell.Controls.Add(new System.Web.UI.LiteralControl(formatter.Format()));
		}

		/// <summary>
		/// Populates the property name cell with controls.
		/// </summary>
		protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();
			PropertyDisplayName = Resources.Strings.Address;
		}

		#endregion
	}
}
