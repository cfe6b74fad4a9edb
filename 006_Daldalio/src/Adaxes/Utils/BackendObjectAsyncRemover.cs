/*
 * Removes directory objects in the background. Each object is first moved under a holding
 * container named by baseObjectRdn, and is later deleted there on a separate thread. The
 * constructor makes sure the container exists. ForReplicatedPartition builds a single instance for
 * the replicated partition on first use. DeleteObjectsAsync moves one object at once and queues
 * its deletion. InsureAllObjectsDeleted queues deletion of every direct child still left in the
 * container. The nested task deletes depth-first, children before parents, and retries once after
 * clearing deletion protection when access is denied.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi.Search;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
    internal class BackendObjectAsyncRemover
    {
        private const string baseObjectRdn = "CN=Objects to Remove";
        private readonly AdsPath baseObjectPath;

        /// <summary>
        /// Lazy delays building the instance, and so creating the container, until
        /// ForReplicatedPartition is first read; its default mode runs the factory only once across
        /// threads.
        /// </summary>
        private static readonly Lazy<BackendObjectAsyncRemover> forReplicatedPartition =
            new Lazy<BackendObjectAsyncRemover>(CreateReplicatedPartition);

        public BackendObjectAsyncRemover(AdsPath baseObjectPath)
        {
            this.baseObjectPath = baseObjectPath;
            // Construction touches the directory, because it creates an object of class
            // "container" at this path if none exists.
            AdsiHelper.EnsureObjectExists(baseObjectPath, "container", null);
        }

        public static BackendObjectAsyncRemover ForReplicatedPartition
        {
            get
            {
                return forReplicatedPartition.Value;
            }
        }

        public void InsureAllObjectsDeleted()
        {
            List<AdsPath> adsPaths = new List<AdsPath>();
            // Only the paths of direct children are gathered here, with no properties loaded;
            // their subtrees are removed later by the task.
            foreach (AdmSearchResult result in DirectorySearcherBuilder.Default(baseObjectPath)
                                                                       .DoNotLoadProperties()
                                                                       .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                                                                       .Build())
            {
                adsPaths.Add(result.AdsPath);
            }

            var task = new DeletionGarbageObjectsTask(adsPaths);
            TaskManager.Instance.ExecuteTaskAsync(task);
        }

        public void DeleteObjectsAsync(string sourceDN)
        {
            var dn = new DN(sourceDN);
            // The moved object keeps its naming attribute type but takes a GUID as its value, so
            // two objects called "OU=Sales" can both wait in the container as "OU=<guid>" without
            // a name clash.
            string tempRdn = dn.Leaf.Type + "=" + Guid.NewGuid().ToString();
            var sourcePath = new AdsPath(baseObjectPath.Server, sourceDN);

            // The move completes before this method returns, and the moved object's new path is
            // what gets queued.
            IAdmObject result = (IAdmObject)((IADsContainer)AdmObjectBinder.BindToObject(baseObjectPath, null, false, null)).MoveHere(sourcePath.ToString(), tempRdn);

            var task = new DeletionGarbageObjectsTask(new[] { result.ObjectInfo.Path});
            TaskManager.Instance.ExecuteTaskAsync(task);
        }

        private static BackendObjectAsyncRemover CreateReplicatedPartition()
        {
            return new BackendObjectAsyncRemover(BackendInfo.Instance.ReplicatedPartition.PartitionPath.CreateChildPath(BackendObjectAsyncRemover.baseObjectRdn));
        }

        private class DeletionGarbageObjectsTask : Task
        {
            private readonly IEnumerable<AdsPath> adsPaths;

            public DeletionGarbageObjectsTask(IEnumerable<AdsPath> adsPaths)
            {
                this.adsPaths = adsPaths;
            }

            public override TaskExecutionMode ExecutionMode
            {
                get { return TaskExecutionMode.SeparateThread; }
            }

            public override void Execute()
            {
                foreach (AdsPath path in adsPaths)
                {
                    DeleteObject(path);
                }
            }

            private static void DeleteObject(AdsPath adsPath)
            {
                // The method recurses into each direct child first, so every descendant is deleted
                // before its parent.
                foreach (AdmSearchResult result in DirectorySearcherBuilder.Default(adsPath)
                                                                           .DoNotLoadProperties()
                                                                           .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                                                                           .Build())
                {
                    DeleteObject(result.AdsPath);
                }

                IAdmObject obj = AdmObjectBinder.BindToObject(adsPath, null, false, null);
                try
                {
                    ((IADsDeleteOps)obj).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
                catch (DirectoryComException exception)
                {
                    // Only access denied is handled here. Any other error propagates, which also
                    // ends Execute's loop and leaves the remaining queued paths undeleted.
                    if (exception.ErrorCode != unchecked((int)0x80070005))//E_ACCESSDENIED
                    {
                        throw;
                    }
                    //additional check for objects with protection.
                    ((IADs)obj).Put("adm-ProtectedFromDeletion", false);
                    ((IADs)obj).SetInfo();
                    ((IADsDeleteOps)obj).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
            }
        }
    }
}
