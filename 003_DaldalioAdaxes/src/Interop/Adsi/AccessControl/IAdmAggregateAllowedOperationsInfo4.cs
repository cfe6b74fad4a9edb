using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    // ReSharper disable once InconsistentNaming
    [ComVisible(true)]
    [Guid("974C096D-B4CB-44BE-88F9-44016EE0F049")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAggregateAllowedOperationsInfo4 : IAdmAggregateAllowedOperationsInfo3
    {
        //Checks whether objects of specifed class can have specified properties
        //modified. This method has limited functionality. Specifying only
        //standard attributes for object type ("samAccountName", "distinguishedName",
        //"objectClass", etc.) may produce incorrect results because only custom
        //attributes may be allowed/denied to be modified by ACEs in this info.
        //If you specify standard attribtes ACEs from this info may be ignored and
        //result may be based just on general security information (ObjectType,
        //IntendedAdObjectTypes, AssociatedWitAdObject access rights).
        //In most cases if ACE objects info is populated with property sets
        //("Manage Property Sets"), then this method will not work at all.
        bool CanPropertyOfObjectTypeBeModified(string objectTypeArg, string propertyNameArg);


        /// <summary>
        /// Each of these returns the names of object types for which the named operation is allowed
        /// by this aggregated info.
        /// </summary>
        string[] GetObjectTypesAllowedToBeCreated();
        string[] GetObjectTypesAllowedToBeDeleted();
        string[] GetObjectTypesAllowedToBeRenamed();
        string[] GetObjectTypesAllowedToBeRestoredFromDeleted();
        /// <summary>
        /// As with the property check above, results come from the security information gathered in
        /// this info, not from the directory itself.
        /// </summary>
        string[] GetObjectTypesAllowedToBeMoved();

        //just pinning unused method 
        void PindIAdmAggregateAllowedOperationsInfo4();
    }
}
