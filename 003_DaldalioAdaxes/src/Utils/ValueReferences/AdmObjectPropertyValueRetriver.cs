using Daldalio.Adaxes.Interop.Adsi;
using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Provides the ability to retrieve attributes of an object.
    /// </summary>
    public class AdmObjectPropertyValueRetriver : IPropertyValueRetriever
    {
        private IAdmTop admObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmObjectPropertyValueRetriver"/> class.
        /// </summary>
        /// <param name="admObject"> An object. </param>
        public AdmObjectPropertyValueRetriver(IAdmTop admObject)
        {
            // The object is required up front so GetPropertyValues never dereferences null.
            if (admObject == null)
            {
                throw new ArgumentNullException("admObject");
            }

            this.admObject = admObject;
        }

        #region IPropertyValueRetriever Members

        /// <summary>
        /// Gets the values for the specified multivalued attribute.
        /// </summary>
        /// <param name="propertyName">The attribute name.</param>
        /// <returns>
        /// The attribute values.
        /// </returns>
        public object[] GetPropertyValues(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            try
            {
                // The cast assumes GetEx returns an object array; a different return type throws
                // InvalidCastException, which is not caught here.
                return (object[])this.admObject.GetEx(propertyName);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Any COM error from the directory, including a missing attribute, yields null
                // rather than an empty array, so callers must check for null.
                return null;
            }
        }

        #endregion
    }
}
