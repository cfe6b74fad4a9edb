using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents a proxy address.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    [Guid("5C299419-AA9A-452F-87D6-1D80E7F68327")]
    public interface IAdmExchangeProxyAddress
    {
        /// <summary>
        /// Gets or sets the value indicating whether values resolution is enabled.
        /// </summary>
        /// <remarks>
        /// <para>If <b>AreValueReferencesAllowed</b> is <b>true</b> and value of method <see cref="Address"/> is a DN string of the 
        /// AD object then method <see cref="Address"/> returns the address based on AD object attributes. Such an address will be changed 
        /// together with the AD object. For example, if <b>AreValueReferencesAllowed</b> is <b>true</b> and the value of method 
        /// <b>Address</b> is an SMTP prefix followed by the DN of a user, the method <b>Address</b> returns the SMTP prefix followed by 
        /// the current email address of that user. If the email address of the user is changed, 
        /// the method <b>Address</b> will return the new email address.</para>
        /// </remarks>
        bool AreValueReferencesAllowed { get; set;}
        /// <summary>
        /// Gets or sets the address text. When AreValueReferencesAllowed is true, a value holding a
        /// DN resolves to the referenced object's current address, so the returned text can differ
        /// from what was set.
        /// </summary>
        string Address { get; set;}
        /// <summary>
        /// Gets or sets whether this is the primary address of its type.
        /// </summary>
        bool IsPrimary { get;set;}
        /// <summary>
        /// Gets the address type, which is fixed when the address is created.
        /// </summary>
        ADM_EXCHANGE_ADDRTYPE_ENUM AddressType { get;}
        /// <summary>
        /// Gets the prefix that comes before the address value, which identifies its type or custom
        /// prefix.
        /// </summary>
        string Prefix { get; }
        /// <summary>
        /// Returns false with a reason in errorMessageArg when the address is not valid; call it
        /// before adding the address to a collection.
        /// </summary>
        bool IsValid(out string errorMessageArg);
        /// <summary>
        /// Returns the full proxy address string, with its prefix and address.
        /// </summary>
        string ToString();
    }
}
