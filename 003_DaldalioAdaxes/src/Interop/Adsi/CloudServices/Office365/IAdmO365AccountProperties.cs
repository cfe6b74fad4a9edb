/*
 * Holds the editable Microsoft 365 state of one account. Most settable values come with a
 * ModificationEnabled flag beside them, and the state moves into and out of property lists.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Contains the data associated with service principal in Office 365.
    /// </summary>
    [ComVisible(true)]
    [Guid("79A4AB8A-CE24-58FA-9D2A-69BF43813B19")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365AccountProperties
    {
        string Location { get; set; }

        bool LocationModificationEnabled { get; set; }

        IAdmO365License[] Licenses { get; }

        string ObjectId { get; }

        bool SignInBlocked { get; set; }

        bool SignInBlockedModificationEnabled { get; set; }

        bool RevokeAllLicenses { get; set; }

        string InitialPassword { get; set; }

        bool ContainsModifications { get; }

        /// <summary>
        /// Licenses has no setter. The members that take license input are this method, which takes
        /// given SKUs, and InitAllLicenses, which draws on a container.
        /// </summary>
        void InitLicenses(IAdmO365SkuInfo[] skusArg);

        void InitAllLicenses(IAdmO365Container o365ContainerArg, bool enabledOnlyArg);

        void SaveToPropertyList(IAdmPropertyList propertyList, bool saveModificationsOnly);

        /// <summary>
        /// Loading reads the ADSI IADsPropertyList, while SaveToPropertyList writes an
        /// IAdmPropertyList, so the two directions use different list types.
        /// </summary>
        void LoadFromPropertyList(IADsPropertyList propertyList, bool removePropertyEntries);
    }
}
