/*
 * Base class for persisters that read and write one directory property through custom logic.
 * Subclasses supply the property name, the extra properties that must be loaded, loading from a
 * property list and saving a modification. GetPropertyValue is the shared helper that reads the
 * first value of a named property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    public abstract class DirectoryPropertyCustomPersister : IDirectoryPropertyCustomPersister
    {
        /// <summary>
        /// Compared with COMException.ErrorCode below. The hex literal exceeds int.MaxValue, so it
        /// needs unchecked to become a negative int.
        /// </summary>
        private const int PropertyNotFoundErrorCode = unchecked((int)0x8000500D);

        public abstract string PropertyName { get; }

        public abstract void AddRequiredProperties(HashSet<string> container);

        public abstract object[] LoadValues(IAdmPropertyList propertyList);

        public abstract void SaveValues(DirectoryPropertyModification modification, IAdmTop admTop);


        // Protected methods

        protected static T GetPropertyValue<T>(IAdmPropertyList propertyList, string propertyName)
        {
            if (propertyList == null)
            {
                throw new ArgumentNullException(nameof(propertyList));
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            try
            {
                // Only the first value is returned: values {"a", "b"} yield "a", while a null or
                // empty array yields default(T).
                T[] values = AdsPropertyEntry.ExtractRawValues<T>(
                    (IADsPropertyEntry)propertyList.Item(propertyName), false);
                return values != null && values.Length > 0
                    ? values[0]
                    : default(T);
            }
            catch (COMException ex)
            {
                // A COM error with this code yields default(T), the same as an empty value. Any
                // other COM error is rethrown with its original stack.
                if (ex.ErrorCode == PropertyNotFoundErrorCode)
                {
                    return default(T);
                }

                throw;
            }
        }
    }
}
