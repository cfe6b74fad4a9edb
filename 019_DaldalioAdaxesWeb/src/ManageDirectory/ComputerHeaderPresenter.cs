/*
 * Drives the header control for computer accounts. Load reads userAccountControl from the snapshot
 * and the caller's allowed operations, then decides which of the enable, disable and reset buttons
 * the view shows. Each action method writes to the directory object, then asks the view to show
 * the result and redisplay the object. AddPropertiesToLoad has to have put userAccountControl into
 * the load request before Load runs, because Load reads that attribute from the snapshot. The icon
 * property shows a disabled icon for disabled accounts. It falls back to the normal big icon, then
 * to the view's unknown icon.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Presenter of a control that displays directory object header.
	/// </summary>
	public class ComputerHeaderPresenter : SimpleDirectoryObjectHeaderPresenter<IComputerHeader>
	{
		/// <summary>
		/// Presenter's constructor.
		/// </summary>
		/// <param name="view">The owner view.</param>
        public ComputerHeaderPresenter(IComputerHeader view) : base(view) { }

        /// <summary>
        /// Performs initialization of the view.
        /// </summary>
        public override void Load()
        {
            base.Load();

            IADsPropertyList objectSnapshotProperties = View.TargetObjectContext.Snapshot.PropertyList;

            ADS_USER_FLAG_ENUM userFlags = AdsiHelper.GetSinglePropertyValue<ADS_USER_FLAG_ENUM>(
                objectSnapshotProperties,
                "userAccountControl");

            // Objects with the server trust flag get none of the action buttons. Load returns
            // right after base.Load and leaves the view unchanged.
            if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0) return;

            IAdmAllowedOperationsInfo targetObjectInfo = (IAdmAllowedOperationsInfo)View.TargetObjectContext.DirectoryObject;

            // The allowed list is scanned rather than looked up so the name matches
            // case-insensitively. A duplicate entry just sets the flag again.
            bool userAccountControlModifiable = false;
            // Enable or disable account
            foreach (string propertyName in (string[])targetObjectInfo.PropertiesAllowedToModify)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "userAccountControl"))
                {
				    userAccountControlModifiable = true;
				}
			}

			if (userAccountControlModifiable)
			{
				// The button offered is the opposite of the current state: a disabled account gets
				// Enable, and an enabled one gets Disable.
				if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0)
				{
					View.DisplayEnableAccountButton();
				}
				else
				{
					View.DisplayDisableAccountButton();
				}
			}

			// Reset account
			string[] grantedRights = (string[])targetObjectInfo.GrantedExtendedRights;

            // Reset depends only on the force-change-password extended right, not on the
            // userAccountControl check above. So it can appear even when enable and disable do
            // not.
            if (AdsiHelper.IsExtendedRightGranted(grantedRights, ExtendedRights.UserForceChangePassword))
			{
				View.DisplayResetAccountButton();
			}
		}

		/// <summary>
		/// Disables the director object.
		/// </summary>
		public void DisableAccount()
		{
			SetEnabledState(false);
		}

		/// <summary>
		/// Enables the directory object,
		/// </summary>
		public void EnableAccount()
		{
			SetEnabledState(true);
		}

		/// <summary>
		/// Resets the directory object.
		/// </summary>
		public void ResetAccount()
		{
            // The new password comes from the object's RDN value. For a name whose RDN value is
            // WS01, the password becomes ws01$.
            Rdn objectRdn = new Rdn(View.TargetObjectContext.Snapshot.Name);
            string objectShortname = objectRdn.Value.ToLowerInvariant() + "$";

			OperationResult operationResult;
			try
			{
				((IADsUser) View.TargetObjectContext.DirectoryObject).SetPassword(objectShortname);

                // Both branches attach the last-operation info read from the directory object.
                // Only the COM failure branch passes the exception.
                operationResult = new OperationResult((string)null, 
					AdsiHelper.GetLastOperationInfo(View.TargetObjectContext.DirectoryObject));
			}
			catch(System.Runtime.InteropServices.COMException ex)
			{
				operationResult = new OperationResult(ex, 
					AdsiHelper.GetLastOperationInfo(View.TargetObjectContext.DirectoryObject));
			}

			// The path is restored and the object redisplayed even when SetPassword failed, so the
			// view always refreshes after showing the result.
			string objectPath = AdsiHelper.RestoreObjectPath(View.TargetObjectContext.DirectoryObject);
			View.DisplayResult(operationResult);
			View.DisplayObject(objectPath);
		}

        /// <summary>
        /// Fills the list of property names, that should be loaded to generate the view.
        /// </summary>
        /// <param name="propertiesToLoad">The list to fill.</param>
        public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null) throw new ArgumentNullException("propertiesToLoad");

            base.AddPropertiesToLoad(propertiesToLoad);
            // Load reads this attribute from the snapshot, so it is requested here, after the base
            // class adds its own names.
            propertiesToLoad.Add("userAccountControl");
        }

		/// <summary>
		/// Gets the name of the file with an icon for the directory object.
		/// </summary>
		protected override string ObjectIconFileName
		{
			get
            {
                DirectoryObjectType objectType = WebConfig.Current.GetObjectType(View.TargetObjectContext.Snapshot.Class);
			    // Object classes with no configured type get the view's unknown icon.
			    if (objectType == null) return View.UnknownObjectIcon;

				string iconFileName;

				// If the object is disabled, use a disabled icon
				if (((IADsUser)View.TargetObjectContext.DirectoryObject).AccountDisabled)
				{
					// If no disabled icon is configured, this falls through to the normal big icon
					// instead of returning null.
					iconFileName = objectType.GetIcon(DirectoryObjectIconType.BigDisabled);
					if (iconFileName != null) return iconFileName;
				}
				
				iconFileName = objectType.GetIcon(DirectoryObjectIconType.Big);
			    if (iconFileName == null) return View.UnknownObjectIcon;

				return iconFileName;
			}
		}

        private void SetEnabledState(bool enabled)
        {
            // Only userAccountControl is written. Enabling writes 0 and disabling writes 2, so the
            // two values differ only in the bit named by the mask below.
            Dictionary<string, object[]> valuesToModify = new Dictionary<string, object[]>(1, StringComparer.OrdinalIgnoreCase);
            if (enabled)
            {
				valuesToModify.Add("userAccountControl", new object[] {0});
            }
            else
            {
				valuesToModify.Add("userAccountControl", new object[] {2});
            }

			// The mask is paired with the value by attribute name, compared case-insensitively
			// like the values dictionary.
			Dictionary<string, int> masks = new Dictionary<string, int>(1, StringComparer.OrdinalIgnoreCase);
			masks.Add("userAccountControl", 2);

			string objectPath;
			OperationResult operationResult;
			// The result and the path returned through the out parameter both go to the view,
			// whether or not the change succeeded.
			operationResult = AdsiHelper.ModifyObject(View.TargetObjectContext.DirectoryObject, valuesToModify, 
				masks, out objectPath);
			View.DisplayResult(operationResult);
			View.DisplayObject(objectPath);
        }
	}
}
