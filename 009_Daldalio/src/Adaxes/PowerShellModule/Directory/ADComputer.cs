using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
    /// <summary>
    /// Represents the Active Directory computer account.
    /// </summary>
    [TypeDescriptor(typeof(ADComputerTypeDescriptor))]
    public class ADComputer : ADAccount
    {
        /// <summary>
        /// Computer properties add to the ones inherited from ADAccount; the names are the
        /// shell-facing property names.
        /// </summary>
        internal const string DNSHostNamePropertyName = "DNSHostName";
        internal const string IPv4AddressPropertyName = "IPv4Address";
        internal const string IPv6AddressPropertyName = "IPv6Address";
        internal const string LocationPropertyName = "Location";
        internal const string ManagedByPropertyName = "ManagedBy";
        internal const string ManagedByListPropertyName = "ManagedByList";
        internal const string OperatingSystemPropertyName = "OperatingSystem";
        internal const string OperatingSystemHotfixPropertyName = "OperatingSystemHotfix";
        internal const string OperatingSystemServicePackPropertyName = "OperatingSystemServicePack";
        internal const string OperatingSystemVersionPropertyName = "OperatingSystemVersion";
        internal const string ServiceAccountPropertyName = "ServiceAccount";
        internal const string OwnersPropertyName = "Owners";

        /// <summary>
        /// Initializes a new instance of the <see cref="ADComputer"/> class.
        /// </summary>
        public ADComputer()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADComputer"/> class using the specified path.
        /// </summary>
        /// <param name="adsPath">The computer path.</param>
        public ADComputer(AdsPath adsPath)
            : base(adsPath)
        {
        }
    }
}
