/*
 * AdmContainer extends AdmObject with container operations: binding, creating, deleting, copying,
 * moving and restoring child objects, enumerating direct children, and saving its filter and hints
 * to XML. Most of these first call EnsureObjectIsNotFastBound, so a fast-bound container is fully
 * bound before it is used as a parent or search base. RestoreHere finds a deleted object and
 * optionally its deleted descendants, restores the object, then restores the descendants, and
 * finally sends restore-complete notifications. The static AdmContainerHelper holds the bind,
 * delete, copy and enumerate logic, which reaches the container through IADsContainer and
 * IAdmObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.EventBus;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The serializer calls the static method with this name to get the XML type, so it must stay
	/// in step with GetSchema below.
	/// </summary>
	[XmlSchemaProvider("GetSchema")]
	public class AdmContainer : AdmObject, IAdmContainer, IADsContainer, IEnumerable, IEnumerable<IAdmTop>
	{
		public AdmContainer()
		{
		}

		public AdmContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

        /// <summary>
        /// Count is not supported and any read throws, so children can only be counted by
        /// enumerating them.
        /// </summary>
        public int Count
        {
            get { throw new NotSupportedException(); }
        }

		/// <summary>
		/// The stored array is written as filter elements by WriteXml and becomes type criteria in
		/// GetEnumeratorForChildren.
		/// </summary>
		public object Filter
		{
			get { return AdsiConvert.ToObject(filter); }
			set	{ filter = AdsiConvert.ToArray<string>(value); }
		}

		/// <summary>
		/// Hints are passed to child binding in GetObject and merged with objectClass and
		/// objectGuid as the attributes loaded during enumeration.
		/// </summary>
		public object Hints
		{
			get { return AdsiConvert.ToObject(hints); }
			set	{ hints = AdsiConvert.ToArray<string>(value); }
		}

		public object GetObject(string className, string relativeName)
		{
			// If the self object is fast-bound,
			// we must bind the container object here because it may not exist in the directory
			EnsureObjectIsNotFastBound();

			IADsContainer adsContainer = this;
			// The helper binds the child under this container's path and checks the child's class
			// against className.
			return AdmContainerHelper.GetObject(adsContainer, className, relativeName);
		}

		/// <summary>
		/// Builds a new child object under this container from a class name and an RDN, and sets
		/// objectClass on it before returning it.
		/// </summary>
		public object Create(string className, string relativeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(className, "className");
			ExceptionHelper.ThrowIfNullOrEmpty(relativeName, "relativeName");

			ClientContext bindContext = ObjectInfo.ClientContext;

			// For a fast-bound container with a GUID path, a cloned context with ADS_FAST_BIND
			// cleared is given to the new child, so the shared context of this container stays
			// unchanged. For other path types, the container itself is fully bound instead.
			if (bindContext != null && ObjectInfo.IsFastBound)
            {
                if (ObjectInfo.Path.PathType == AdsPathType.Guid)
                {
                    bindContext = bindContext.Clone();
                    bindContext.AuthOptions &= ~ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;
                }
                else
                {
                    EnsureObjectIsNotFastBound();
                }
			}

            // Only the first '=' is checked. "CN=" has its first '=' at index 2 and a length of 3,
            // so it is escaped. "CN=a=" has its first '=' at index 2, not 4, so it is left as is.
            if (relativeName.IndexOf('=') == (relativeName.Length - 1))
            {
                /*
                Workaround for the situation when the RDN has an empty value:
                ADsContainer.Create("user", "CN=")
                */
                relativeName = Rdn.Escape(relativeName);
			}

			// The child path is this container's path with the (possibly escaped) RDN added as the
			// leaf.
			AdsPath dnPath = ObjectInfo.Path.CreateChildPath(relativeName);

			string[] classes = new string[] { 
				className,
			};
			IAdmObject createdObject = AdmObjectBinder.CreateAppropriateObject(
				new AdmObjectInfo(dnPath, false, bindContext, Guid.Empty),
				classes,
				null);

			((IADs)createdObject).Put("objectClass", className);

			return createdObject;
		}

		/// <summary>
		/// The child is bound through GetObject, so the class check applies, and it is then deleted
		/// together with its whole subtree.
		/// </summary>
		public void Delete(string className, string relativeName)
		{
			AdmContainerHelper.DeleteObject(this, className, relativeName);
		}

		/// <summary>
		/// Binds the source object with this container's context and copies it under this
		/// container, keeping the source RDN when newName is empty.
		/// </summary>
		public object CopyHere(string sourcePath, string newName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(sourcePath, "sourcePath");

			// If the self object is fast-bound,
			// we must bind the container object here because it may not exist in the directory
			EnsureObjectIsNotFastBound();

			return AdmContainerHelper.CopyHere(this, sourcePath, newName);
		}

		public object MoveHere(string sourceName, string newName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(sourceName, "sourceName");

			// If the self object is fast-bound,
			// we must bind the container object here because it may not exist in the directory
			EnsureObjectIsNotFastBound();

			AdsPath boundObjectPath = new AdsPath(sourceName);
			// The source is bound without a client context. Only the result after the move is
			// rebound with this container's context and pipelined flag.
			IAdmObject boundObject = AdmObjectBinder.BindToObject(boundObjectPath, null, false, null);
			// Well-known containers cannot be moved. The check is made before any directory
			// change, so a refused move leaves everything untouched.
			if (WellKnownContainerManager.GetWellKnownContainer(boundObject.ObjectInfo.ObjectGuid) != null)
			{
				string objectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)boundObject);
				throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorWellKnownContainerMovedTemplate, objectName), ComHresult.FromWin32(8245));
			}

			AdsPath oldPath = boundObject.ObjectInfo.Path;
			string relativeName;
			if (!string.IsNullOrEmpty(newName))
			{
				// After the move the object must have the specified RDN.
				relativeName = AdsPath.RemoveBackslashesInDN(newName);
			}
			else
			{
				// The RDN remains the same when the object moves to the new location.
				DN dn = new DN(oldPath.DN);
				// With no new name, the leaf of the old DN is reused. For example,
				// "CN=Bob,OU=Sales,DC=x" keeps "CN=Bob".
				relativeName = dn.Leaf.ToString();
			}

			// The connector is picked by the source object's server, not this container's.
			IDirectoryConnector connector = AdmObject.GetDirectoryConnector(oldPath.Server);
			DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
			// The object is rebound at the path that MoveObject returns, because the old path no
			// longer points to it.
			AdsPath newPath = connector.MoveObject(oldPath, this.ObjectInfo.Path, relativeName, context);

			IAdmObject newObject = AdmObjectBinder.BindToObject(
				newPath,
				this.ObjectInfo.ClientContext,
				this.Pipelined,
				null);

			// Publish the event.
			EventBus.Instance.Publish(new ObjectMovedEvent(newObject.ObjectInfo));

			return newObject;
		}

		/// <summary>
		/// Restores a deleted object into this container, with an optional new RDN, and can also
		/// restore the deleted descendants that were removed along with it.
		/// </summary>
		public IAdmTop RestoreHere(string adsPathArg, string newRdnArg, bool restoreChildObjectsArg)
		{
            ExceptionHelper.ThrowIfNullOrEmpty(adsPathArg, "adsPathArg");

			// If the self object is fast-bound,
			// we must bind the container object here because it may not exist in the directory
			EnsureObjectIsNotFastBound();

			AdsPath objectPath = new AdsPath(adsPathArg);
			// A GUID path is resolved to the tombstone's path through a search of deleted objects.
			// If no match is found, the GUID path is kept and the bind below decides.
			if (objectPath.PathType == AdsPathType.Guid)
			{
				AdmSearchResult searchResult = DeletedObjectsHelper.FindDeletedObjectByGuid(objectPath.Guid);
				if (searchResult != null)
				{
					objectPath = searchResult.AdsPath;
				}
			}

            IAdmObject deletedObject = AdmObjectBinder.BindToObject(objectPath, this.ObjectInfo.ClientContext, false, null);
            // Binding to a live object works, so a separate check is needed to refuse objects that
            // are not deleted.
            if (!deletedObject.ObjectInfo.IsDeleted)
			{
				// Error "Object is not deleted."
				string objectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)deletedObject);
				throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorObjectNotDeletedTemplate, objectName), ComHresult.FromWin32(8245));
			}

			AdmSearchResult[] childObjectsToRestore = null;
			DateTime whenParentDeleted = DateTime.MinValue;
			// The descendant search uses the tombstone DN, and the parent's whenChanged serves as
			// its deletion time. Both are read before RestoreDirectoryObject, because restoring
			// the parent modifies it.
			if (restoreChildObjectsArg)
			{
                childObjectsToRestore = FindDeletedChildObjectsToRestore(deletedObject.ObjectInfo.DN);
				whenParentDeleted = (DateTime)((IADs)deletedObject).Get("whenChanged");
			}

            RestoreDirectoryObject(deletedObject, this, newRdnArg);

            // Children can only be restored after their parent exists again, so this runs after
            // the parent restore and only when the search found something.
            if (restoreChildObjectsArg && childObjectsToRestore != null && childObjectsToRestore.Length > 0)
            {
                RestoreChildObjects(deletedObject, childObjectsToRestore, whenParentDeleted);
            }

            // Publish the event.
            EventBus.Instance.Publish(new ObjectMovedEvent(deletedObject.ObjectInfo));

            var args = new RestoreObjectArgs(restoreChildObjectsArg);
            NotifyObjectRestoreComplete(deletedObject, args);

            return deletedObject;
        }

		public void PingIAdmContainer()
		{
		}

		/// <summary>
		/// The non-generic enumerator forwards to the generic one, so both follow the same binding
		/// and search rules.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<IAdmTop>)this).GetEnumerator();
		}

		IEnumerator<IAdmTop> IEnumerable<IAdmTop>.GetEnumerator()
		{
			// If enumerating this container we must bind it,
			// otherwise the directory will be searched from the root
			EnsureObjectIsNotFastBound();

			return AdmContainerHelper.GetEnumeratorForChildren(this);
		}

		#region IXmlSerializable Members

		protected override XmlQualifiedName XsdType
		{
            // This gives the same qualified name that GetSchema returns, so the instance and
            // static type views agree.
            get { return new XmlQualifiedName(xsdTypeAdsContainer, Namespaces.Adaxes); }
		}

		/// <summary>
		/// Filter elements are written after the base content, followed by hint elements. ReadXml
		/// expects exactly this order.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

            base.WriteXml(writer);

            if (filter != null)
            {
                WriteStringArray(writer, filter, elementFilter);
            }

            if (hints != null)
            {
                WriteStringArray(writer, hints, elementHint);
            }
        }

        /// <summary>
        /// The reader must sit just after the base content. Filter elements are read first, then
        /// hint elements. If hints come before filters, the filters are not read. A field whose
        /// elements are missing keeps its current value.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

            base.ReadXml(reader);

            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementFilter
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                filter = ReadStringArray(reader, elementFilter);
            }
            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementHint
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                hints = ReadStringArray(reader, elementHint);
            }
        }

        /// <summary>
        /// The new modifier hides the base class's static GetSchema, so the XmlSchemaProvider
        /// attribute on this class resolves to this version, which registers the core schema and
        /// returns the container type.
        /// </summary>
        public new static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(xsdTypeAdsContainer, Namespaces.Adaxes);
        }
        #endregion

		/// <summary>
		/// After the base creation, an object of class "container" (compared without regard to
		/// case) that sits under the configuration container gets an object id.
		/// </summary>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			base.CreateObject(writePropertiesContext);

			string className = AdsiHelper.GetObjectClassName(this);
			if (StringComparer.OrdinalIgnoreCase.Equals(className, "container"))
			{
				// do not call the IsFastBound property here
				DN configurationContainerDN = new DN(BackendInfo.Instance.ConfigurationContainerPath.DN);
				if (ObjectInfo.DN.IsDescendantOf(configurationContainerDN))
				{
					ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);
				}
			}
		}

		/// <summary>
		/// The pipelined wrapper is a container-specific type, so pipelined operations keep the
		/// container behaviour.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmContainerPipelined(this);
		}

		/// <summary>
		/// Data about children is collected before base.DeleteEntry, because the children are gone
		/// after it. Custom command permissions are marked only after the delete returns, so a
		/// failed delete marks nothing.
		/// </summary>
		protected override void DeleteEntry(bool deleteSubtree)
		{
			if (AdmRoleHelper.IsRolesContainer(this))
			{
				AdmRoleHelper.SaveLastKnownParentRolesInChildRoles(this);
			}

			if (ReportCategoriesRestorer.IsReportsOrReportOverviewsContainer(this))
			{
				ReportCategoriesRestorer.SaveForChildObjects(this);
			}

			IList<Guid> childCustomCommandIds = null;
			if (AdmCustomCommandHelper.IsCustomCommandContainer(this))
			{
				childCustomCommandIds = AdmCustomCommandHelper.GetChildCustomCommandIds(this);
			}

			base.DeleteEntry(deleteSubtree);

			if (childCustomCommandIds != null)
			{
				foreach (var childCustomCommandId in childCustomCommandIds)
				{
					AdmCustomCommandHelper.MarkCustomCommandPermissionsAsWaitingForDeletion(childCustomCommandId);
				}
			}
		}

		/// <summary>
		/// Null and empty items are skipped. For example, {"user","","group"} writes two elements
		/// and reads back as {"user","group"}.
		/// </summary>
		private static void WriteStringArray(XmlWriter writer, string[] items,
			string elementLocalName)
		{
            for (int i = 0; i < items.Length; ++i)
            {
                if (!string.IsNullOrEmpty(items[i]))
                {
                    writer.WriteElementString(elementLocalName, Namespaces.Adaxes, items[i]);
                }
            }
		}

        /// <summary>
        /// Reads consecutive elements with the given name and stops at the first other node.
        /// ReadElementString moves the reader past each element, so the loop ends.
        /// </summary>
        private static string[] ReadStringArray(XmlReader reader, string elementLocalName)
        {
			var items = new List<string>();
            while (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementLocalName
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                string current = reader.ReadElementString(elementLocalName, Namespaces.Adaxes);
                items.Add(current);
            }

			return items.ToArray();
        }

        /// <summary>
        /// Holds one deleted descendant: its deletion time (taken from whenChanged), its tombstone
        /// path, the GUID of its deleted parent, and its depth, where 0 means a direct child of the
        /// restored object.
        /// </summary>
        private struct DeletedObjectInfo
        {
            readonly DateTime whenDeleted;
            readonly AdsPath adsPath;
            readonly Guid parentGuid;
            readonly int hierarchyLevel;

			public DeletedObjectInfo(DateTime whenDeleted, AdsPath adsPath, Guid parentGuid, int hierarchyLevel)
            {
				if (adsPath == null)
				{
					throw new ArgumentNullException("adsPath");
				}

                this.whenDeleted = whenDeleted;
                this.adsPath = adsPath;
                this.parentGuid = parentGuid;
                this.hierarchyLevel = hierarchyLevel;
            }

            public DateTime WhenDeleted
            {
                get { return whenDeleted; }
            }

            public AdsPath AdsPath
            {
                get { return adsPath; }
            }

            public Guid ParentGuid
            {
                get { return parentGuid; }
            }

            public int HierarchyLevel
            {
                get { return hierarchyLevel; }
            }
        }

        /// <summary>
        /// Sorts newest deletion first. Ties are broken by lower depth first, so a parent comes
        /// before its child. For example, two entries at 10:00:05 with levels 1 and 0 order as
        /// level 0 then level 1, while 10:00:05 comes before 10:00:03.
        /// </summary>
        private class DeletedObjectInfoComparer : IComparer<DeletedObjectInfo>
        {
            public int Compare(DeletedObjectInfo x, DeletedObjectInfo y)
            {
                int deletedDiff = DateTime.Compare(y.WhenDeleted, x.WhenDeleted);
                if (deletedDiff == 0 && y.HierarchyLevel != x.HierarchyLevel)
                {
                    return x.HierarchyLevel - y.HierarchyLevel;
                }

                return deletedDiff;
            }
        }

        /// <summary>
        /// Restores the collected descendants in sorted order below their parents, then notifies
        /// each restored object. A failure is logged as an execution event and does not stop the
        /// loop.
        /// </summary>
        void RestoreChildObjects(IAdmObject parentObject, AdmSearchResult[] childObjects, DateTime whenParentDeleted)
        {
            if (parentObject == null)
            {
                throw new ArgumentNullException("parentObject");
            }

			if (childObjects == null)
			{
				throw new ArgumentNullException("childObjects");
			}

            var allDeleted = new List<DeletedObjectInfo>();

            // We cannot be sure when the parent was deleted,
            // so we use some lag here to avoid missing any deleted child objects.
            DateTime minWhenDeleted = whenParentDeleted - TimeSpan.FromHours(4);

            FindDeletedChildObjectsToRestore(parentObject.ObjectInfo.ObjectGuid, childObjects,
                minWhenDeleted, allDeleted, 0);

            if (allDeleted.Count == 0)
            {
                return;
            }

            // After sorting, the walk moves backward in time from the parent's deletion.
            allDeleted.Sort(new DeletedObjectInfoComparer());

            var restoredObjects = new List<IAdmObject>();

            // The maximum allowed gap between the deletion times of consecutive objects
            // depends on the directory type.
            TimeSpan maxLag = DirectoryType == Daldalio.Adaxes.Directory.DirectoryType.OnPremise
                                  ? TimeSpan.FromSeconds(6)
                                  : TimeSpan.FromSeconds(2);
            // The first gap is measured from the parent's deletion time, and each later gap from
            // the previously accepted entry.
            DateTime previouslyDeleted = whenParentDeleted;

            // Child objects of this container shouldn't be repeatedly bound.
            var boundObjects = new Dictionary<Guid, IAdmObject>();

            foreach (DeletedObjectInfo info in allDeleted)
            {
                // One gap that is too large stops the whole walk, not just this entry. For
                // example, on-premises, 12:00:00 followed by 11:59:53 is 7 seconds, more than 6,
                // so every later entry is skipped too.
                if (previouslyDeleted - info.WhenDeleted > maxLag)
                {
                    // One of the previous subtree parent objects hasn't been restored,
                    // so we don't need to restore this child.
                    break;
                }

                previouslyDeleted = info.WhenDeleted;
                IAdmObject parent;

                // A parent not seen yet is bound by GUID. Entries written during the walk hold
                // either the restored child or null, so descendants of a failed or skipped object
                // find a null parent.
                if (!boundObjects.ContainsKey(info.ParentGuid))
                {
                    parent = AdmObjectBinder.BindToObject(info.ParentGuid, null, false, null);
                    boundObjects[info.ParentGuid] = parent;
                }
                else
                {
                    parent = boundObjects[info.ParentGuid];
                }

                IAdmObject child = AdmObjectBinder.BindToObject(info.AdsPath, null, false, null);

                // A null parent marks this child as null too, so the skip spreads down the
                // subtree.
                if (parent == null)
                {
                    // The parent object was not restored, so this child is skipped.
                    boundObjects[child.ObjectInfo.ObjectGuid] = null;
                    continue;
                }
                
                // A COMException here is logged, and the child is recorded as null so its own
                // descendants are skipped.
                try
                {
                    RestoreDirectoryObject(child, parent, null);
                    restoredObjects.Add(child);
                    boundObjects[child.ObjectInfo.ObjectGuid] = child;
                }
                catch (COMException ex)
                {
                    boundObjects[child.ObjectInfo.ObjectGuid] = null;

                    string objectName = ObjectNameHelper.GetObjectNameForErrorMessage(info.AdsPath);
                    string message = string.Format(CultureInfo.CurrentCulture,
                                                   Strings.FailedToRestoreDeletedChildTemplate, objectName,
                                                   ex.Message);
                    AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(ex.HResult, MessageType.Error, message, null);
                    OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                }
            }

            // Notifications are sent only after all restores, so each handler sees the whole
            // restored subtree. Each failure is logged on its own.
            var restoreChildObjectsArgs = new RestoreObjectArgs(true);
            foreach (var obj in restoredObjects)
            {
                if (obj == null)
                {
                    // Must never happen.
                    continue;
                }

                try
                {
                    NotifyObjectRestoreComplete(obj, restoreChildObjectsArgs);
                }
                catch (COMException ex)
                {
                    string objectName = ObjectNameHelper.GetObjectNameForErrorMessage(obj.ObjectInfo.Path);
                    string message = string.Format(CultureInfo.CurrentCulture,
                                                   Strings.FailedToProcessRestoredChildTemplate, objectName,
                                                   ex.Message);
                    AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(ex.HResult, MessageType.Error, message, null);
                    OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                }
            }
        }

        /// <summary>
        /// While RestoreInto runs, the object's execution events are passed on to this container's
        /// listeners. The finally block unsubscribes even on failure, so handlers do not pile up on
        /// the object.
        /// </summary>
        private void RestoreDirectoryObject(IAdmObject objectToRestore, IAdmObject newParent, string newRdn)
        {
            var objectNotifier = objectToRestore as IExecutionEventNotifier;
            if (objectNotifier != null)
            {
                objectNotifier.ExecutionEventOccur += RestoreChildObject_ExecutionEventOccur;
            }

            try
            {
                ((IRestoreDirectoryObject)objectToRestore).RestoreInto(newParent, newRdn);
            }
            finally
            {
                if (objectNotifier != null)
                {
                    objectNotifier.ExecutionEventOccur -= RestoreChildObject_ExecutionEventOccur;
                }
            }
        }

        /// <summary>
        /// Uses the same subscribe and unsubscribe pattern as RestoreDirectoryObject, around
        /// NotifyRestoreComplete.
        /// </summary>
        private void NotifyObjectRestoreComplete(IAdmObject objectToRestore, RestoreObjectArgs restoreArgs)
        {
            var objectNotifier = objectToRestore as IExecutionEventNotifier;
            if (objectNotifier != null)
            {
                objectNotifier.ExecutionEventOccur += RestoreChildObject_ExecutionEventOccur;
            }

            try
            {
                ((IRestoreDirectoryObject)objectToRestore).NotifyRestoreComplete(restoreArgs);
            }
            finally
            {
                if (objectNotifier != null)
                {
                    objectNotifier.ExecutionEventOccur -= RestoreChildObject_ExecutionEventOccur;
                }
            }
        }

        /// <summary>
        /// Searches tombstones from the partition root for objects whose lastKnownParent matches
        /// the given DN, loading only whenChanged and objectGuid. Results are fetched in pages of
        /// 500 and all collected before the search results are disposed.
        /// </summary>
        private AdmSearchResult[] FindDeletedChildObjectsToRestore(DN dnParent)
        {
            if (dnParent == null)
            {
                throw new ArgumentNullException("dnParent");
            }

            DN dnPartition = AdsiHelper.GetObjectPartitionDN(dnParent);
            string serverName = AdsiHelper.GetObjectReplicaServerName(dnPartition);
            var adsPath = new AdsPath("Adaxes", serverName, dnPartition.ToString());

            using (var searchResults = DirectorySearcherBuilder.Default(this.ObjectInfo.ClientContext, false, adsPath)
                .Tombstone(true)
                .PageSize(500)
                .PropertiesToLoad(new[] { "whenChanged", "objectGuid" })
                .Criteria(Criteria.Create("lastKnownParent", new[] { dnParent.ToString() }, "*"))
                .Build()
                .ExecuteSearch())
            {
                AdmSearchResult[] resultsArray = searchResults.FetchAll();
                return resultsArray;
            }
        }

        /// <summary>
        /// Walks depth first. Each accepted result is added, then its own deleted children are
        /// searched and walked with the level raised by one. This runs one directory search for
        /// every accepted object.
        /// </summary>
        private void FindDeletedChildObjectsToRestore(Guid parentObjectGuid, AdmSearchResult[] childObjects,
            DateTime minWhenDeleted, List<DeletedObjectInfo> result, int hierarchyLabel)
        {
			if (result == null)
			{
				throw new ArgumentNullException("result");
			}

            if (childObjects == null)
			{
				return;
			}

            foreach (var res in childObjects)
            {
                if (res == null || !res.ContainsProperty("whenChanged"))
                {
                    // Must never happen
                    continue;
                }

                var whenDeleted = (DateTime)res.Properties["whenChanged"].Value;
                // Entries deleted before the cut-off, or without objectGuid, are skipped together
                // with their whole subtree, since the recursion happens only below accepted
                // entries.
                if (whenDeleted < minWhenDeleted || !res.ContainsProperty("objectGuid"))
                {
                    continue;
                }

                // The raw objectGuid bytes become the parent GUID of the next level, which the
                // restore loop later uses to find the parent.
                var currentGuid = (byte[])res.Properties["objectGuid"].Value;
                var info = new DeletedObjectInfo(whenDeleted, res.AdsPath, parentObjectGuid, hierarchyLabel);
                result.Add(info);

                var childSearchResults = FindDeletedChildObjectsToRestore(new DN(res.AdsPath.DN));
                if ((childSearchResults != null) && (childSearchResults.Length > 0))
                {
                    FindDeletedChildObjectsToRestore(new Guid(currentGuid), childSearchResults,
                        minWhenDeleted, result, hierarchyLabel + 1);
                }
            }
        }

        /// <summary>
        /// Passes a restored object's execution events on as this container's own events.
        /// </summary>
        void RestoreChildObject_ExecutionEventOccur(object sender, ExecutionEventOccurEventArgs args)
        {
            OnExecutionEventOccur(args);
        }
        #region Private members

        /// <summary>
        /// Both stay null until they are set through the properties or read from XML. When null,
        /// WriteXml leaves them out.
        /// </summary>
        string[] filter;
        string[] hints;

        /// <summary>
        /// The XML type name shared by XsdType and GetSchema.
        /// </summary>
        const string xsdTypeAdsContainer = "AdmContainer";

		// serializable elements
		const string elementFilter = "filter";
		const string elementHint = "hint";

        #endregion
    }

    /// <summary>
    /// Shared container logic. Each method casts the container to IAdmObject, so it must implement
    /// both interfaces.
    /// </summary>
    internal static class AdmContainerHelper
    {
        /// <summary>
        /// Binds the child with the container's context, pipelined flag and hints. A null className
        /// skips the class check, which compares names without regard to case.
        /// </summary>
        public static object GetObject(IADsContainer container, string className, string relativeName)
        {
			ExceptionHelper.ThrowIfNullOrEmpty(relativeName, "relativeName");

            IAdmObject thisObject = (IAdmObject)container;

			IAdmTop result = AdmObjectBinder.BindToObject(
				thisObject.ObjectInfo.Path.CreateChildPath(relativeName),
				thisObject.ObjectInfo.ClientContext,
				thisObject.Pipelined,
                AdsiConvert.ToArray<string>(container.Hints));

			if (className != null && !StringComparer.OrdinalIgnoreCase.Equals(((IADs)result).Class, className))
			{
				throw new ComExceptionBuilder(-2147463160, null).CreateException();
			}

			return result;
        }

        public static void DeleteObject(IADsContainer container, string className, string relativeName)
        {
			IAdmTop result = (IAdmTop)container.GetObject(className, relativeName);
			((IADsDeleteOps)result).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
		}

        /// <summary>
        /// Builds a one-level search under the container, with the same page size and referral
        /// option as the container. It loads objectClass and objectGuid plus any hints, and uses
        /// the filter as type criteria when one is set.
        /// </summary>
        public static IEnumerator<IAdmTop> GetEnumeratorForChildren(IADsContainer container)
        {
            IAdmObject thisObject = (IAdmObject)container;

            string[] hints = AdsiConvert.ToArray<string>(container.Hints);
            string[] requiredAttributes = new[] { "objectClass", "objectGuid" };
            Criteria criteria = null;
            if (container.Filter != null)
            {
                criteria = new Criteria().AddTypes(AdsiConvert.ToArray<string>(container.Filter));
            }
            var searcher =
                new DirectorySearcherBuilder(thisObject.ObjectInfo.ClientContext, thisObject.Pipelined)
                    .BaseObjectPath(thisObject.ObjectInfo.Path)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                    // in the search preferences, pass the same options as to the parent object
                    .PageSize((int)((IADsObjectOptions)thisObject).GetOption(ADS_OPTION_ENUM.ADS_OPTION_PAGE_SIZE))
                    .ReferralChasing((ADS_CHASE_REFERRALS_ENUM)((IADsObjectOptions)thisObject).GetOption(ADS_OPTION_ENUM.ADS_OPTION_REFERRALS))
                    .DNRecover(new AdmObjectDNRecover(thisObject))
                    .AddPropertiesToLoad(!hints.IsNullOrEmpty() 
                        ? AdsiHelper.MergeAttributeNames(hints, requiredAttributes)
                        : requiredAttributes)
                    .Criteria(criteria)
                    .Build();

            return new SearchResultEnumerator(searcher, thisObject.ObjectInfo.ClientContext, thisObject.Pipelined);
        }

        /// <summary>
        /// The source's resolved path supplies the default leaf, so a GUID source path still yields
        /// its real RDN. The copy's target path is built under obj and passed to Copy on the source
        /// object.
        /// </summary>
        public static object CopyHere(IAdmObject obj, string sourcePath, string newName)
        {
			// bind to the object to copy
			AdsPath dnPath = new AdsPath(sourcePath);
			IAdmObject childObject = AdmObjectBinder.BindToObject(dnPath, obj.ObjectInfo.ClientContext, obj.Pipelined, null);

			// prepare params for Copy()
			dnPath = childObject.ObjectInfo.Path;
			string childName;
			if (!string.IsNullOrEmpty(newName))
			{
                // copy with new name
				childName = AdsPath.RemoveBackslashesInDN(newName);
			}
			else
			{
				// copy without new name
                DN dn = new DN(dnPath.DN);
	            childName = dn.Leaf.ToString();
			}

			AdsPath normalizedPath = obj.ObjectInfo.Path.CreateChildPath(childName);
            
			// call the original Copy
			return childObject.Copy(normalizedPath.ToString());
        }
    }
}
