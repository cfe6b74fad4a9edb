/*
 * Lists the members of a group in a grid and adds or removes them. Loading reads either the direct
 * or the nested member GUIDs from the target object and turns them into an LDAP OR filter that the
 * grid runs as its search. AddItems and RemoveItems call the group interface once per path, record
 * one OperationResult for each, and show them together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Provides a presenter for a controls that displays members of a directory object.
    /// </summary>
    public class MemberInfoPresenter : MembershipInfoPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberInfoPresenter"/> class with the specified view.
        /// </summary>
        /// <param name="view">An <see cref="IMembershipInfoControl"/> instance.</param>
        public MemberInfoPresenter(IMembershipInfoControl view) : base(view)
        {
        }

        /// <inheritdoc/>
        public override string RemoveItemConfirmation
        {
            get { return ManageDirectoryStrings.DeleteMemberConfirmation; }
        }

        /// <inheritdoc/>
        public override string RemoveItemsConfirmation
        {
            get { return ManageDirectoryStrings.DeleteMembersConfirmation; }
        }

        /// <inheritdoc/>
        public override string ShowNestedCheckBoxText
        {
            get { return ManageDirectoryStrings.ShowIndirectMembers; }
        }


        /// <inheritdoc/>
        /// <exception cref="COMException">
        /// An error has occurred when working with ADSI.
        /// Further information is provided in the <see cref="COMException.ErrorCode"/> property.
        /// </exception>
        public override void LoadMembershipInfo()
        {
            // The ShowNested check box selects which attribute is read: all members, including
            // indirect ones, or only direct members.
            string attributeName = View.ShowNested ? "adm-MembersGuid" : "adm-DirectMembersGuid";
            object[] memberDNs;

            try
            {
                // Each returned value is cast to a byte array below, so the attribute is expected
                // to hold GUID bytes.
                memberDNs = (object[])((IADs)View.TargetObject).GetEx(attributeName);
            }
            catch (COMException e)
            {
                // This one error code is treated as having no members: the filter is cleared and
                // nothing is thrown. Any other error propagates to the caller.
                if (e.ErrorCode == -2147463155)
                {
                    View.GridSearchFilter = String.Empty;
                    return;
                }
                throw;
            }

            StringBuilder bld = new StringBuilder();
            // Only the first GridSizeLimit GUIDs go into the filter; with 500 members and a limit
            // of 200, 200 objectGuid clauses are built and the rest are not shown.
            int count = Math.Min(WebConfig.Current.GridSizeLimit, memberDNs.Length);
            // The clauses are wrapped in a single OR, so the grid matches any object whose
            // objectGuid equals one of the member GUIDs.
            bld.Append("(|");
            for (int i = 0; i < count; ++i)
                bld.Append(FilterBuilder.Create("objectGuid", (byte[])memberDNs[i]));

            bld.Append(")");

            View.GridSearchFilter = bld.ToString();
        }

        /// <inheritdoc/>
        /// <exception cref="ArgumentNullException"><paramref name="newItemPaths"/> is <b>null</b>.</exception>
        public override void AddItems(ICollection<string> newItemPaths)
        {
            if (newItemPaths == null)
                throw new ArgumentNullException("newItemPaths");

            List<OperationResult> operationResults = new List<OperationResult>();
            IADsGroup group = (IADsGroup)View.TargetObject;
            // Every path gets its own try block, so one failed add does not stop the remaining
            // paths.
            foreach (string user in newItemPaths)
            {
                try
                {
                    group.Add(user);
                    operationResults.Add(new OperationResult(null, AdsiHelper.GetLastOperationInfo(View.TargetObject)));
                }
                catch (COMException e)
                {
                    // This specific Win32 error is reported as a success result rather than a
                    // failure.
                    if (e.ErrorCode == ComHresult.FromWin32(8205))
                    {
                        operationResults.Add(new OperationResult(null, AdsiHelper.GetLastOperationInfo(View.TargetObject)));
                    }
                    else
                        operationResults.Add(new OperationResult(e, AdsiHelper.GetLastOperationInfo(View.TargetObject)));
                }
            }
            DisplayOperationsResult(operationResults);
        }

        /// <inheritdoc/>
        /// <exception cref="ArgumentNullException"><paramref name="removeItemPaths"/> is <b>null</b>.</exception>
        public override void RemoveItems(ICollection<string> removeItemPaths)
        {
            if (removeItemPaths == null)
                throw new ArgumentNullException("removeItemPaths");

            List<OperationResult> operationResults = new List<OperationResult>();
            IADsGroup group = (IADsGroup)View.TargetObject;
            foreach (string user in removeItemPaths)
            {
                try
                {
                    group.Remove(user);
                    operationResults.Add(new OperationResult(null, AdsiHelper.GetLastOperationInfo(View.TargetObject)));
                }
                catch (COMException e)
                {
                    // Unlike AddItems, every COMException from a removal is reported as a failure,
                    // with no error code treated as success.
                    operationResults.Add(new OperationResult(e, AdsiHelper.GetLastOperationInfo(View.TargetObject)));
                }
            }
            DisplayOperationsResult(operationResults);
        }
    }
}
