/*
 * Sets a user's home folder in the directory service and, for a UNC path, first creates the folder
 * on the file share. The constructor validates the arguments and accepts a drive letter only
 * together with a UNC path. For a UNC path, Execute reads the user's SID and current homeDirectory
 * and passes them to the nested CreateDirectoryOperation. It runs that operation through
 * ExecuteIOOperation and only then writes homeDirectory and homeDrive. A non-UNC path skips folder
 * creation and writes only homeDirectory. The nested operation refuses to run when a different,
 * existing home folder is already recorded, and it only logs a warning when the target folder
 * already exists.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using AdsStrings = Daldalio.Adaxes.Resources.AdsiStrings;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory;

internal class CreateHomeDirectoryOperation : HomeDirectoryOperationBase
{
    private readonly string directoryPath;
    private readonly string driveLetter;
    /// <summary>
    /// Rights to grant the user on the new folder; in the inherit mode
    /// ADM_USERACCESSPERMISSION_NONE means no rule is merged into the inherited ACL.
    /// </summary>
    private readonly ADM_USERACCESSPERMISSION_ENUM userAccessPermissions;
    /// <summary>
    /// When true, the folder is created with its inherited ACL and the user's rights and ownership
    /// are added afterwards; when false, the full security descriptor is supplied at creation.
    /// </summary>
    private readonly bool inheritPermissionsFromParent;
    private readonly bool setUserAsOwner;

    public CreateHomeDirectoryOperation(AdsPath userPath, DirectoryConnectorOperationContext context,
        IOnPremiseObjectOperationCredentialProvider credentialProvider, string directoryPath, string driveLetter,
        ADM_USERACCESSPERMISSION_ENUM userAccessPermissions, bool inheritPermissionsFromParent,
        bool setUserAsOwner)
        : base(userPath, context, credentialProvider)
    {
        // Validation runs in the constructor, so an invalid path fails before Execute touches the
        // directory or the file share.
        HomeDirectoryArgumentValidator.CheckHomeDirectoryArg(directoryPath, "directoryPath", false);

        if (UncPath.IsUncPath(directoryPath, false))
        {
            HomeDirectoryArgumentValidator.CheckHomeDriveArg(driveLetter, "driveLetter");
        }

        if (!string.IsNullOrEmpty(driveLetter) && !UncPath.IsUncPath(directoryPath, false))
        {
            throw new ArgumentException(Strings.ErrorHomeDirectoryPathHasInvalidFormat);
        }

        this.directoryPath = directoryPath;
        this.driveLetter = driveLetter;
        this.userAccessPermissions = userAccessPermissions;
        this.inheritPermissionsFromParent = inheritPermissionsFromParent;
        this.setUserAsOwner = setUserAsOwner;
    }

    public override object Execute()
    {
        var connector = DirectoryConnectorProvider.Instance.OnPremiseConnector;

        if (UncPath.IsUncPath(directoryPath, false))
        {
            // objectSid is read in its raw binary form, parsed from offset 0, and becomes the SID
            // that is granted rights and, optionally, ownership of the new folder.
            var aceSid = new SecurityIdentifier(connector.GetPropertyValue<byte[]>(UserPath, "objectSid", Context), 0);
            // This is read before ModifyObject below replaces it, so the nested operation can
            // compare the old home folder with the new path.
            var userCurrentHomeDirectory = GetUserCurrentHomeDirectory();
            var operation = new CreateDirectoryOperation(aceSid, userCurrentHomeDirectory,
                directoryPath, userAccessPermissions, inheritPermissionsFromParent, setUserAsOwner);

            // The folder is created before the attributes are written; if an exception leaves
            // ExecuteIOOperation, ModifyObject is not reached and both attributes keep their old
            // values.
            ExecuteIOOperation(operation);

            // Both attributes are replaced with ADS_PROPERTY_UPDATE in a single ModifyObject call.
            var modifications = new PropertyModification[]
            {
                new("homeDirectory", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, directoryPath),
                new("homeDrive", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, driveLetter)
            };
            connector.ModifyObject(UserPath, modifications, Context);
        }
        else
        {
            // A non-UNC path gets no folder creation, and homeDrive is left untouched.
            var modification = new PropertyModification("homeDirectory", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, directoryPath);
            connector.ModifyObject(UserPath, new[] { modification }, Context);
        }

        return null;
    }

    /// <summary>
    /// A null or empty result is treated downstream as "no home folder recorded", which never
    /// blocks creation.
    /// </summary>
    private string GetUserCurrentHomeDirectory()
    {
        return DirectoryConnectorProvider.Instance.OnPremiseConnector.GetPropertyValue<string>(
            UserPath, "homeDirectory", Context);
    }

    /// <summary>
    /// Performs the file system work. A failure to grant permissions or to set the owner is
    /// recorded as a warning in LogEntries instead of being thrown.
    /// </summary>
    private class CreateDirectoryOperation : IOOperation
    {
        private readonly string directoryPath;
        private readonly ADM_USERACCESSPERMISSION_ENUM userAccessPermissions;
        private readonly bool inheritPermissionsFromParent;
        private readonly bool setUserAsOwner;
        private readonly SecurityIdentifier userSid;
        private readonly string userCurrentHomeDirectory;

        public CreateDirectoryOperation(SecurityIdentifier userSid, string userCurrentHomeDirectory,
            string directoryPath, ADM_USERACCESSPERMISSION_ENUM userAccessPermissions,
            bool inheritPermissionsFromParent, bool setUserAsOwner)
        {
            this.directoryPath = directoryPath;
            this.userAccessPermissions = userAccessPermissions;
            this.inheritPermissionsFromParent = inheritPermissionsFromParent;
            this.setUserAsOwner = setUserAsOwner;
            this.userSid = userSid;
            this.userCurrentHomeDirectory = userCurrentHomeDirectory;
        }

        /// <summary>
        /// Answers through the base CanAccessShare check on the target path.
        /// </summary>
        public override bool CanExecuteUnderCurrentAccount()
        {
            return CanAccessShare(directoryPath);
        }

        public override void Execute(ExecuteIOOperationContext context)
        {
            // Stops a user from being switched to a new folder while a different, existing home
            // folder is still recorded.
            if (IsAnotherHomeDirectoryAlreadySpecified())
            {
                throw new DirectoryComException(Strings.ErrorCantCreateUserHomeDirectoryAnotherAlreadyExists, ComHresult.FromWin32(0x200D));
            }

            var directory = new DirectoryInfo(directoryPath);
            // An existing target folder is accepted as it is: a warning is logged, and its
            // permissions and owner are not changed.
            if (directory.Exists)
            {
                var entry = new AdmExecutionLogEntry(1, MessageType.Warning,
                    Strings.WarningUserHomeDirectoryExists, null);
                LogEntries.Add(entry);
                return;
            }

            var currentAccountSid = context.GetCurrentAccountSid();
            // The owner flag is true only when setUserAsOwner is set and permissions are not
            // inherited, because the inherit mode assigns ownership in a separate later step.
            var directorySecurity = CreateDirectorySecurity(true, ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE, userAccessPermissions, userSid,
                    currentAccountSid, setUserAsOwner && !inheritPermissionsFromParent);

            if (inheritPermissionsFromParent)
            {
                // Create the folder without the security settings, then update the security settings, then set the owner.
                // This is to avoid the case when we specified the ownership in settings and have no rights to modify the permissions.

                // Create directory
                directory.Create();

                // When no rights are requested, the ACL merge is skipped and the folder keeps only
                // what it inherits.
                if (userAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE)
                {
                    // Get directory's access control settings
                    try
                    {
                        var securitySettings = directory.GetAccessControl();
                        // The generated rules are added in place to the folder's current,
                        // inherited ACL; the method's return value is the same object and is not
                        // needed.
                        ModifyDirectorySecuritySettings(securitySettings, directorySecurity);
                        directory.SetAccessControl(securitySettings);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        var entry = new AdmExecutionLogEntry(1, MessageType.Warning,
                            AdsStrings.ErrorFailedToDesignateUserAccessPermission, null);
                        LogEntries.Add(entry);
                        // Returning here also skips the owner assignment below.
                        return;
                    }
                }

                if (setUserAsOwner)
                {
                    try
                    {
                        // Only the owner section is read and written, so setting the owner does
                        // not require rights over the ACL.
                        var securitySettings = directory.GetAccessControl(AccessControlSections.Owner);
                        securitySettings.SetOwner(this.userSid);

                        try
                        {
                            directory.SetAccessControl(securitySettings);
                        }
                        catch (InvalidOperationException)
                        {
                            var entry1 = new AdmExecutionLogEntry(1, MessageType.Warning,
                                AdsStrings.ErrorFailedToDesignateAsDirectoryOwner, null);
                            LogEntries.Add(entry1);

                            // Some users are not allowed to modify the owner,
                            // so pass the access control modification to create such rights.
                            securitySettings = directory.GetAccessControl();
                            // The TakeOwnership grant applies to the folder and is inherited by
                            // child folders and files, but with NoPropagateInherit it reaches only
                            // one level down. If this SetAccessControl is denied, the outer
                            // handler catches the UnauthorizedAccessException, logs the owner
                            // warning and returns.
                            var rule = new FileSystemAccessRule(this.userSid, FileSystemRights.TakeOwnership,
                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                            securitySettings.AddAccessRule(rule);
                            directory.SetAccessControl(securitySettings);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        var entry = new AdmExecutionLogEntry(1, MessageType.Warning,
                            AdsStrings.ErrorFailedToDesignateUserAsDirectoryOwner, null);
                        LogEntries.Add(entry);
                        return;
                    }
                }
            }
            else
            {
                // Create directory and apply security settings.
                directory.Create(directorySecurity);
            }
        }

        private bool IsAnotherHomeDirectoryAlreadySpecified()
        {
            // Null or empty means no home folder is recorded, so nothing can conflict.
            if (String.IsNullOrEmpty(this.userCurrentHomeDirectory))
            {
                return false;
            }

            DirectoryInfo currentHomeDirectory;
            // A stored value that is not a usable path (invalid, too long or not permitted) counts
            // as no existing folder rather than blocking creation; the security case is also
            // logged.
            try
            {
                currentHomeDirectory = new DirectoryInfo(this.userCurrentHomeDirectory);
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
            catch (System.Security.SecurityException)
            {
                Logger.Log(1107, this.userCurrentHomeDirectory);
                return false;
            }

            // A recorded folder that no longer exists does not block creation.
            if (!currentHomeDirectory.Exists)
            {
                return false;
            }

            if (FilePathEqualityComparer.Instance.Equals(this.directoryPath, currentHomeDirectory.FullName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Merges newSecuritySettings into securitySettings in place. Every access and audit rule,
        /// explicit and inherited, is added, and the owner and group are copied only when they are
        /// set. The returned object is the same instance that was passed in.
        /// </summary>
        private static DirectorySecurity ModifyDirectorySecuritySettings(DirectorySecurity securitySettings,
            DirectorySecurity newSecuritySettings)
        {
            // Add new security rules
            foreach (FileSystemAccessRule fileSystemAccessRule in newSecuritySettings.GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                securitySettings.AddAccessRule(fileSystemAccessRule);
            }

            var ownerSid = newSecuritySettings.GetOwner(typeof (SecurityIdentifier));
            if (ownerSid != null)
            {
                securitySettings.SetOwner(ownerSid);
            }

            var groupSid = newSecuritySettings.GetGroup(typeof (SecurityIdentifier));
            if (groupSid != null)
            {
                securitySettings.SetGroup(groupSid);
            }

            foreach (FileSystemAuditRule fileSystemAuditRule in newSecuritySettings.GetAuditRules(true, true, typeof(SecurityIdentifier)))
            {
                securitySettings.AddAuditRule(fileSystemAuditRule);
            }

            return securitySettings;
        }
    }
}
