using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    /// Provides properties to access the Active Directory to SPML property mapping table.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("367FCDCE-DF20-4ace-AE57-6B99AA15CFA5")]
    public interface IAdmSpmlPropertyMap
    {
        /// <summary>
        /// Gets the number of mapping definitions in the table.
        /// </summary>
        int Count
        {
            // Upper bound for the zero-based index taken by GetMappingInfo.
            get;
        }

        /// <summary>
        /// Adds an attribute mapping definition to the table.
        /// </summary>
        /// <param name="activeDirectoryType">
        /// Active Directory object type.
        /// </param>
        /// <param name="activeDirectoryProperty">
        /// Active Directory attribute name.
        /// </param>
        /// <param name="spmlProperty">SPML property name.</param>
        void AddMapping(string activeDirectoryType, string activeDirectoryProperty, string spmlProperty);

        /// <summary>
        /// Removes an attribute mapping definition from the table.
        /// </summary>
        /// <param name="activeDirectoryType">
        /// Active Directory object type.
        /// </param>
        /// <param name="activeDirectoryProperty">
        /// Active Directory attribute name.
        /// </param>
        void RemoveMapping(string activeDirectoryType, string activeDirectoryProperty);

        /// <summary>
        /// Removes all property mapping definitions from the table.
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets Active Directory attribute mapping information.
        /// </summary>
        /// <param name="index">
        /// Zero-based index of a mapping in the table.
        /// </param>
        /// <param name="activeDirectoryType">
        /// Active Directory object type.
        /// </param>
        /// <param name="activeDirectoryProperty">
        /// Active Directory attribute name.
        /// </param>
        /// <param name="spmlProperties">
        /// SPML property name.
        /// </param>
        void GetMappingInfo(
            int index,
            out string activeDirectoryType,
            out string activeDirectoryProperty,
            [MarshalAs(UnmanagedType.Struct)] out object spmlProperties);

        /// <summary>
        /// Gets the name of an SPML property that corresponds to the specified Active Directory attribute.
        /// </summary>
        /// <param name="activeDirectoryType">
        /// Active Directory object type.
        /// </param>
        /// <param name="activeDirectoryProperty">
        /// Active Directory attribute name.
        /// </param>
        /// <returns>
        /// SPML property name.
        /// </returns>
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetSpmlProperties(string activeDirectoryType, string activeDirectoryProperty);
        
        /// <summary>
        ///     Generates a serialized COM presentation of the mapping table to be stored as a property of a connector object.
        /// </summary>
        /// <returns>Serialized mapping table.</returns>
        object ToPropertyValue();
    }
}
