using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Allows to get a value equal to TDO property value or extended property value
	/// of ADM object from <see cref="IADsPropertyList" /> instance given at construction.
	/// </summary>
	public class AdmPropertyListValueRetriever : PropertyValueRetriever
	{
		/// <summary>
		/// Stays null only when the protected constructor was used and a subclass has not yet set
		/// PropertyList.
		/// </summary>
		private IADsPropertyList propertyList;


		/// <summary>
		/// Initializes a new instance of the <see cref="AdmPropertyListValueRetriever" /> class			
		/// with specified <see cref="IADsPropertyList" />.
		/// </summary>
		/// <param name="propertyList"><see cref="IADsPropertyList" /> of ADM object.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="propertyList" /> is null.</exception>
		public AdmPropertyListValueRetriever(IADsPropertyList propertyList)
		{
			if (propertyList == null) throw new ArgumentNullException("propertyList");

			this.propertyList = propertyList;
		}


		/// <summary>
		/// Creates a new instance of the <see cref="AdmPropertyListValueRetriever" /> class			
		/// with <c>PropertyList</c> property value set to <b>null</b> (Nothing in Visual Basic);
		/// value must be set by inherited classes prior to calls to <c>GetPropertyValues</c> method.
		/// </summary>
		protected AdmPropertyListValueRetriever()
		{ }


		#region PropertyValueRetriever Members

		/// <summary>
		/// User overridable method in the inherited class. Gets array of property values (multivalued).
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <returns>Array of property values or <b>null</b> if property with specified name cannot be found
		/// or has no values.</returns>
		/// <exception cref="System.ArgumentNullException">If <paramref name="propertyName" /> is null.</exception>
		/// <exception cref="System.ArgumentException">If <paramref name="propertyName" /> is empty string.</exception>
		public override object[] GetPropertyValues(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			// With no list yet assigned, lookups report "not found" instead of throwing.
			if (PropertyList == null)
				return null;

			try
			{
				object [] result = AdsPropertyEntry.ExtractRawValues<object>(
					(IADsPropertyEntry)PropertyList.Item(propertyName));
				// An entry with zero values is reported as null, the same as a missing property,
				// so callers get a single "absent" signal.
				return result.Length > 0 ? result : null;
			}
			catch (COMException)
			{
				return null;
			}
		}

		#endregion


		/// <summary>
		/// This protected property can be used by inherited classes within user overridable methods.
		/// Gets or sets <see cref="IADsPropertyList" /> of ADM object.
		/// </summary>
		protected IADsPropertyList PropertyList
		{
			get { return this.propertyList; }
			set { this.propertyList = value; }
		}
	}
}
