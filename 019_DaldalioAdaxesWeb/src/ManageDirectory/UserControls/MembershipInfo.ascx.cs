/*
 * Presenters for a grid showing the group membership of a directory object, in two directions.
 * MemberInfoPresenter treats the target as a group and lists, adds and removes its members;
 * MemberOfInfoPresenter lists the groups the target belongs to and adds it to or removes it from
 * them. The shared base binds the target lazily from the view's path and leaves the grid filter,
 * the add logic and the remove executor to each subclass. Each remove executor copies the target
 * and the view's nested and filter settings when created, handles one membership per selected row,
 * and in Finish rebuilds the grid's search filter builder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public abstract class MembershipInfoPresenter :
        AuthenticatedUserPresenter<IMembershipInfoControl>
    {
        protected MembershipInfoPresenter(IMembershipInfoControl view)
            : base(view)
        {
        }

        /// <summary>
        /// Confirmation text shown before the selected rows are removed; each subclass supplies its
        /// own.
        /// </summary>
        public abstract string RemoveItemsConfirmation { get; }
        public abstract string ShowNestedCheckBoxText { get; }

        /// <summary>
        /// Bound on first access from View.TargetObjectPath and cached for the life of this
        /// presenter, so later changes to that path are not picked up.
        /// </summary>
        protected Daldalio.Adaxes.Interop.Adsi.IAdmTop TargetObject
        {
            get
            {
                if (this.targetObject == null)
                {
                    this.targetObject =
                        this.BindToDirectoryObject(this.View.TargetObjectPath);
                }

                return this.targetObject;
            }
        }

        /// <summary>
        /// Returns the grid's search filter builder for the target, following the view's ShowNested
        /// setting; both subclasses AND a non-empty additionalFilter onto it.
        /// </summary>
        public abstract AsyncFilterBuilder CreateGridSearchFilterBuilder(
            int sizeLimit, string additionalFilter);
        public abstract void AddItems(ICollection<string> newItemPaths);
        public abstract IGridViewSelectedRowOperationExecutor
            CreateExecuterForRemoveOperation();

        /// <summary>
        /// Parses the path and returns the object's full name. It is used to label error results
        /// before binding, so the label exists even when binding fails.
        /// </summary>
        protected static string BuildFullName(string groupPath)
        {
            AdsPath adsPath = new AdsPath(groupPath);
            return AdsiHelper.GetObjectFullName(adsPath);
        }


        /// <summary>
        /// Backing field for TargetObject; null until the first access.
        /// </summary>
        private Daldalio.Adaxes.Interop.Adsi.IAdmTop targetObject;
    }

    public class MemberInfoPresenter : MembershipInfoPresenter
    {
        public MemberInfoPresenter(IMembershipInfoControl view)
            : base(view)
        {
        }

        public override string RemoveItemsConfirmation
        {
            get
            {
                return Strings.DeleteMembersConfirmation;
            }
        }

        public override string ShowNestedCheckBoxText
        {
            get
            {
                return Strings.ShowIndirectMembers;
            }
        }

        /// <summary>
        /// Lists members of the target, including indirect ones when ShowNested is set, capped at
        /// sizeLimit. A null or empty additionalFilter returns the members builder alone; otherwise
        /// the two are combined with AND.
        /// </summary>
        public override AsyncFilterBuilder CreateGridSearchFilterBuilder(
            int sizeLimit, string additionalFilter)
        {
            FetchMembersAsyncFilterBuilder fetchMembersFilterBuilder =
                new FetchMembersAsyncFilterBuilder(this.View.ShowNested,
                    this.TargetObject, sizeLimit);

            if (string.IsNullOrEmpty(additionalFilter))
            {
                return fetchMembersFilterBuilder;
            }
            else
            {
                return new AndCompositeAsyncFilterBuilder(
                    fetchMembersFilterBuilder, additionalFilter);
            }
        }

        public override IGridViewSelectedRowOperationExecutor
            CreateExecuterForRemoveOperation()
        {
            return new RemoveMemebersOperationExecutor(this);
        }

        /// <summary>
        /// Adds every path as a member of the target, which must be a group because it is cast to
        /// IADsGroup. One result per path is collected, and all of them are displayed together
        /// after the loop.
        /// </summary>
        public override void AddItems(ICollection<string> newItemPaths)
        {
            if (newItemPaths == null)
            {
                throw new ArgumentNullException("newItemPaths");
            }

            List<OperationResult> results = new List<OperationResult>();

            IADsGroup targetGroup = (IADsGroup)this.TargetObject;
            
            foreach (string itemPath in newItemPaths)
            {
                OperationResult operationResult =
                    AdsiHelper.AddGroupMember(targetGroup, itemPath, null);
                results.Add(operationResult);
            }

            this.DisplayResults(results, false);
        }


        /// <summary>
        /// Removes the selected rows from the target group and then refreshes the grid. Its state
        /// is taken from the presenter at construction, so Finish uses the settings that were in
        /// force when the remove operation was created.
        /// </summary>
        private class RemoveMemebersOperationExecutor :
            GridViewSelectedRowOperationExecutor
        {
            // Private field names shouldn't contain 'm_' prefix
            // to decrease dependency on view markup.
            private IADsGroup targetGroup;
            private bool showNestedMemebers;
            private string additionalFilter;

            public RemoveMemebersOperationExecutor(
                MemberInfoPresenter parentPresenter)
            {
                this.targetGroup =
                    (IADsGroup)parentPresenter.TargetObject;
                this.showNestedMemebers =
                    parentPresenter.View.ShowNested;
                this.additionalFilter =
                    parentPresenter.View.AdditionalFilter;
            }

            public override bool ContinueIfOperationLeft
            {
                get { return true; }
            }

            public override string StatusMessage
            {
                get { return Strings.RemovingMembers; }
            }

            protected override bool SubstituteSuccessResults
            {
                get { return false; }
            }

            #region Methods

            public override ICollection<string> GetRequiredFieldNames()
            {
                return requiredFieldNames;
            }

            /// <summary>
            /// One call per selected row, with the row key as the member to remove; each result is
            /// appended to OperationResults rather than shown at once.
            /// </summary>
            public override void ProcessRow(GridViewRowDataItem rowDataItem)
            {
                if (rowDataItem == null)
                {
                    throw new ArgumentNullException("rowDataItem");
                }

                OperationResult operationResult =
                    AdsiHelper.RemoveGroupMember(
                        this.targetGroup, rowDataItem.Key, null);

                this.OperationResults.Add(operationResult);
            }

            /// <summary>
            /// Rebuilds the members filter from the saved ShowNested and filter values and the
            /// grid's current SizeLimit, so the grid searches again with the same criteria after
            /// the removals.
            /// </summary>
            public override object Finish()
            {
                base.Finish();

                IDirectoryGridView directoryGridView =
                    (IDirectoryGridView)this.View;

                FetchMembersAsyncFilterBuilder filterBuilder =
                    new FetchMembersAsyncFilterBuilder(
                        this.showNestedMemebers,
                        (Daldalio.Adaxes.Interop.Adsi.IAdmTop)this.targetGroup,
                        directoryGridView.SizeLimit);

                if (!string.IsNullOrEmpty(this.additionalFilter))
                {
                    directoryGridView.SearchFilterAsyncBuilder =
                        new AndCompositeAsyncFilterBuilder(
                            filterBuilder, this.additionalFilter);
                }
                else
                {
                    directoryGridView.SearchFilterAsyncBuilder =
                        filterBuilder;
                }

                // Handler either doesn't process rows or
                // doesn't return any results.
                return null;
            }

            #endregion

            
            /// <summary>
            /// Empty, because this executor reads nothing from a row except its key.
            /// </summary>
            private static readonly string[] requiredFieldNames =
                new string[] { };
        }
    }

    public class MemberOfInfoPresenter : MembershipInfoPresenter
    {
        public MemberOfInfoPresenter(IMembershipInfoControl view)
            : base(view)
        {
        }

        /// <summary>
        /// Fills the confirmation template with the target's name, taken from its ADsPath.
        /// </summary>
        public override string RemoveItemsConfirmation
        {
            get
            {
                Daldalio.Adaxes.Interop.Adsi.IADs adsObject =
                    (Daldalio.Adaxes.Interop.Adsi.IADs)TargetObject;
                return string.Format(CultureInfo.CurrentCulture,
                        Strings.DeleteObjectFromGroupsConfirmTemplate,
                        AdsiHelper.ExtractObjectName(adsObject.ADsPath));
            }
        }

        public override string ShowNestedCheckBoxText
        {
            get
            {
                return Strings.ShowIndirectMembership;
            }
        }

        /// <summary>
        /// Lists the groups that contain the target, including indirect ones when ShowNested is
        /// set, capped at sizeLimit. A non-empty additionalFilter is ANDed onto it.
        /// </summary>
        public override AsyncFilterBuilder CreateGridSearchFilterBuilder(
            int sizeLimit, string additionalFilter)
        {
            FetchParentGroupsAsyncFilterBuilder fetchParentGroupsFilterBuilder =
                new FetchParentGroupsAsyncFilterBuilder(this.View.ShowNested,
                    this.TargetObject, sizeLimit);

            if (string.IsNullOrEmpty(additionalFilter))
            {
                return fetchParentGroupsFilterBuilder;
            }
            else
            {
                return new AndCompositeAsyncFilterBuilder(
                    fetchParentGroupsFilterBuilder, additionalFilter);
            }
        }

        public override IGridViewSelectedRowOperationExecutor
            CreateExecuterForRemoveOperation()
        {
            return new RemoveFromParentGroupOperationExecutor(this);
        }

        /// <summary>
        /// Each path names a group, and the target is added to it as a member. Unlike
        /// MemberInfoPresenter, the target is not cast to a group here, because it is the member.
        /// </summary>
        public override void AddItems(ICollection<string> newItemPaths)
        {
            if (newItemPaths == null)
            {
                throw new ArgumentNullException("newItemPaths");
            }

            List<OperationResult> results = new List<OperationResult>();

            foreach (string itemPath in newItemPaths)
            {
                Daldalio.Adaxes.Interop.Adsi.IAdmTop itemObject = null;
                OperationResult operationResult;
                // Computed before binding so that an error result can still name the group.
                string fullName = BuildFullName(itemPath);

                try
                {
                    // A COM error in this block becomes an error result for this path, and the
                    // loop carries on with the next path.
                    itemObject = this.BindToDirectoryObject(itemPath);
                    IAdmGroup itemGroup = (IAdmGroup)itemObject;

                    operationResult =
                        AdsiHelper.AddGroupMember(
                            itemGroup, this.TargetObject.ADsPath, null);
                }
                catch (COMException x)
                {
                    // Last operation info is available only when binding succeeded; if binding
                    // failed, the result is built from the name and the exception alone.
                    IAdmOperationInfo operationInfo = null;

                    if (itemObject != null)
                    {
                        operationInfo =
                            AdsiHelper.GetLastOperationInfo(itemObject);
                    }

                    operationResult =
                        OperationResult.CreateErrorOperationResult(
                            fullName, x, operationInfo);
                }

                results.Add(operationResult);
            }

            this.DisplayResults(results, false);
        }


        #region Nested Types

        /// <summary>
        /// Removes the target from each selected group and then refreshes the grid. Its state is
        /// copied from the presenter when the executor is created.
        /// </summary>
        private class RemoveFromParentGroupOperationExecutor :
            GridViewSelectedRowOperationExecutor
        {
            // Private field names shouldn't contain 'm_' prefix
            // to decrease dependency on view markup.
            private Daldalio.Adaxes.Interop.Adsi.IAdmTop targetObject;
            private bool showIndirectGroups;
            private string additionalFilter;

            public RemoveFromParentGroupOperationExecutor(
                MemberOfInfoPresenter parentControl)
            {
                this.targetObject = parentControl.TargetObject;
                this.showIndirectGroups = parentControl.View.ShowNested;
                this.additionalFilter =
                    parentControl.View.AdditionalFilter;
            }

            public override bool ContinueIfOperationLeft
            {
                get { return true; }
            }

            public override string StatusMessage
            {
                get { return Strings.RemovingFromSelectedGroups; }
            }

            protected override bool SubstituteSuccessResults
            {
                get { return false; }
            }

            #region Methods

            public override ICollection<string> GetRequiredFieldNames()
            {
                return requiredFieldName;
            }

            /// <summary>
            /// The row key is the group's path: the group is bound with it, and the target's
            /// ADsPath is removed from its members.
            /// </summary>
            public override void ProcessRow(GridViewRowDataItem rowDataItem)
            {
                if (rowDataItem == null)
                {
                    throw new ArgumentNullException("rowDataItem");
                }

                Daldalio.Adaxes.Interop.Adsi.IAdmTop adObject = null;
                OperationResult result;
                string fullName = BuildFullName(rowDataItem.Key);

                try
                {
                    adObject =
                        AdmObjectFactory.GetObject<Daldalio.Adaxes.Interop.Adsi.IAdmTop>(
                            rowDataItem.Key, View.Context);
                    IAdmGroup groupObject = (IAdmGroup)adObject;

                    result =
                        AdsiHelper.RemoveGroupMember(
                            groupObject, this.targetObject.ADsPath, null);
                }
                catch (COMException x)
                {
                    // Without a bound group there is no operation info, so only the name and the
                    // exception describe the failure.
                    IAdmOperationInfo operationInfo = null;

                    if (adObject != null)
                    {
                        operationInfo =
                            AdsiHelper.GetLastOperationInfo(adObject);
                    }

                    result =
                        OperationResult.CreateErrorOperationResult(
                            fullName, x, operationInfo);
                }

                this.OperationResults.Add(result);
            }

            /// <summary>
            /// Rebuilds the parent-groups filter from the saved settings and the grid's current
            /// SizeLimit, so the grid searches again after the removals.
            /// </summary>
            public override object Finish()
            {
                base.Finish();

                // Update async filter builder.
                IDirectoryGridView directoryGridView =
                    (IDirectoryGridView)this.View;

                FetchParentGroupsAsyncFilterBuilder filterBuilder =
                    new FetchParentGroupsAsyncFilterBuilder(
                        showIndirectGroups, targetObject,
                        directoryGridView.SizeLimit);

                if (!string.IsNullOrEmpty(this.additionalFilter))
                {
                    directoryGridView.SearchFilterAsyncBuilder =
                        new AndCompositeAsyncFilterBuilder(
                            filterBuilder, this.additionalFilter);
                }
                else
                {
                    directoryGridView.SearchFilterAsyncBuilder =
                        filterBuilder;
                }

                // Handler either doesn't process rows
                // or doesn't return any results.
                return null;
            }

            #endregion


            /// <summary>
            /// Empty, because only the row key is read.
            /// </summary>
            private static readonly string[] requiredFieldName =
                new string[] { };
        }

        #endregion
    }
}
