/*
 * Wraps a remote list-items collection behind IAdmListItemsWrapper and turns its raw items and
 * search rows into ListItem entities and plain data objects. Every remote call translates a
 * RemotingException into RemoteObjectDetachedException with the same message, and several also
 * pass COM errors through adsiConvert.NormalizeException. GetItems makes two round trips: it
 * fetches the raw items, derives a property list from the item types present, fetches column
 * values under the holder's ColumnValuesSyncRoot lock, and then builds one entity per item by
 * type. Column reads, item-type queries and column resets take that lock; paging, counting,
 * removal, abort and ping do not. The remaining classes are the value objects these calls hand
 * back: type info, row values, styles, and entities for approval requests, log records, custom
 * items, favorites and scheduled reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Core.ListItems
{
    /// <summary>
    /// Keeps no item data of its own: each call goes to itemsHolder.Items, and the other fields
    /// only serve to convert results or build entities.
    /// </summary>
    public class AdmListItemsWrapper : IAdmListItemsWrapper
    {
        /// <summary>
        /// The holder is shared with anything that got it from GetRawValue; its
        /// ColumnValuesSyncRoot serializes the column, type and reset calls of every wrapper built
        /// on the same holder.
        /// </summary>
        private AdmListItemsSyncHolder itemsHolder;
        /// <summary>
        /// The same remote object as itemsHolder.Items, cast once in the constructor so paging
        /// calls go through its iterator interface; a collection without that interface fails at
        /// construction with InvalidCastException.
        /// </summary>
        private IAdmListItemIterator iterator;

        /// <summary>
        /// Asked by GetPropertiesToFetchListItems for the base property list, and passed to the
        /// directory object factory with each directory-object row, so both ends work from the same
        /// parameters.
        /// </summary>
        private CreateDirectoryObjectParameters createDirectoryObjectParameters;
        private IAdsiConvert adsiConvert;
        private IDirectoryObjectFactory directoryObjectFactory;
        private ILogger logger;
        private INtdsServiceSchema schema;

        /// <summary>
        /// Creates a fresh holder around items; use the other constructor to share an existing
        /// holder, and whatever lock it carries, between wrappers.
        /// </summary>
        public AdmListItemsWrapper(IAdmListItems items, CreateDirectoryObjectParameters createDirectoryObjectParameters, IAdsiConvert adsiConvert, IDirectoryObjectFactory directoryObjectFactory, ILogger logger, INtdsServiceSchema schema)
            :this(new AdmListItemsSyncHolder(items), createDirectoryObjectParameters, adsiConvert, directoryObjectFactory, logger, schema)
        {
        }

        public AdmListItemsWrapper(AdmListItemsSyncHolder itemsHolder, CreateDirectoryObjectParameters createDirectoryObjectParameters, IAdsiConvert adsiConvert, IDirectoryObjectFactory directoryObjectFactory, ILogger logger, INtdsServiceSchema schema)
        {
            // All six dependencies are required, and each null is rejected here with the
            // parameter's name instead of failing later inside a remote call.
            if (itemsHolder == null)
            {
                throw new ArgumentNullException("itemsHolder");
            }

            if (createDirectoryObjectParameters == null)
            {
                throw new ArgumentNullException("createDirectoryObjectParameters");
            }

            if (adsiConvert == null)
            {
                throw new ArgumentNullException("adsiConvert");
            }

            if (directoryObjectFactory == null)
            {
                throw new ArgumentNullException("directoryObjectFactory");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }


            this.itemsHolder = itemsHolder;
            this.iterator = (IAdmListItemIterator)itemsHolder.Items;
            this.createDirectoryObjectParameters = createDirectoryObjectParameters;
            this.adsiConvert = adsiConvert;
            this.directoryObjectFactory = directoryObjectFactory;
            this.logger = logger;
            this.schema = schema;
        }

        public bool Completed
        {
            get
            {
                // The pattern used by the remote calls here: a RemotingException becomes
                // RemoteObjectDetachedException carrying the original message, and any other
                // exception passes through unchanged.
                try
                {
                    return this.itemsHolder.Items.Completed;
                }
                catch (RemotingException ex)
                {
                    throw new RemoteObjectDetachedException(ex.Message);
                }
            }
        }

        public bool Aborted
        {
            get
            {
                try
                {
                    return this.itemsHolder.Items.Aborted;
                }
                catch (RemotingException ex)
                {
                    throw new RemoteObjectDetachedException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns null when the remote side reports no error. A COMException is normalized through
        /// adsiConvert, and any other exception is returned exactly as received.
        /// </summary>
        public Exception GenerationException
        {
            get
            {
                Exception exception;

                try
                {
                    // The remote value is cast straight to Exception, so anything that is neither
                    // null nor an Exception throws InvalidCastException here rather than being
                    // returned.
                    exception = (Exception)this.itemsHolder.Items.GenerationException;
                }
                catch (RemotingException ex)
                {
                    throw new RemoteObjectDetachedException(ex.Message);
                }

                if (exception == null)
                {
                    return null;
                }

                COMException comException = exception as COMException;
                if (comException != null)
                {
                    return this.adsiConvert.NormalizeException(comException);
                }

                return exception;
            }
        }

        /// <summary>
        /// Optional. When it is null, custom items fall back to the name and adm-ObjectType
        /// attributes in both GetPropertiesToFetchListItems and CreateListItems, so those two
        /// places must stay in step.
        /// </summary>
        public ICustomListItemEntityFactory CustomListItemEntityFactory
        {
            get; 
            set;
        }

        /// <summary>
        /// The flag is passed straight through and the remote side decides whether an incomplete
        /// generation throws; unlike GetCount, COM errors are not normalized here.
        /// </summary>
        public int[] GetAllItemIDs(bool throwIfGenerationNotCompleteArg)
        {

            try
            {
                return this.itemsHolder.Items.GetAllItemIDs(throwIfGenerationNotCompleteArg);
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }

        /// <summary>
        /// Pages through the iterator's remote cursor, which Reset also acts on. Unlike the column
        /// reads, this call takes no lock.
        /// </summary>
        public int[] GetNextIDs(int pageSizeArg)
        {
            try
            {
                return iterator.GetNextIDs(pageSizeArg);
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }

        public void Reset()
        {
            try
            {
                iterator.Reset();
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards the abort request; Completed and Aborted report the remote flags afterwards.
        /// </summary>
        public void Abort()
        {
            try
            {
                this.itemsHolder.Items.Abort();
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one ListItemValues per entry the remote call gives back, in the same order, so
        /// callers can match rows to itemIDs by index only if the remote call keeps that order.
        /// </summary>
        public ListItemValues[] GetColumnValues(int[] itemIDs, object[] columns)
        {
            if (itemIDs == null)
            {
                throw new ArgumentNullException("itemIDs");
            }

            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }


            // Runs under ColumnValuesSyncRoot, and COM errors already arrive normalized from
            // GetRawColumnValues.
            IAdmSearchResult[] searchResults = GetRawColumnValues(itemIDs, columns);


            var results = new ListItemValues[searchResults.Length];
            for (var i = 0; i < searchResults.Length; i++)
            {
                // This converts each raw result so its properties and ADS path can be read. A null
                // entry, e.g. a removed item, gets an empty row, as ListViewDataProvider fills blanks.
                if (searchResults[i] == null)
                {
                    // The row still needs a non-null collection because the ListItemValues
                    // constructor rejects null properties; its ADS path stays null.
                    results[i] = new ListItemValues(new AdmSearchResultPropertyCollection(), null);
                    continue;
                }
                var searchResult = AdmSearchResult.ToAdmSearchResult(searchResults[i]);
                results[i] = new ListItemValues(searchResult.Properties, searchResult.AdsPath);
            }

            return results;
        }


        /// <summary>
        /// Makes two remote round trips. The first gets the items, which supply types, IDs and
        /// styles. The second gets column values for the same IDs, using a property list built from
        /// those types. CreateListItems then pairs admItems[i] with searchResults[i], so the second
        /// array must be at least as long as the first and in the same order.
        /// </summary>
        public ListItem[] GetItems(int[] itemIDs)
        {
            if (itemIDs == null)
            {
                throw new ArgumentNullException("itemIDs");
            }

            IAdmListItem[] admItems;

            try
            {
                // Unlike the column fetch below, this call is made outside ColumnValuesSyncRoot.
                admItems = this.itemsHolder.Items.GetItems(itemIDs);
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }

            // The property list depends on which item types came back, so it can only be built
            // after the first call returns.
            var propertiesToFetch = GetPropertiesToFetchListItems(admItems);
            var searchResults = GetRawColumnValues(itemIDs, propertiesToFetch);

            return CreateListItems(admItems, searchResults);
        }

        /// <summary>
        /// The flag goes to the remote count unchanged. Both COM failures, which are normalized
        /// through adsiConvert, and remoting failures are translated here.
        /// </summary>
        public int GetCount(bool throwIfGenerationNotComplete)
        {
            try
            {
                return this.itemsHolder.Items.GetCount(throwIfGenerationNotComplete);
            }
            catch (COMException ex)
            {
                throw this.adsiConvert.NormalizeException(ex);
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }

        /// <summary>
        /// Builds one ListItemTypeInfo per type group in the order returned. Groups whose type
        /// matches no case are dropped, so the result can be shorter than typeInfos; for example,
        /// three groups, one of an unrecognized type, yield two entries.
        /// </summary>
        public ListItemTypeInfo[] GetItemTypes(int[] itemIDs)
        {
            if (itemIDs == null)
            {
                throw new ArgumentNullException("itemIDs");
            }


            IAdmListItemTypeInfo[] typeInfos;

            try
            {
                // Shares ColumnValuesSyncRoot with column reads and resets, so through this holder
                // a type query never runs alongside them.
                lock (this.itemsHolder.ColumnValuesSyncRoot)
                {
                    typeInfos = this.itemsHolder.Items.GetItemTypes(itemIDs);
                }
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }

            var result = new List<ListItemTypeInfo>(typeInfos.Length);

            for (var i = 0; i < typeInfos.Length; i++)
            {
                var typeInfo = typeInfos[i];

                ListItemTypeInfo listItemTypeInfo;
                switch (typeInfo.ItemType)
                {
                    case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_DIRECTORYOBJECT:
                        {
                            // The subtype stays null when the remote side gives no object class;
                            // otherwise the class name is resolved to a type code through the
                            // schema, falling back to General.
                            DirectoryObjectEntitySubtype subtype = null;
                            var objectType = (string)typeInfo.SubType;
                            if (!string.IsNullOrEmpty(objectType))
                            {
                                subtype = new DirectoryObjectEntitySubtype(this.GetDirectoryObjectTypeCode(objectType),
                                                                           objectType);
                            }
                            listItemTypeInfo = new ListItemTypeInfo(typeInfo.Count, ListItemEntityType.DirectoryObject,
                                                                    subtype);
                        }
                        break;
                    case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_APPROVALREQUEST:
                        // Approval request and log record groups carry the remote SubType through
                        // unchanged; custom groups carry no subtype at all.
                        listItemTypeInfo = new ListItemTypeInfo(typeInfo.Count, ListItemEntityType.ApprovalRequest,
                                                                typeInfo.SubType);
                        break;
                    case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_LOG_RECORD:
                        listItemTypeInfo = new ListItemTypeInfo(typeInfo.Count, ListItemEntityType.LogRecord,
                                                                typeInfo.SubType);
                        break;
                    case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_CUSTOM:
                        listItemTypeInfo = new ListItemTypeInfo(typeInfo.Count, ListItemEntityType.Custom, null);
                        break;
                    default:
                        // continue skips result.Add for unrecognized types, which is why
                        // listItemTypeInfo needs no value on this path.
                        continue;
                }

                result.Add(listItemTypeInfo);
            }

            return result.ToArray();
        }

        /// <summary>
        /// The ID array is forwarded as is, with no null check and no lock.
        /// </summary>
        public void Remove(int[] itemIDs)
        {
            try
            {
                this.itemsHolder.Items.Remove(itemIDs);
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }

        /// <summary>
        /// Takes the same lock as the column reads, so a reset cannot interleave with
        /// GetColumnValues, GetItems' column fetch or GetItemTypes through this holder.
        /// </summary>
        public void ResetColumnValues(int[] itemIDsArg, string[] columnNamesArg)
        {
            try
            {
                lock (this.itemsHolder.ColumnValuesSyncRoot)
                {
                    this.itemsHolder.Items.ResetColumnValues(itemIDsArg, columnNamesArg);
                }
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }

        /// <summary>
        /// Hands out the holder itself, so a wrapper built from it with the second constructor
        /// shares the same Items object and lock.
        /// </summary>
        public AdmListItemsSyncHolder GetRawValue()
        {
            return this.itemsHolder;
        }



        /// <summary>
        /// Any exception from Ping, RemotingException included, reaches the caller unchanged; no
        /// translation or normalization happens here.
        /// </summary>
        public void Ping()
        {
            this.itemsHolder.Items.Ping();
        }


        /// <summary>
        /// The single path for column-value fetches, used by GetColumnValues and GetItems. It
        /// traces entry and exit, holds ColumnValuesSyncRoot only around the remote call, and
        /// traces COM errors before normalizing them; the remoting branch is not traced.
        /// </summary>
        private IAdmSearchResult[] GetRawColumnValues(int[] itemIDs, object[] columns)
        {
            IAdmSearchResult[] searchResults;

            try
            {
                this.logger.Trace("Enter {0}", "IAdmListItems.GetColumnValues");

                lock (this.itemsHolder.ColumnValuesSyncRoot)
                {
                    searchResults = itemsHolder.Items.GetColumnValues(itemIDs, columns);
                }

                this.logger.Trace("Exit {0}", "IAdmListItems.GetColumnValues");
            }
            catch (COMException ex)
            {
                this.logger.Trace("Exit {0}. Exception {1}", "IAdmListItems.GetColumnValues", ex.Message);
                throw this.adsiConvert.NormalizeException(ex);
            }
            catch (RemotingException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }

            return searchResults;
        }


        /// <summary>
        /// Starts from the properties the directory object factory needs and adds adspath. It then
        /// adds type-specific attributes once for each item type present, not once per item. For
        /// example, items of directory-object and approval-request types produce the base set plus
        /// adspath and the three approval attributes.
        /// </summary>
        private object[] GetPropertiesToFetchListItems(IAdmListItem[] admListItems)
        {
            var propertiesToFetch = createDirectoryObjectParameters.BuildAllPropertiesToFetch();
            // We need 'adspath' to be present in each item, because we need it to create DirectoryObject entity
            propertiesToFetch.Add("adspath");

            // A set, so each type's attributes are added at most once however many items share
            // that type.
            var admListItemTypes = new HashSet<ADM_LISTITEMTYPE_ENUM>();
            foreach (var admListItem in admListItems)
            {
                admListItemTypes.Add(admListItem.Type);
            }

            if (admListItemTypes.Contains(ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_CUSTOM))
            {
                // With a factory, its own property list replaces the fallback pair, and
                // CreateListItems hands the same factory each custom row.
                if (this.CustomListItemEntityFactory != null)
                {
                    foreach (var propertyName in this.CustomListItemEntityFactory.GetPropertiesToFetch())
                    {
                        propertiesToFetch.Add(propertyName);
                    }
                }
                else
                {
                    // если фабрика не определена используем минимально необходимый набор атриубтов
                    propertiesToFetch.Add("name");
                    propertiesToFetch.Add("adm-ObjectType");
                }
            }

            if (admListItemTypes.Contains(ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_APPROVALREQUEST))
            {
                // We need these attributes for accessing approval request's properties
                propertiesToFetch.Add("adm-ApprovalState");
                propertiesToFetch.Add("adm-DescriptionOfOperationToApproveXml");
                propertiesToFetch.Add("adm-DescriptionOfOperationToApprove");
            }

            // Copied into an object array because the remote GetColumnValues takes object[]; the
            // order is the collection's enumeration order.
            var result = new object[propertiesToFetch.Count];
            var propertiesIndex = 0;
            foreach (var propertyName in propertiesToFetch)
            {
                result[propertiesIndex] = propertyName;
                propertiesIndex++;
            }

            return result;
        }

        /// <summary>
        /// Builds a result exactly as long as admItems. A slot stays null when its search result is
        /// null or the item type matches no case, so callers must expect nulls in the returned
        /// array.
        /// </summary>
        private ListItem[] CreateListItems(IAdmListItem[] admItems, IAdmSearchResult[] searchResults)
        {
            var result = new ListItem[admItems.Length];

            for (int i = 0; i < admItems.Length; i++)
            {
                var admItem = admItems[i];

                // Style is null when the item has none; otherwise its colors and font style are
                // copied as given.
                ListItemStyle style = null;
                if (admItem.Style != null)
                {
                    style = new ListItemStyle(admItem.Style.TextColor, admItem.Style.BackgroundColor, admItem.Style.FontStyle);
                }

                var searchResult = searchResults[i];

                if (searchResult != null)
                {
                    switch (admItem.Type)
                    {
                        case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_DIRECTORYOBJECT:
                            // The whole row, converted to AdmSearchResult, goes to the factory
                            // along with the shared creation parameters.
                            var directoryObject = this.directoryObjectFactory.CreateObject(AdmSearchResult.ToAdmSearchResult(searchResult), this.createDirectoryObjectParameters);
                            result[i] = new ListItem(admItem.ID, ListItemEntityType.DirectoryObject, directoryObject, style);
                            break;
                        case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_APPROVALREQUEST:
                            // The casts assume the attributes added for approval requests are
                            // present in the row. The Guid constructor needs objectGuid to be a
                            // 16-byte array.
                            var state = (ADM_APPROVALSTATE_ENUM)searchResult.ExtractValue("adm-ApprovalState");
                            var description = (string)searchResult.ExtractValue("adm-DescriptionOfOperationToApprove");
                            var descriptionXml = (string)searchResult.ExtractValue("adm-DescriptionOfOperationToApproveXml");
                            var objectGuid = new Guid((byte[])searchResult.ExtractValue("objectGuid"));
                            var approvalRequestEntity = new ApprovalRequestListItemEntity(objectGuid, state, description, descriptionXml);
                            result[i] = new ListItem(admItem.ID, ListItemEntityType.ApprovalRequest, approvalRequestEntity, style);
                            break;
                        case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_LOG_RECORD:
                            // Log records take nothing from the search row: all fields come from
                            // the item's log record, read through three interfaces of the same
                            // object. The row must still be non-null for this branch to run.
                            var logRecord = ((IAdmListItemLogRecord)admItem).LogRecord;
                            var logRecord2 = (IAdmLogRecord2)logRecord;
                            var logRecord4 = (IAdmLogRecord4)logRecord;
                            var logRecordEntity = new LogRecordListItemEntity(logRecord4.OperationId, logRecord.State, logRecord.Description, logRecord.DescriptionXml, logRecord.TargetObjectGuid, logRecord2.TargetObjectName, logRecord2.TargetObjectType);
                            result[i] = new ListItem(admItem.ID, ListItemEntityType.LogRecord, logRecordEntity, style);
                            break;
                        case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEM_CUSTOM:
                            CustomListItemEntity entity;
                            if (this.CustomListItemEntityFactory != null)
                            {
                                // The factory receives both the raw item and its row, and decides
                                // the entity type itself.
                                entity = this.CustomListItemEntityFactory.CreateEntity((IAdmListItemCustom)admItem, searchResult);
                            }
                            else
                            {
                                int icon;
                                string displayName;
                                string displayType;

                                // The fallback takes the icon from the item and the name and type
                                // from the two attributes requested in the fallback branch of
                                // GetPropertiesToFetchListItems.
                                icon = ((IAdmListItemCustom)admItem).Icon;
                                displayName = (string)searchResult.ExtractValue("name");
                                displayType = (string)searchResult.ExtractValue("adm-ObjectType");

                                entity = new CustomListItemEntity(icon, displayName, displayType);
                            }
                            result[i] = new ListItem(admItem.ID, ListItemEntityType.Custom, entity, style);
                            break;
                    }
                }
                
            }

            return result;
        }


        /// <summary>
        /// Returns General for an empty class name or when the schema lookup does not give exactly
        /// one class. For example, zero matches or two matches both give General, and only a single
        /// match is mapped by the factory.
        /// </summary>
        private DirectoryObjectTypeCode GetDirectoryObjectTypeCode(string objectClass)
        {
                if (string.IsNullOrEmpty(objectClass))
                {
                    return DirectoryObjectTypeCode.General;
                }

            var objectClassEntries = this.schema.GetObjectClassesByName(objectClass);
            if (objectClassEntries.Count != 1)
            {
                return DirectoryObjectTypeCode.General;
            }

            return this.directoryObjectFactory.GetObjectTypeCode(objectClassEntries[0]);
        }
    }

    /// <summary>
    /// An immutable snapshot of one approval request row, built in CreateListItems from objectGuid
    /// and the approval attributes.
    /// </summary>
    public class ApprovalRequestListItemEntity
    {
        private Guid id;
        private ADM_APPROVALSTATE_ENUM state;
        private string description;
        private string descriptionXml;

        public ApprovalRequestListItemEntity(Guid id, ADM_APPROVALSTATE_ENUM state, string description, string descriptionXml)
        {
            this.id = id;
            this.state = state;
            this.description = description;
            this.descriptionXml = descriptionXml;
        }

        public Guid Id
        {
            get
            {
                return this.id;
            }
        }

        public ADM_APPROVALSTATE_ENUM State
        {
            get
            {
                return this.state;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public string DescriptionXml
        {
            get
            {
                return this.descriptionXml;
            }
        }
    }

    /// <summary>
    /// Контейнер с данными об разновидности объекта каталога, отображаемого в списке элементов.
    /// </summary>
    public class DirectoryObjectEntitySubtype
    {
        private readonly DirectoryObjectTypeCode objectTypeCode;

        private readonly string objectType;

        public DirectoryObjectEntitySubtype(DirectoryObjectTypeCode objectTypeCode, string objectType)
        {
            // Only the class name is checked. Any type code is accepted, including General, which
            // GetDirectoryObjectTypeCode uses as its fallback.
            objectType.ThrowIfNullOrEmpty("objectType");

            this.objectTypeCode = objectTypeCode;
            this.objectType = objectType;
        }

        /// <summary>
        /// Общий тип объекта каталога.
        /// </summary>
        public DirectoryObjectTypeCode ObjectTypeCode
        {
            get { return this.objectTypeCode; }
        }

        /// <summary>
        /// Объектный класс объекта каталога.
        /// </summary>
        public string ObjectType
        {
            get { return this.objectType; }
        }


        /// <summary>
        /// Сравнивает два объекта.
        /// </summary>
        /// <param name="other">Объект, с которым сравнивается текущий.</param>
        /// <returns>True - в случае совпадения значений полей объектов; иначе - false.</returns>
        /// <exception cref="ArgumentNullException"> <paramref name="other"/> is null.</exception>
        protected virtual bool Equals(DirectoryObjectEntitySubtype other)
        {
            // Unreachable through Equals(object), which returns false for null first; only a
            // derived class calling this method directly can reach it.
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Type codes must match exactly, while class names are compared ignoring case, so
            // 'User' and 'user' with the same code are equal.
            return this.objectTypeCode == other.objectTypeCode &&
                   string.Equals(this.objectType, other.objectType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Определяет, равен ли заданный <see cref="Object"/> текущему объекту.
        /// </summary>
        /// <param name="obj"><see cref="Object"/>, который необходимо сравнить с текущим объектом.</param>
        /// <returns>True - в случае равенства объектов; иначе - false.</returns>
        public sealed override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a base instance, even when the fields match.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((DirectoryObjectEntitySubtype)obj);
        }

        /// <summary>
        /// Возвращает хэш-код для данного объекта.
        /// </summary>
        /// <returns>integer.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same case-insensitive comparer as Equals, so values that are equal
                // ignoring case hash alike. unchecked lets the multiplication wrap instead of
                // throwing: code 2 gives 794, which is XORed with the name hash.
                return ((int)this.objectTypeCode*397) ^
                       StringComparer.OrdinalIgnoreCase.GetHashCode(this.objectType);
            }
        }
    }


    /// <summary>
    /// Данные ддля элемента сохранённого поиска
    /// </summary>
    public class CustomListItemEntity
    {

        private int icon;
        private string displayName;
        private string displayType;

        /// <summary>
        /// Leaves DisplayType null. FavoritesListItemEntity and ScheduledReportListItemEntity both
        /// build through this constructor.
        /// </summary>
        public CustomListItemEntity(int icon, string displayName)
            : this(icon, displayName, null) { }

        public CustomListItemEntity(int icon, string displayName, string displayType)
        {
            this.icon = icon;
            this.displayName = displayName;
            this.displayType = displayType;
        }

        /// <summary>
        /// Индекс иконки отображаемого типа
        /// </summary>
        public int Icon
        {
            get { return this.icon; }
        }

        /// <summary>
        /// Название объекта
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        public string DisplayType
        {
            get { return this.displayType; }
        }

        /// <summary>
        /// The text shown for the item. The base returns DisplayName, and
        /// ScheduledReportListItemEntity overrides it to add its custom title.
        /// </summary>
        public virtual string GetValue()
        { 
            return DisplayName;
        }
    }


    /// <summary>
    /// A custom entity that adds a folder path. Its DisplayType is always null because it uses the
    /// two-argument base constructor.
    /// </summary>
    public class FavoritesListItemEntity : CustomListItemEntity
    {

        private string folderPath;

        public FavoritesListItemEntity(int icon, string displayName, string folderPath) :
            base(icon, displayName)
        {
            this.folderPath = folderPath;
        }

        public string FolderPath
        {
            get { return folderPath; }
        }
    }


    /// <summary>
    /// Represents a generic type of list item with type-specific data attached
    /// </summary>
    public class ListItemTypeInfo
    {
        private int count;
        private ListItemEntityType entityType;
        private object entitySubtype;
        /// <summary>
        /// Set neither by the constructor nor by GetItemTypes, so it stays null until a caller
        /// assigns it.
        /// </summary>
        private object additionalData;

        public ListItemTypeInfo(int count, ListItemEntityType entityType, object entitySubtype)
        {
            this.count = count;
            this.entityType = entityType;
            this.entitySubtype = entitySubtype;
        }

        /// <summary>
        /// Gets the count of elements in options list of specific kind.
        /// </summary>
        public int Count
        {
            get { return this.count; }
        }

        /// <summary>
        /// Gets the type of the entity represented by the elements.
        /// </summary>
        public ListItemEntityType EntityType
        {
            get { return this.entityType; }
        }

        /// <summary>
        /// As filled by GetItemTypes, this holds a DirectoryObjectEntitySubtype or null for
        /// directory objects, the raw remote SubType for approval requests and log records, and
        /// null for custom items.
        /// </summary>
        public object EntitySubtype
        {
            get { return this.entitySubtype; }
        }

        /// <summary>
        /// Gets or sets the additional data associated with the class.
        /// </summary>
        public object AdditionalData
        {
            get { return this.additionalData; }
            set { this.additionalData = value; }
        }
    }


    /// <summary>
    /// One row of column values. The ADS path is kept apart from the property collection and
    /// answers the adspath column in any letter case.
    /// </summary>
    public class ListItemValues
    {
        private AdmSearchResultPropertyCollection properties;
        private AdsPath adsPath;

        public ListItemValues(AdmSearchResultPropertyCollection properties, AdsPath adsPath)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            this.properties = properties;
            this.adsPath = adsPath;
        }


        /// <summary>
        /// adspath, in any case, returns the stored path, which may be null. Other names return the
        /// property's Value when present, and a missing column gives null instead of throwing.
        /// </summary>
        public object GetColumnValue(string columnName)
        {
            columnName.ThrowIfNullOrEmpty("columnName");

            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adspath"))
            {
                return adsPath;
            }

            if (properties.Contains(columnName))
            {
                return properties[columnName].Value;
            }

            return null;
        }

        /// <summary>
        /// Replaces any existing property with a single-valued one whose ADS type is inferred from
        /// the value. Setting adspath this way adds a property but does not change the stored path
        /// that GetColumnValue returns.
        /// </summary>
        public void SetColumnValue(string columnName, object value)
        {
            columnName.ThrowIfNullOrEmpty("columnName");

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (properties.Contains(columnName))
            {
                properties.Remove(columnName);
            }

            var type = AdsType.GetAdsType(value);
            var property = new AdmSearchResultProperty(columnName, type.Type, new object[] { value });
            properties.Add(property);
        }

        /// <summary>
        /// Returns a new array, so changing it leaves the property untouched. adspath yields a
        /// one-element array holding the stored path, and an unknown column yields null rather than
        /// an empty array.
        /// </summary>
        public object[] GetColumnValues(string columnName)
        {
            columnName.ThrowIfNullOrEmpty("columnName");

            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adspath"))
            {
                return new object[] { adsPath };
            }

            if (properties.Contains(columnName))
            {
                var property = properties[columnName];
                var values = new object[property.Values.Count];
                property.Values.CopyTo(values, 0);
                return values;
            }

            return null;
        }
    }

    /// <summary>
    /// A snapshot of one log record's fields, copied in CreateListItems; nothing is read from the
    /// log record afterwards.
    /// </summary>
    public class LogRecordListItemEntity
    {
        private string operationId;
        private OPERATION_STATE_ENUM state;
        private string description;
        private string descriptionXml;
        private string targetObjectGuid;
        private string targetObjectName;
        private string targetObjectType;

        public LogRecordListItemEntity(string operationId, OPERATION_STATE_ENUM state, string description, string descriptionXml, string targetObjectGuid, string targetObjectName, string targetObjectType)
        {
            this.operationId = operationId;
            this.state = state;
            this.description = description;
            this.descriptionXml = descriptionXml;
            this.targetObjectGuid = targetObjectGuid;
            this.targetObjectName = targetObjectName;
            this.targetObjectType = targetObjectType;
        }

        public string OperationId
        {
            get
            {
                return this.operationId;
            }
        }

        public OPERATION_STATE_ENUM State
        {
            get
            {
                return state;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public string DescriptionXml
        {
            get
            {
                return this.descriptionXml;
            }
        }

        public string TargetObjectGuid
        {
            get
            {
                return this.targetObjectGuid;
            }
        }
        
        public string TargetObjectName
        {
            get
            {
                return this.targetObjectName;
            }
        }
        
        public string TargetObjectType
        {
            get
            {
                return this.targetObjectType;
            }
        }
    }


    /// <summary>
    /// Задача, результат которой является отчётом.
    /// </summary>
    public class ReportScheduledTaskInfo
    {
        private ADM_RECURRENCEPATTERNTYPE_ENUM recurrence;
        private string displayName;

        public ReportScheduledTaskInfo(ADM_RECURRENCEPATTERNTYPE_ENUM recurrence, string displayName)
        {
            this.recurrence = recurrence;
            this.displayName = displayName;
        }

        /// <summary>
        /// Периодичность выполнения.
        /// </summary>
        public ADM_RECURRENCEPATTERNTYPE_ENUM Recurrence
        {
            get { return this.recurrence; }
        }

        /// <summary>
        /// Отображаемое имя.
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
        }

        /// <summary>
        /// Возвращает строковое представление задачи в формате: recurrece:displayname
        /// </summary>
        /// <returns>строковое представление задачи.</returns>
        public override string ToString()
        {
            // The enum is written as its number in invariant culture so Parse can read it back:
            // value 2 with name 'Weekly' gives '2:Weekly'.
            return ((int)this.recurrence).ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + this.displayName;
        }

        /// <summary>
        /// Создаёт объект задачи из строки в формате recurrence:displayName
        /// В случае некорректного значения строки, возвращает null.
        /// </summary>
        /// <param name="taskInfo">строковое представление задачи.</param>
        /// <returns>объект задачи.</returns>
        public static ReportScheduledTaskInfo Parse(string taskInfo)
        {
            if (string.IsNullOrEmpty(taskInfo))
            {
                return null;
            }
            // Splits at the first colon, so the display name may contain colons itself: '2:a:b'
            // gives recurrence 2 and display name 'a:b', and '2:' gives an empty name.
            var i = taskInfo.IndexOf(":", StringComparison.InvariantCulture);
            if (i < 0)
            {
                return null;
            }
            int recurrence;
            // A non-numeric prefix such as 'x:name' returns null. Any integer that does parse is
            // cast to the enum as is, even one with no named member.
            if (!int.TryParse(taskInfo.Substring(0, i), out recurrence))
            {
                return null;
            }
            var displayName = taskInfo.Substring(i + 1);

            return new ReportScheduledTaskInfo((ADM_RECURRENCEPATTERNTYPE_ENUM)recurrence, displayName);
        }
    }

    /// <summary>
    /// Данные ддля элемента сохранённого поиска
    /// </summary>
    public class ScheduledReportListItemEntity : CustomListItemEntity
    {

        /// <summary>
        /// Пользовательский заголовок
        /// </summary>
        private string customTitle;

        /// <summary>
        /// ID задачи.
        /// </summary>
        private string taskId;

        /// <summary>
        /// ID коллекции, к которой принадлежит задача.
        /// </summary>
        private string reportId;

        /// <summary>
        /// ID задачи отчётов, вычисляющей данные для текущего отчёта.
        /// </summary>
        private string reportDataId;

        /// <summary>
        /// Разрешена ли задача.
        /// </summary>
        private bool isAllowed;

        /// <summary>
        /// Является ли задача, включёной в коллекцию, напрямую запланированной отчётом, а не какой-либо коллекцией задач свыше?
        /// </summary>
        private bool selfScheduled;

        private ReportScheduledTaskInfo scheduledTaskInfo;

        private string reportPath;

        /// <summary>
        /// Built through the two-argument base constructor, so DisplayType is null and the icon and
        /// display name are all the base holds.
        /// </summary>
        public ScheduledReportListItemEntity(int icon, string displayName, string customTitle, string taskId, string reportId,
                                    string reportDataId, bool isAllowed, bool selfScheduled, ReportScheduledTaskInfo scheduledTaskInfo, string reportPath)
            : base(icon, displayName)
        {
            this.customTitle = customTitle;
            this.taskId = taskId;
            this.reportId = reportId;
            this.reportDataId = reportDataId;
            this.isAllowed = isAllowed;
            this.selfScheduled = selfScheduled;
            this.scheduledTaskInfo = scheduledTaskInfo;
            this.reportPath = reportPath;
        }

        /// <summary>
        /// Adds the custom title in parentheses when one is set: name 'Sales' with title 'Q1' gives
        /// 'Sales (Q1)', while a null or empty title gives just 'Sales'.
        /// </summary>
        public override string GetValue()
        {
            var resultString = DisplayName;
            if (!String.IsNullOrEmpty(CustomTitle))
                resultString = string.Format("{0} ({1})", DisplayName, CustomTitle);

            return resultString;
        }

        public string CustomTitle
        {
            get
            {
                return this.customTitle;
            }
        }

        public string TaskId
        {
            get
            {
                return this.taskId;
            }
        }

        public string ReportId
        {
            get
            {
                return this.reportId;
            }
        }

        public string ReportDataId
        {
            get
            {
                return this.reportDataId;
            }
        }

        public bool IsAllowed
        {
            get
            {
                return this.isAllowed;
            }
        }

        public bool SelfScheduled
        {
            get
            {
                return this.selfScheduled;
            }
        }

        public ReportScheduledTaskInfo ScheduledTaskInfo
        {
            get
            {
                return this.scheduledTaskInfo;
            }
        }

        public string ReportPath
        {
            get
            {
                return reportPath;
            }
        }
    }


    /// <summary>
    /// As built in CreateListItems, Entity is a factory-made directory object, an
    /// ApprovalRequestListItemEntity, a LogRecordListItemEntity or a CustomListItemEntity, chosen
    /// by EntityType.
    /// </summary>
    public class ListItem
    {
        private int id;
        private ListItemEntityType entityType;
        private object entity;
        private ListItemStyle style;

        public ListItem(int id, ListItemEntityType entityType, object entity, ListItemStyle style)
        {
            // A null entity is rejected, so every ListItem carries data; rows that cannot be built
            // are left as null slots in the array instead.
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            this.id = id;
            this.entityType = entityType;
            this.entity = entity;
            this.style = style;
        }

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        public ListItemEntityType EntityType
        {
            get
            {
                return this.entityType;
            }
        }

        /// <summary>
        /// Gets an object representing the data for current List Item
        /// Should be cast to corresponding type based on value of enity type
        /// </summary>
        public object Entity
        {
            get
            {
                return this.entity;
            }
        }

        /// <summary>
        /// The only member that can change after construction; null means the item had no style.
        /// </summary>
        public ListItemStyle Style
        {
            get
            {
                return this.style;
            }
            set
            {
                this.style = value;
            }
        }

    }

    /// <summary>
    /// Colors are kept as the raw ints taken from the item's style, and nothing here converts or
    /// checks them.
    /// </summary>
    public class ListItemStyle
    {
        private int textColor;
        private int backgroundColor;
        private ListItemFontStyles fontStyle;

        public ListItemStyle(int textColor, int backgroundColor, ListItemFontStyles fontStyle)
        {
            this.textColor = textColor;
            this.backgroundColor = backgroundColor;
            this.fontStyle = fontStyle;
        }

        public int TextColor
        {
            get
            {
                return this.textColor;
            }
        }

        public int BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
        }

        public ListItemFontStyles FontStyle
        {
            get
            {
                return this.fontStyle;
            }
        }
    }
}
