using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Allows to get a value equal to property value
	/// of ADM object from <see cref="IAdmTop" /> instance given at construction.
	/// </summary>
	public class AdmTopPropertyValueRetriever : PropertyValueRetriever
	{
		private readonly IAdmTop admObject;


		/// <summary>
		/// Initializes a new instance of the <see cref="AdmTopPropertyValueRetriever" /> class			
		/// with specified <see cref="IAdmTop" />.
		/// </summary>
		/// <param name="admObject"><see cref="IAdmTop" /> of ADM object.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="admObject" /> is null.</exception>
		public AdmTopPropertyValueRetriever(IAdmTop admObject)
		{
			if (admObject == null)
				throw new ArgumentNullException("admObject");

			this.admObject = admObject;
		}


		#region PropertyValueRetriever Members

		/// <summary>
		/// Gets array of property values (multivalued).
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <returns>Array of property values or <b>null</b> if property with specified name cannot be found.</returns>
		/// <exception cref="System.ArgumentNullException">If <paramref name="propertyName" /> is null.</exception>
		/// <exception cref="System.ArgumentException">If <paramref name="propertyName" /> is empty string.</exception>
		public override object[] GetPropertyValues(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			try
			{
				// The GetEx result is returned as is. Unlike AdmPropertyListValueRetriever, an
				// empty array is not turned into null here.
				return (object [])admObject.GetEx(propertyName);
			}
			catch (COMException)
			{
				return null;
			}
		}

		#endregion
	}
}
