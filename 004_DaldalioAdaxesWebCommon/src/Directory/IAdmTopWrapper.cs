/*
 * Declares the wrapper around one directory object that the web layer works through. It exposes
 * the object's class and name, reads property values with optional conversion, changes the object
 * by delete, restore, move, copy and child creation, runs custom commands, starts searches rooted
 * at it, and converts it to a DirectoryObject. Many reads come in synchronous and asynchronous
 * pairs, and several changing operations report their outcome as an OperationResult.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Common.Parameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmTopWrapper
    {
        string Class { get; }
        Rdn Name { get; }
        bool IsBackendObject { get; }

        System.Threading.Tasks.Task<OperationResult> DeleteAsync();
        System.Threading.Tasks.Task<OperationResult> RestoreHereAsync(DirectoryObjectKey objectToRestore, string newName);
        
        System.Threading.Tasks.Task<OperationResult> ExecuteCustomCommandAsync(IAdmCustomCommandWrapper customCommandWrapper, ParameterBaseValue[] parameters, bool allowValueReference);
        System.Threading.Tasks.Task<OperationResult> ExecuteCustomCommandAsync(Guid customCommandId);
        
        IDirectorySearcher FindChildObject(bool deep);
        IDirectorySearcher FindSelf();
        DirectoryObject ToDirectoryObject(CreateDirectoryObjectParameters createObjectParams);
        System.Threading.Tasks.Task<DirectoryObject> ToDirectoryObjectAsync(CreateDirectoryObjectParameters createObjectParams);

        System.Threading.Tasks.Task<object[]> GetPropertyValuesAsync(string propertyName);
        System.Threading.Tasks.Task<object[]> GetPropertyValuesAsync(string propertyName, bool convertValues);
        object[] GetPropertyValues(string propertyName);
        object[] GetPropertyValues(string propertyName, bool convertValues);
        System.Threading.Tasks.Task<DirectoryPropertyCollection> GetPropertiesAsync(string[] propertyNames);
        string[] GetAllCachedPropertyNames();
        System.Threading.Tasks.Task<object[]> GetAllPropertyValuesAsync(string propertyName);
        object[] GetAllPropertyValues(string propertyName);

        /// <summary>
        /// Changing and sending are split: PutModifications takes the changes, and SetInfoAsync is
        /// the later call that sends them.
        /// </summary>
        void PutModifications(ICollection<DirectoryPropertyModification> modifications);

        System.Threading.Tasks.Task<DirectoryObjectAllowedOperations> GetAllowedOperations();
        IAdmTopWrapper CreateChild(string objectName, string objectType);

        System.Threading.Tasks.Task<OperationResult> MoveHereAsync(IAdmTopWrapper movingObject);
        IAdmTopWrapper CopyHere(string sourcePath);
        
        // Sends the changes to server.
        System.Threading.Tasks.Task<OperationResult> SetInfoAsync();
        
        /// <summary>
        /// Gives access to the underlying IAdmTop for calls that the wrapper does not expose.
        /// </summary>
        IAdmTop GetWrappedObject();
        string GetDisplayName();
        string GetObjectDN();
        System.Threading.Tasks.Task<NtdsSystemFlags> GetSystemFlags();
        System.Threading.Tasks.Task<object> TryGetExchangeCapacity();
    }
}
