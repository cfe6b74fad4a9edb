using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Represents an Active Directory SPML object type mapping table.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("502B4D40-6DA5-49df-B5BE-4AB80B27E78D")]
    public interface IAdmSpmlObjectTypeMap
    {
        /// <summary>
        ///     Gets the number of mappings in the table.
        /// </summary>
        int Count
        {
            // Upper bound for the zero-based index taken by GetMappingInfo.
            get;
        }

        /// <summary>
        ///     Adds an Active Directory object type mapping definition to the table.
        /// </summary>
        /// <param name="activeDirectoryType">
        ///     Active Directory object type.
        /// </param>
        /// <param name="spmlType">Target object type.</param>
        /// <param name="psoIdProperty">
        ///     Name of an SPML property that defines object IDs of this type.
        /// </param>
        void AddMapping(
            string activeDirectoryType, 
            string spmlType, 
            string psoIdProperty);

        /// <summary>
        ///     Removes an Active Directory object type mapping 
        ///     definition from the table.
        /// </summary>
        /// <param name="activeDirectoryType">
        ///     Active Directory object type.
        /// </param>
        void RemoveMapping(string activeDirectoryType);

        /// <summary>
        ///     Removes all Active Directory object type mapping 
        ///     definitions from the table.
        /// </summary>
        void Clear();

        /// <summary>
        ///     Gets Active Directory object type mapping information.
        /// </summary>
        /// <param name="index">
        ///      Zero-based index of a mapping in the table.
        /// </param>
        /// <param name="activeDirectoryType">
        ///     Active Directory object type.
        /// </param>
        /// <param name="spmlType">Target object type.</param>
        /// <param name="psoIdProperty">
        ///     Name of an SPML property that defines object IDs of this type.
        /// </param>
        void GetMappingInfo(int index, 
            out string activeDirectoryType, 
            out string spmlType, 
            out string psoIdProperty);

        /// <summary>
        ///     Gets the target object type for specified type of an Active 
        ///     Directory object.
        /// </summary>
        /// <param name="activeDirectoryType">
        ///     Active Directory object type.
        /// </param>
        /// <returns>Object type.</returns>
        string GetSpmlType(string activeDirectoryType);

        /// <summary>
        ///     Gets the name of an SPML property that holds the identifier of 
        ///     an object of this type.
        /// </summary>
        /// <param name="activeDirectoryType">
        ///     Active Directory object type.
        /// </param>
        /// <returns>Name of an identifier property.</returns>
        string GetPsoIdProperty(string activeDirectoryType);

        /// <summary>
        ///     Generates a serialized COM presentation of the mapping table 
        ///     to be stored as a property of a connector object.
        /// </summary>
        /// <returns>Serialized mapping table.</returns>
        object ToPropertyValue();
    }
}
