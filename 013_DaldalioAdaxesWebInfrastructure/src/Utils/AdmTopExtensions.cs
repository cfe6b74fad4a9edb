using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils;

public static class AdmTopExtensions
{
    /// <summary>
    /// COM HRESULT raised by Get when the property is not found on the object.
    /// </summary>
    private const int PropertyNotFoundHresult = unchecked((int)0x8000500D);

    public static Guid GetObjectGuid(this IAdmTop admTop)
    {
        if (admTop == null)
        {
            throw new ArgumentNullException(nameof(admTop));
        }

        // Throws if objectGuid is missing or is not a byte array of length 16.
        return new Guid((byte[])admTop.Get("objectGuid"));
    }

    /// <summary>
    /// Returns default(T) when the property is absent instead of throwing. Any other COM error is
    /// rethrown, and a value of the wrong type throws InvalidCastException.
    /// </summary>
    public static T GetPropertyValue<T>(this IAdmTop admTop, string propertyName)
    {
        if (admTop == null)
        {
            throw new ArgumentNullException(nameof(admTop));
        }

        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

        try
        {
            return (T) admTop.Get(propertyName);
        }
        catch (COMException e)
        {
            //it can be a disaster - some provider can return invalid COMException if it can't find the attribute
            //or throwing exceptions are extremely costly and we have to assume that it is the only error we should ignore
            //in this case.
            if (e.HResult == PropertyNotFoundHresult)
            {
                return default(T);
            }

            throw;
        }
    }
}
