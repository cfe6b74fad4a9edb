using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;

using System;

using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Provides a presenter for a controls that displays members and memberships
    /// of a directory object.
    /// </summary>
    public abstract class MembershipInfoPresenter : PresenterBase<IMembershipInfoControl>
    {
        /// <summary>
        /// Gets a message to display when a member or membership is to be removed.
        /// </summary>
        public abstract string RemoveItemConfirmation { get; }

        /// <summary>
        /// Gets a message to display when members or memberships are to be removed.
        /// </summary>
        public abstract string RemoveItemsConfirmation { get; }

        /// <summary>
        /// Gets a message to display next to the check box that toggles showing of indirect members/memberships.
        /// </summary>
        public abstract string ShowNestedCheckBoxText { get; }



        /// <summary>
        /// Loads information on members or memberships of the <see cref="GridControlPresenter{TView}.View"/>'s
        /// <see cref="IGridControlBase.TargetObject"/> object.
        /// </summary>
        public abstract void LoadMembershipInfo();

        /// <summary>
        /// Adds the specified items to the attribute that denotes either members or memberships
        /// of the <see cref="GridControlPresenter{TView}.View"/>'s <see cref="IGridControlBase.TargetObject"/> object.
        /// </summary>
        /// <param name="newItemPaths">AD LDS paths to the objects to add to the relation.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="newItemPaths"/> is <b>null</b>.</exception>
        public abstract void AddItems(ICollection<string> newItemPaths);

        /// <summary>
        /// Removes the specified items from the attribute that denotes either members or memberships
        /// of the <see cref="GridControlPresenter{TView}.View"/>'s <see cref="IGridControlBase.TargetObject"/> object.
        /// </summary>
        /// <param name="removeItemPaths">AD LDS paths to the objects to remove from the relation.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="removeItemPaths"/> is <b>null</b>.</exception>
        public abstract void RemoveItems(ICollection<string> removeItemPaths);


        /// <summary>
        /// Initializes a new instance of the <see cref="MembershipInfoPresenter"/> class with the specified view.
        /// </summary>
        /// <param name="view">An <see cref="IMembershipInfoControl"/> instance.</param>
        protected MembershipInfoPresenter(IMembershipInfoControl view) : base(view)
        {
        }


        /// <summary>
        /// Builds an AD LDS canonical name based on the specified AD LDS path.
        /// </summary>
        /// <param name="groupPath">An AD LDS path.</param>
        /// <returns>An AD LDS canonical name that corresponds to the <paramref name="groupPath"/>.</returns>
        protected static string BuildCanonicalName(string groupPath)
        {
            // The string must parse as an AdsPath, since the canonical name is built from the
            // parsed path.
            AdsPath path = new AdsPath(groupPath);

            return AdsiHelper.GetObjectFullName(path);
        }
    }
}
