/*
 * Serves a list view of directory objects from an IListItems set that derived classes assign
 * through the ListItems property. Paging, item fetch, value reads, removal and export are
 * forwarded to that set. When paging fails or is aborted, the provider adds one synthetic message
 * item for each kind of failure through a list items builder and records its id in a shared
 * ListViewExtraItems holder. Later value queries filter those ids out. For small item-type
 * requests, a builder per object type gathers the needed properties, reads them in one
 * GetPropertyValues call, folds each item's values into flags and writes the flags back into the
 * type infos. ListItems must be assigned before any member that reads it, or
 * InvalidOperationException is thrown.
 */
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Export;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    /// <summary>
    /// Базовый провайдер данных представления списка объектов Active Directory.
    /// </summary>
    public abstract class ListViewDataProvider
            : IListViewDataProvider
    {
        /// <summary>
        /// Display types given to the synthetic items: the info type marks the canceled-by-user
        /// item and the error type marks the item that carries an exception message.
        /// </summary>
        private const string infoMessageDisplayType = "adm-messageTypeInfo";
        private const string errorMessageDisplayType = "adm-messageTypeError";

        private readonly IDirectoryObjectProvider directoryObjectProvider;
        private readonly IResourceProvider resourceProvider;
        private readonly IManagedDomainsUtils managedDomainsUtils;
        private readonly ListViewExtraItems extraItems;
        private readonly Func<IListItemValues> listItemValuesCreator;
        /// <summary>
        /// Assigned by derived classes through ListItems and null until then, which makes the
        /// ListItems getter throw and makes Dispose skip the Abort call.
        /// </summary>
        private IListItems listItems;

        /// <summary>
        /// GetItemTypes and LoadItemTypeAdditionalData skip flag loading when more than this many
        /// ids are passed, so a request for 21 ids leaves every type's AdditionalData as it was and
        /// runs no property query.
        /// </summary>
        protected const int LoadAdditionalDataCountLimit = 20;

        #region type ListViewExtraItems

        /// <summary>
        /// Holds the ids of at most two synthetic items, one for aborted generation and one for an
        /// error. Every read and write locks on the instance, so concurrent callers see each id
        /// either unset or fully set.
        /// </summary>
        private class ListViewExtraItems
        {
            /// <summary>
            /// Each id stays null until the first failure of its kind adds a synthetic item, and
            /// nothing in this class sets it back to null afterwards.
            /// </summary>
            private int? generationAbortedItemId;
            private int? errorItemId;

            public int? GenerationAbortedItemId
            {
                get
                {
                    lock (this)
                    {
                        return this.generationAbortedItemId;
                    }
                }
            }

            public int? ErrorItemId
            {
                get
                {
                    lock (this)
                    {
                        return this.errorItemId;
                    }
                }
            }

            /// <summary>
            /// Overwrites any earlier id; GetNextIDs checks GenerationAbortedItemId before calling
            /// this, so a second aborted item is not normally recorded.
            /// </summary>
            public void SetGenerationAbortedItemId(int itemId)
            {
                lock (this)
                {
                    this.generationAbortedItemId = itemId;
                }
            }

            public void SetErrorItemId(int itemId)
            {
                lock (this)
                {
                    this.errorItemId = itemId;
                }
            }

            /// <summary>
            /// Returns null rather than an empty list when neither id is set, and callers treat
            /// null as the signal to skip filtering. Otherwise it returns a new list with the
            /// aborted id first and then the error id, with a capacity of two.
            /// </summary>
            public IList<int> GetAll()
            {
                lock (this)
                {
                    if (!this.generationAbortedItemId.HasValue && !this.errorItemId.HasValue)
                    {
                        return null;
                    }

                    var result = new List<int>(2);
                    if (this.generationAbortedItemId.HasValue)
                    {
                        result.Add(this.generationAbortedItemId.Value);
                    }
                    if (this.errorItemId.HasValue)
                    {
                        result.Add(this.errorItemId.Value);
                    }

                    return result;
                }
            }
        }

        #endregion

        #region type AdditionalDataBuilder

        /// <summary>
        /// Accumulates DirectoryObjectListItemTypeInfoFlags for one item type across all items of
        /// that type. The owner first collects property names from every builder, then calls
        /// ProcessItemValues for each matching item, and finally AssignResult writes the merged
        /// flags back to the type info.
        /// </summary>
        private abstract class AdditionalDataBuilder
        {
            private readonly ListItemTypeInfo typeInfo;
            private readonly ListViewDataProvider owner;
            /// <summary>
            /// Running OR of flags; derived builders only add bits through the AdditionalData
            /// setter and never clear them.
            /// </summary>
            private DirectoryObjectListItemTypeInfoFlags additionalData;

            protected AdditionalDataBuilder(
                ListItemTypeInfo typeInfo,
                ListViewDataProvider owner)
            {
                this.typeInfo = typeInfo;
                this.owner = owner;

                // The builder starts from the flags already stored on the type info, so new bits
                // are ORed onto them. If the stored object cannot be unboxed to the flags enum,
                // the cast throws, the catch swallows it, and the builder starts from None.
                this.additionalData = DirectoryObjectListItemTypeInfoFlags.None;
                if (typeInfo.AdditionalData != null)
                {
                    try
                    {
                        this.additionalData = (DirectoryObjectListItemTypeInfoFlags)this.typeInfo.AdditionalData;
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
            }

            protected DirectoryObjectListItemTypeInfoFlags AdditionalData
            {
                get
                {
                    return this.additionalData;
                }
                set
                {
                    this.additionalData = value;
                }
            }

            protected ListViewDataProvider Owner
            {
                get
                {
                    return this.owner;
                }
            }

            protected ListItemTypeInfo TypeInfo
            {
                get
                {
                    return this.typeInfo;
                }
            }

            /// <summary>
            /// Adds the column names this builder needs into the set shared by all builders; it
            /// does not replace the set's contents, so duplicates from other builders collapse.
            /// </summary>
            public abstract void AddRequiredPropertyNames(HashSet<string> container);

            /// <summary>
            /// Called once for each item whose last objectClass value matches this builder's object
            /// type; each call can only add flags.
            /// </summary>
            public abstract void ProcessItemValues(IListItemValues itemValues);

            /// <summary>
            /// Must run after every ProcessItemValues call, because it overwrites the type info's
            /// AdditionalData with the accumulated value.
            /// </summary>
            public void AssignResult()
            {
                this.typeInfo.AdditionalData = this.additionalData;
            }

            /// <summary>
            /// Gets the item's domain name from its dn column and asks the owner's managed domain
            /// utilities for the Exchange organization types available in that domain. It returns
            /// null when dn is null or empty, when no domain name can be extracted, or when
            /// GetDomain returns null; callers then add no Exchange flags.
            /// </summary>
            protected ADM_EXCHANGE_ORGTYPE_ENUM? GetDomainExchangeOrganizationType(IListItemValues itemValues)
            {
                var dn = (string)itemValues.GetColumnValue("dn");
                if (string.IsNullOrEmpty(dn))
                {
                    return null;
                }

                var domainName = Transform.ExtractDomainNameFromDN(new DN(dn));
                if (string.IsNullOrEmpty(domainName))
                {
                    return null;
                }

                ManagedDomainDto domainInfo = this.owner.managedDomainsUtils.GetDomain(domainName);
                if (domainInfo == null)
                {
                    return null;
                }

                return domainInfo.AvailableExchangeOrganizationTypes;
            }
        }

        /// <summary>
        /// Used directly for computers and as the base class for user-like types; it reads only
        /// userAccountControl.
        /// </summary>
        private class AccountAdditionalDataBuilder : AdditionalDataBuilder
        {
            public AccountAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider owner)
                : base(typeInfo, owner)
            {
            }

            public override void AddRequiredPropertyNames(HashSet<string> container)
            {
                container.Add("userAccountControl");
            }

            public override void ProcessItemValues(IListItemValues itemValues)
            {
                object userAccountControl = itemValues.GetColumnValue("userAccountControl");
                if (userAccountControl != null)
                {
                    // Bit 0x2 set gives HasDisabledAccount and a clear bit gives
                    // HasEnabledAccount. For example, 514 (0x202) has the bit and counts as
                    // disabled, while 512 (0x200) counts as enabled. Across several items both
                    // flags can end up set.
                    if (((int)userAccountControl & 0x2) != 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasDisabledAccount;
                    }
                    else
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasEnabledAccount;
                    }
                }
                else
                {
                    // Handle as though account may me enabled or disabled.
                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasDisabledAccount;
                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasEnabledAccount;
                }

                // Every account item marks the type as one that can be added to a group, whatever
                // values were read.
                this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasObjectCanBeAddedToGroup;
            }
        }

        /// <summary>
        /// Adds lockout and Exchange recipient flags on top of the account flags; it is chosen for
        /// user, inetOrgPerson and the three adm- mailbox types.
        /// </summary>
        private class UserAdditionalDataBuilder : AccountAdditionalDataBuilder
        {
            public UserAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider owner)
                : base(typeInfo, owner)
            {
            }

            public override void AddRequiredPropertyNames(HashSet<string> container)
            {
                base.AddRequiredPropertyNames(container);

                // Names are merged into the shared set, so a name also requested by another
                // builder is queried only once.
                container.UnionWith(new[]
                {
                    "msDS-User-Account-Control-Computed",
                    "adspath",
                    "mailNickname",
                    "msExchRecipientTypeDetails"
                });
            }

            public override void ProcessItemValues(IListItemValues itemValues)
            {
                // Account flags are computed first, so user types also get the enabled/disabled
                // flags and the can-be-added-to-group flag.
                base.ProcessItemValues(itemValues);

                var computedAC = itemValues.GetColumnValue("msDS-User-Account-Control-Computed");
                if (computedAC != null)
                {
                    // Bit 0x10 of the computed control value marks a locked account: 16 and 18
                    // both set HasLockedAccount, while 2 does not. A missing value adds nothing.
                    if (((int)computedAC & 0x10) != 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasLockedAccount;
                    }
                }

                // All Exchange flags are skipped when the domain lookup yields no organization
                // types value.
                var organizationType = this.GetDomainExchangeOrganizationType(itemValues);
                if (organizationType.HasValue)
                {
                    // On-premises Exchange: an item without mailNickname counts as not an Exchange
                    // recipient. With a mailNickname, msExchRecipientTypeDetails decides between
                    // the mailbox, mail-enabled and Exchange Online flags.
                    if ((organizationType.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_PREMISES) > 0)
                    {
                        if (itemValues.GetColumnValue("mailNickname") != null)
                        {
                            var recipientTypeDetails = itemValues.GetColumnValue("msExchRecipientTypeDetails");
                            // Becomes true when the recipient type is missing or matches none of
                            // the three helper checks.
                            bool isUnknownRecipientType = false;

                            if (recipientTypeDetails != null)
                            {
                                // The value is unboxed as long. Each helper compares with exact
                                // values only, so a combined value such as 3 matches none of them
                                // and falls into the unknown branch.
                                var recipientTypes = (long)recipientTypeDetails;
                                if (IsMailbox(recipientTypes))
                                {
                                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;
                                    // Value 4 also sets HasOnPremiseSharedMailbox, and values 1
                                    // and 2 also set HasOnPremiseUserOrLinkedMailbox; other
                                    // mailbox values set only HasOnPremiseMailbox.
                                    if (recipientTypes == 4)
                                    {
                                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseSharedMailbox;
                                    }
                                    if (recipientTypes == 1 || recipientTypes == 2)
                                    {
                                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseUserOrLinkedMailbox;
                                    }
                                }
                                else if (IsMailEnabledUser(recipientTypes))
                                {
                                    // Only the value 128 counts as a mail-enabled user.
                                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
                                }
                                else if (IsRemoteMailbox(recipientTypes))
                                {
                                    // A remote mailbox value sets the Exchange Online flag even
                                    // though this is the on-premises branch.
                                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
                                }
                                else
                                {
                                    isUnknownRecipientType = true;
                                }
                            }
                            else
                            {
                                isUnknownRecipientType = true;
                            }

                            // A missing value and an unrecognized value both end here, so the type
                            // reports both the mailbox and the mail-enabled possibility.
                            if (isUnknownRecipientType)
                            {
                                // Could not determine recipient type, regard the user as a mailbox.
                                this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;
                                this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
                            }
                        }
                        else
                        {
                            // With no mailNickname, the item counts as not an Exchange recipient
                            // for the on-premises organization.
                            this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasNotExchangeRecipient;
                        }
                    }
                    // The online and external checks are independent of the on-premises branch:
                    // every item in such a domain gets the flag, whatever its own attributes.
                    if ((organizationType.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONLINE) > 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
                    }
                    // Of the builders shown, only this one sets the external-recipient flag; the
                    // contact/group builder never does.
                    if ((organizationType.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL) > 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeExternalRecipient;
                    }
                }
            }

            /// <summary>
            /// Exact-match value lists; a value absent from all three helpers is treated as unknown
            /// by ProcessItemValues.
            /// </summary>
            private static bool IsMailbox(long recipientType)
            {
                return recipientType == 1
                    || recipientType == 2
                    || recipientType == 4
                    || recipientType == 8
                    || recipientType == 16
                    || recipientType == 32

                    || recipientType == 8388608
                    || recipientType == 536870912
                    || recipientType == 68719476736
                    || recipientType == 137438953472
                    || recipientType == 549755813888
                    || recipientType == 1099511627776

                    || recipientType == 2199023255552
                    || recipientType == 4398046511104;
            }

            private static bool IsMailEnabledUser(long recipientType)
            {
                return recipientType == 128;
            }

            private static bool IsRemoteMailbox(long recipientType)
            {
                return recipientType == 2147483648
                    || recipientType == 8589934592
                    || recipientType == 17179869184
                    || recipientType == 34359738368
                    || recipientType == 274877906944
                    || recipientType == 8796093022208;
            }
        }

        /// <summary>
        /// Shared by the group and contact types. It checks only mailNickname for on-premises
        /// Exchange and reads no account control values.
        /// </summary>
        private class ContactOrGroupAdditionalDataBuilder : AdditionalDataBuilder
        {
            public ContactOrGroupAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider owner)
                : base(typeInfo, owner)
            {
            }

            public override void AddRequiredPropertyNames(HashSet<string> container)
            {
                container.UnionWith(new[]
                {
                    "adspath",
                    "mailNickname",
                    "adm-AzureGroupType"
                });
            }

            public override void ProcessItemValues(IListItemValues itemValues)
            {
                var organizationType = this.GetDomainExchangeOrganizationType(itemValues);
                if (organizationType.HasValue)
                {
                    // A mailNickname marks the item as an on-premises mail-enabled recipient, and
                    // its absence marks it as not an Exchange recipient. No mailbox or external
                    // flags are set here.
                    if ((organizationType.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_PREMISES) > 0)
                    {
                        if (itemValues.GetColumnValue("mailNickname") != null)
                        {
                            this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
                        }
                        else
                        {
                            this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasNotExchangeRecipient;
                        }
                    }
                    if ((organizationType.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONLINE) > 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
                    }
                }

                // Unlike the account builder, this builder sets the group-membership flag based on
                // the item's subtype and group type.
                if (this.DetermineHasObjectCanBeAddedToGroup(itemValues))
                {
                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasObjectCanBeAddedToGroup;
                }
            }

            /// <summary>
            /// Returns false only for a group whose directory type has no on-premises bit and whose
            /// adm-AzureGroupType value is 1. Every other case returns true, including a missing
            /// subtype and a missing group type value.
            /// </summary>
            private bool DetermineHasObjectCanBeAddedToGroup(IListItemValues itemValues)
            {
                var entitySubtype = this.TypeInfo.EntitySubtype as DirectoryObjectEntitySubtype;
                if (entitySubtype == null)
                {
                    // This case should normally not happen.
                    return true;
                }
                // Any on-premises bit in the directory type allows adding to a group, whatever the
                // object type.
                if ((entitySubtype.DirectoryType & DirectoryType.OnPremise) != 0)
                {
                    return true;
                }
                if (entitySubtype.ObjectTypeCode != DirectoryObjectTypeCode.Group)
                {
                    return true;
                }

                var objectClass = itemValues.GetColumnValue("adm-AzureGroupType");
                if (objectClass == null)
                {
                    // This case should normally not happen.
                    return true;
                }

                // The value is unboxed as int: 1 returns false and 2 returns true.
                return (int)objectClass != 1;
            }
        }

        #endregion

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ListViewDataProvider"/>.
        /// </summary>
        /// <param name="directoryObjectProvider"><see cref="IDirectoryObjectProvider"/></param>
        /// <param name="resourceProvider"><see cref="IResourceProvider"/></param>
        /// <param name="managedDomainsUtils"><see cref="IManagedDomainsUtils"/></param>
        /// <param name="listItemValuesCreator">Функция создания значений свойств элемента представления.</param>
        protected ListViewDataProvider(
            IDirectoryObjectProvider directoryObjectProvider,
            IResourceProvider resourceProvider,
            IManagedDomainsUtils managedDomainsUtils,
            Func<IListItemValues> listItemValuesCreator)
        {
            // All four dependencies are required. ListItems is not set here, so the derived class
            // must assign it before any list member is used.
            if (directoryObjectProvider == null)
            {
                throw new ArgumentNullException(nameof(directoryObjectProvider));
            }
            if (resourceProvider == null)
            {
                throw new ArgumentNullException(nameof(resourceProvider));
            }
            if (managedDomainsUtils == null)
            {
                throw new ArgumentNullException(nameof(managedDomainsUtils));
            }
            if (listItemValuesCreator == null)
            {
                throw new ArgumentNullException(nameof(listItemValuesCreator));
            }

            this.directoryObjectProvider = directoryObjectProvider;
            this.resourceProvider = resourceProvider;
            this.managedDomainsUtils = managedDomainsUtils;
            this.listItemValuesCreator = listItemValuesCreator;
            // One holder per provider. Nothing clears it, so a recorded synthetic id stays for the
            // provider's lifetime, including across Reset.
            this.extraItems = new ListViewExtraItems();
        }

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            // Delegates to the virtual Dispose(bool) so that derived classes can extend the
            // cleanup.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Возвращает количество элементов списка.
        /// </summary>
        public int Count
        {
            get
            {
                // Passes false as the allItemsHint argument, the same call that GetNextIDs uses to
                // decide whether an error can be shown as an item.
                return this.ListItems.GetCount(false);
            }
        }

        /// <summary>
        /// Получает идентификаторы элементов из списка.
        /// </summary>
        /// <param name="pageSize">Количество получаемых идентификаторов.</param>
        /// <returns>Массив, содержащий идентификаторы элементов.</returns>
        public virtual int[] GetNextIDs(int pageSize)
        {
            // Each kind of failure is turned into a single synthetic message item so the view can
            // keep paging. The first failure of a kind inserts the item and retries the page; a
            // repeated failure of that kind returns null instead of adding another item.
            try
            {
                return this.ListItems.GetNextIDs(pageSize);
            }
            catch (ListItemsGenerationAbortedException)
            {
                // An aborted item already exists, so null is returned instead of a second item.
                if (this.extraItems.GenerationAbortedItemId.HasValue)
                {
                    return null;
                }

                int? extraItemId = null;
                try
                {
                    // The id is recorded before the retry, so if the retry aborts again, the next
                    // call takes the HasValue branch above instead of adding a duplicate item.
                    extraItemId = this.AddGenerationAbortedItem();
                    this.extraItems.SetGenerationAbortedItemId(extraItemId.Value);
                    return this.ListItems.GetNextIDs(pageSize);
                }
                catch (Exception)
                {
                    // If the item was added but the retry failed, only that item's id is returned
                    // so it can still be shown; if adding the item itself failed, null is
                    // returned.
                    if (extraItemId != null)
                    {
                        return new[] { extraItemId.Value };
                    }
                    return null;
                }
            }
            catch (Exception exception)
            {
                // When the list has produced no items at all, the original exception is rethrown
                // unchanged instead of being shown as a lone error item.
                if (this.ListItems.GetCount(allItemsHint: false) == 0)
                {
                    throw;
                }

                if (this.extraItems.ErrorItemId.HasValue)
                {
                    return null;
                }

                int? extraItemId = null;
                try
                {
                    // The error item displays the exception's Message, and the same
                    // record-then-retry order as the abort branch applies.
                    extraItemId = this.AddErrorItem(exception);
                    this.extraItems.SetErrorItemId(extraItemId.Value);
                    return this.ListItems.GetNextIDs(pageSize);
                }
                catch (Exception)
                {
                    if (extraItemId != null)
                    {
                        return new[] { extraItemId.Value };
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Сбрасывает текущую позицию получения элементов.
        /// </summary>
        public void Reset()
        {
            // Restarts paging on the list items; any recorded synthetic ids are kept.
            this.ListItems.Reset();
        }

        /// <summary>
        /// Получает элементы списка.
        /// </summary>
        /// <param name="itemIds">Массив, содержащий идентификаторы получаемых элементов.</param>
        /// <returns>Массив элементов.</returns>
        public virtual ListItem[] GetItems(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }

            return this.ListItems.GetItems(itemIds);
        }

        /// <summary>
        /// Получает значения указанных свойств элементов списка.
        /// </summary>
        /// <param name="itemIds">Массив, содержащий идентификаторы элементов.</param>
        /// <param name="propertyNames">Массив, содержащий названия получаемых свойств.</param>
        /// <returns>Массив объектов, реализующих интерфейс <see cref="IListItemValues"/>, и содержащих значения указанных свойств элементов.</returns>
        public virtual IListItemValues[] GetPropertyValues(int[] itemIds, string[] propertyNames)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }
            if (propertyNames == null)
            {
                throw new ArgumentNullException(nameof(propertyNames));
            }

            // The derived class converts names to columns before any filtering, so its conversion
            // runs even when every requested id is synthetic.
            var columns = this.ConvertToColumns(propertyNames);

            // Synthetic items have no real column values, so the query is split whenever any
            // synthetic ids exist.
            var extraItemIds = this.extraItems.GetAll();
            if (extraItemIds != null)
            {
                var extraItemIdSet = new HashSet<int>(extraItemIds);
                return this.GetPropertyValuesExceptExtraItems(itemIds, columns, extraItemIdSet);
            }
            else
            {
                // No synthetic items exist, so the values come from ListItems in a single call.
                return this.ListItems.GetColumnValues(itemIds, columns);
            }
        }

        /// <summary>
        /// Получает идентификаторы сберегаемых элементов списка.
        /// </summary>
        /// <returns>
        /// Список идентификаторов или null, если сберегаемые элементы отсутствуют.
        /// </returns>
        /// <remarks>
        /// Сберегаемыми элементами называют элементы, созданные контроллером при работе со списком. 
        /// Контроллер не имеет отношения к этим элементам и не должен выполнять операции(например, 
        /// удаление выбранных элементов) над ними.
        /// </remarks>
        public IList<int> GetExtraItemIds()
        {
            // Returns the holder's value as is, so null means that no synthetic item has been
            // added yet.
            return this.extraItems.GetAll();
        }

        /// <summary>
        /// Получает типы для заданных элементов списка.
        /// </summary>
        /// <param name="itemIds">Массив, содержащий идентификаторы элементов, для которых требуется получить их типы.</param>
        /// <returns>Массив, содержащий типы элементов.</returns>
        public virtual ListItemTypeInfo[] GetItemTypes(int[] itemIds)
        {
            // Types come from ListItems first. Additional flags are then merged into those same
            // objects in place, subject to LoadAdditionalDataCountLimit.
            var itemTypes = this.ListItems.GetItemTypes(itemIds);
            this.LoadItemTypesAdditionalData(itemTypes, itemIds);
            return itemTypes;
        }

        /// <summary>
        /// Загружает типы дополнительных данных для элементов, имеющих заданный тип.
        /// </summary>
        /// <param name="itemType">Объект, указывающий заданный тип элементов.</param>
        /// <param name="itemIds">Массив, содержащий идентификаторы элементов, для которых требуется получить типы дополнительных данных.</param>
        public virtual void LoadItemTypeAdditionalData(ListItemTypeInfo itemType, int[] itemIds)
        {
            if (itemType == null)
            {
                throw new ArgumentNullException(nameof(itemType));
            }
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }

            // Wrapping the single type in an array means the shared loader builds at most one
            // builder. Items in itemIds whose last objectClass value does not match that type are
            // read but skipped.
            var itemTypes = new[] { itemType };
            this.LoadItemTypesAdditionalData(itemTypes, itemIds);
        }

        /// <summary>
        /// Удаляет указанные элементы списка.
        /// </summary>
        /// <param name="itemIds">Массив, содержащий идентификаторы удаляемых элементов.</param>
        public virtual void RemoveItems(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }

            // Removal goes straight to ListItems; ids recorded in the extra-items holder are not
            // cleared here.
            this.ListItems.Remove(itemIds);
        }

        /// <summary>
        /// Сбрасывает указанные значения свойств заданных элементов.
        /// </summary>
        /// <param name="itemIds">Массив, содержащий идентификаторы объектов, для которых требуется сбросить значения свойств.</param>
        /// <param name="resetItemEntities">Признак необходимости удаления ссылок на объекты.</param>
        /// <param name="propertyNames">Массив, содержащий названия свойств, значения которых требуется сбросить.</param>
        public void ResetPropertyValues(int[] itemIds, bool resetItemEntities, string[] propertyNames)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }
            if (propertyNames == null)
            {
                throw new ArgumentNullException(nameof(propertyNames));
            }

            // Property names are passed through as names, without the ConvertToColumns step that
            // GetPropertyValues applies.
            this.ListItems.ResetColumnValues(itemIds, resetItemEntities, propertyNames);
        }

        /// <summary>
        /// Экспортирует данные объектов в файл определенного формата.
        /// </summary>
        /// <param name="parameters">Параметры экспорта.</param>
        /// <param name="cancellationToken">Токен отмены задачи.</param>
        /// <returns>Результат выполнения операции.</returns>
        public async Task<OperationResult> ExportItemsAsync(
            ListViewExportParams parameters, CancellationToken cancellationToken)
        {
            // Because the method is async, a null parameters argument surfaces as a faulted task
            // rather than a synchronous throw. Any later failure, including cancellation, is
            // returned as a failed OperationResult.
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }
            try
            {
                // The document factory is fetched as a well-known directory object and cast with
                // As.
                var documentFactory = (await this.directoryObjectProvider
                    .GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportDocumentFactory))
                    .As<IReportDocumentFactory>();

                // Cancellation is checked only between the awaited steps; the token is not passed
                // into those steps.
                cancellationToken.ThrowIfCancellationRequested();
                var document = await this.CreateExportDocumentAsync(documentFactory, parameters);

                cancellationToken.ThrowIfCancellationRequested();
                // Calls the protected overload, which derived classes may override to change how
                // items are written.
                return await this.ExportItemsAsync(document, parameters.ItemIds);
            }
            catch (Exception ex)
            {
                // The exception is wrapped rather than rethrown, so callers must inspect the
                // result instead of catching.
                return new OperationResult(ex);
            }
        }

        /// <summary>
        /// Обновляет параметры.
        /// </summary>
        /// <param name="updateParams">Параметры обновления данных, специфичные для конкретного провайдера представления списка.</param>
        public virtual void Update(IDictionary<string, object> updateParams)
        {
            // Do nothing by default.
        }

        /// <summary>
        /// Пингует объекты.
        /// </summary>
        public void Ping()
        {
            // Forwarded to ListItems, so this throws if no list has been assigned.
            this.ListItems.Ping();
        }

        /// <summary>
        /// Получает или задает провайдер элементов.
        /// </summary>
        protected IListItems ListItems
        {
            get
            {
                // Reading the property before a derived class assigns it throws
                // InvalidOperationException; this covers Count, paging, value reads and the
                // synthetic-item builder.
                if (this.listItems == null)
                {
                    throw new InvalidOperationException();
                }
                return this.listItems;
            }
            set
            {
                this.listItems = value;
            }
        }

        /// <summary>
        /// Возвращает провайдер объектов.
        /// </summary>
        protected IDirectoryObjectProvider DirectoryObjectProvider
        {
            get
            {
                return this.directoryObjectProvider;
            }
        }

        /// <summary>
        /// Возвращает провайдер доменов, содержащих объекты.
        /// </summary>
        protected IManagedDomainsUtils ManagedDomainsUtils
        {
            get
            {
                return this.managedDomainsUtils;
            }
        }

        /// <summary>
        /// Выгружает объекты в файл.
        /// </summary>
        /// <param name="reportDocument">Объект, реализующий интерфейс <see cref="IReportDocument"/>.</param>
        /// <param name="itemIds">Массив, содержащий идентификаторы объектов, для которых требуется осуществить выгрузку.</param>
        /// <returns>Результат выполнения операции.</returns>
        protected virtual Task<OperationResult> ExportItemsAsync(IReportDocument reportDocument, int[] itemIds)
        {
            if (reportDocument == null)
            {
                throw new ArgumentNullException(nameof(reportDocument));
            }

            return reportDocument.GenerateDocumentAsync(this.listItems, itemIds);
        }

        /// <summary>
        /// Преобразует названия свойств объектов, к которым должен быть осуществлен доступ, в колонки элементов провайдера объектов.
        /// </summary>
        /// <param name="propertyNames">Массив, содержащий названия свойств объектов.</param>
        /// <returns>Массив, содержащий колонки провайдера объектов.</returns>
        protected abstract object[] ConvertToColumns(string[] propertyNames);

        /// <summary>
        /// Создает документ, предназначенный для экспорта объектов.
        /// </summary>
        /// <param name="documentFactory">Фабрика документов отчета.</param>
        /// <param name="parameters">Параметры экспорта.</param>
        protected abstract Task<IReportDocument> CreateExportDocumentAsync(
            IReportDocumentFactory documentFactory, ListViewExportParams parameters);

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с освобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        /// <param name="disposing">Признак необходимости удаления управляемых ресурсов.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Abort is attempted only if a list was ever assigned, and any exception it raises is
            // swallowed so disposal completes. The disposing flag is not consulted.
            if (this.listItems != null)
            {
                try
                {
                    this.listItems.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        private int AddGenerationAbortedItem()
        {
            // The message text comes from localized resources under a fixed key.
            string displayName = this.resourceProvider.GetString("Common.OperationCanceledByUser_Srv");
            return this.AddExtraItem(displayName, infoMessageDisplayType);
        }

        private int? AddErrorItem(Exception exception)
        {
            return this.AddExtraItem(exception.Message, errorMessageDisplayType);
        }

        private int AddExtraItem(string displayName, string displayType)
        {
            // Synthetic items are created through a builder that comes from the well-known DAO
            // object and is bound to the current ListItems. AddCustomItem receives -1 and null
            // along with the text and display type, and its returned int is used as the new item's
            // id.
            var dao = this.directoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.DAO);
            var builderFactory = dao.As<IListItemsBuilderFactory>();
            var builder = builderFactory.CreateListItemsBuilder(this.ListItems);
            int result = builder.AddCustomItem(-1, displayName, displayType, null);

            return result;
        }

        private IListItemValues[] GetPropertyValuesExceptExtraItems(int[] itemIds, object[] columns, HashSet<int> extraItemIds)
        {
            // We'll be sequentially building a new collection without any extraItemIds in it.
            // As long as this new collection matches the original one, we just keep skipping elements.
            // The list is only populated after a mismatch has been discovered.
            List<int> onlyRealItemIds = null;
            // Example: with itemIds [5, 9, 7] and synthetic id 9, nothing happens at i=0; at i=1
            // the list is created holding [5]; at i=2 the id 7 is appended, giving [5, 7].
            for (int i = 0; i < itemIds.Length; ++i)
            {
                int itemId = itemIds[i];
                if (extraItemIds.Contains(itemId))
                {
                    if (onlyRealItemIds == null)
                    {
                        onlyRealItemIds = new List<int>(itemIds.Length);
                        for (int j = 0; j < i; ++j)
                        {
                            onlyRealItemIds.Add(itemIds[j]);
                        }
                    }
                }
                else if (onlyRealItemIds != null)
                {
                    onlyRealItemIds.Add(itemId);
                }
            }

            IListItemValues[] partialResult;
            if (onlyRealItemIds == null)
            {
                // extraItemIds do not intersect with itemIds, no modifications needed at all.
                return this.ListItems.GetColumnValues(itemIds, columns);
            }
            else
            {
                if (onlyRealItemIds.Count == 0)
                {
                    // No real items to query.
                    partialResult = Array.Empty<IListItemValues>();
                }
                else
                {
                    // Only the real ids are sent, as a new array, so ListItems never sees
                    // synthetic ids in this query.
                    partialResult = this.ListItems.GetColumnValues(onlyRealItemIds.ToArray(), columns);
                }
            }

            // The result keeps the caller's length and order. Each real id takes the next partial
            // result in sequence, and every other slot gets a fresh object from
            // listItemValuesCreator. Continuing the example, the output is [values of 5, new
            // object, values of 7].
            var result = new IListItemValues[itemIds.Length];
            int nextPartialResultItemIndex = 0;
            for (int i = 0; i < itemIds.Length; ++i)
            {
                int itemId = itemIds[i];
                // onlyRealItemIds is itemIds in order with the synthetic ids removed, so each real
                // id meets its own entry exactly when it is reached, and synthetic ids never
                // match.
                if (nextPartialResultItemIndex < onlyRealItemIds.Count && itemId == onlyRealItemIds[nextPartialResultItemIndex])
                {
                    result[i] = partialResult[nextPartialResultItemIndex];
                    nextPartialResultItemIndex += 1;
                }
                else
                {
                    result[i] = this.listItemValuesCreator();
                }
            }

            return result;
        }

        private void LoadItemTypesAdditionalData(ListItemTypeInfo[] itemTypes, int[] itemIds)
        {
            if (itemTypes == null)
            {
                throw new ArgumentNullException(nameof(itemTypes));
            }
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }

            // Checked before any other work: with more than the limit, no flags are loaded and no
            // property query is made.
            if (itemIds.Length > LoadAdditionalDataCountLimit)
            {
                return;
            }

            // One builder per object type name, compared case-insensitively. A later type info
            // whose object type was already seen is skipped, so only the first type info with a
            // given name receives flags.
            Dictionary<string, AdditionalDataBuilder> builders = new Dictionary<string, AdditionalDataBuilder>(
                StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < itemTypes.Length; ++i)
            {
                var typeInfo = itemTypes[i];
                // Only directory-object types with a DirectoryObjectEntitySubtype can get a
                // builder; all other types keep their AdditionalData unchanged.
                if (typeInfo.EntityType != ListItemTypeEntityType.DirectoryObject)
                {
                    continue;
                }
                if (typeInfo.EntitySubtype == null)
                {
                    continue;
                }
                var entityType = typeInfo.EntitySubtype as DirectoryObjectEntitySubtype;
                if (entityType == null)
                {
                    continue;
                }
                if (builders.ContainsKey(entityType.ObjectType))
                {
                    continue;
                }

                // The user-like types and adm- mailbox variants get UserAdditionalDataBuilder,
                // group and contact get ContactOrGroupAdditionalDataBuilder, and computer gets
                // AccountAdditionalDataBuilder. Any other name gets no builder and is not tracked.
                AdditionalDataBuilder builder = null;
                if (StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, "user")
                    || StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, "inetOrgPerson")
                    || StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, @"adm-LinkedMailbox")
                    || StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, "adm-RoomMailbox")
                    || StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, "adm-EquipmentMailbox"))
                {
                    builder = new UserAdditionalDataBuilder(typeInfo, this);
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, "group"))
                {
                    builder = new ContactOrGroupAdditionalDataBuilder(typeInfo, this);
                }
                if (StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, "contact"))
                {
                    builder = new ContactOrGroupAdditionalDataBuilder(typeInfo, this);
                }
                if (StringComparer.OrdinalIgnoreCase.Equals(entityType.ObjectType, "computer"))
                {
                    builder = new AccountAdditionalDataBuilder(typeInfo, this);
                }

                if (builder != null)
                {
                    builders.Add(entityType.ObjectType, builder);
                }
            }
            // If none of the types is supported, no property query is made.
            if (builders.Count == 0)
            {
                return;
            }

            // objectClass is always requested because it routes each item to a builder. The other
            // names are the union of every builder's names, so one query covers all types.
            HashSet<string> commonRequiredPropertyNames = new HashSet<string>();
            commonRequiredPropertyNames.Add("objectClass");
            foreach (var pair in builders)
            {
                pair.Value.AddRequiredPropertyNames(commonRequiredPropertyNames);
            }

            // Goes through GetPropertyValues, so synthetic ids yield objects from
            // listItemValuesCreator instead of being sent to ListItems.
            var itemValuesArray = this.GetPropertyValues(itemIds, commonRequiredPropertyNames.ToArray());
            foreach (var itemValues in itemValuesArray)
            {
                // Items with a null or empty objectClass value are skipped and affect no builder.
                var objectClasses = itemValues.GetColumnValues("objectClass");
                if (objectClasses == null || objectClasses.Length == 0)
                {
                    continue;
                }

                // The last objectClass value is used as the type name. For example, [top, person,
                // organizationalPerson, user] is routed to the user builder.
                string objectType = (string)objectClasses[objectClasses.Length - 1];
                AdditionalDataBuilder builder;
                // Items whose class has no builder, including classes of types not requested, are
                // ignored.
                if (builders.TryGetValue(objectType, out builder))
                {
                    builder.ProcessItemValues(itemValues);
                }
            }

            // Flags are written back only after every item has been processed, so each builder's
            // result reflects all of its items together.
            foreach (var pair in builders)
            {
                pair.Value.AssignResult();
            }
        }
    }
}
