/*
 * Deletes a user's home folder, then clears the user's homeDirectory and homeDrive attributes.
 * Execute takes the stored home folder as a UNC path from the base class. When there is no such
 * path, or it cannot be read as one, Execute returns without touching files or attributes. The
 * nested DeleteDirectoryOperation runs through ExecuteIOOperation. It resolves the path, ensures
 * administrators have access, clears read-only flags and then deletes according to the configured
 * condition.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using Strings = Daldalio.Adaxes.Resources.AdsiStrings;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory;

internal class DeleteHomeDirectoryOperation : HomeDirectoryOperationBase
{
    private readonly ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition;

    public DeleteHomeDirectoryOperation(AdsPath userPath, DirectoryConnectorOperationContext context,
        IOnPremiseObjectOperationCredentialProvider credentialProvider, ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition)
        : base(userPath, context, credentialProvider)
    {
        this.homeDirectoryDeleteCondition = homeDirectoryDeleteCondition;
    }

    public override object Execute()
    {
        UncPath userCurrentHomeDirectory;

        // A missing value and an InvalidOperationException both end the operation silently, with
        // no attribute changes.
        try
        {
            userCurrentHomeDirectory = UserCurrentHomeDirectoryAsUncPath;
            if (userCurrentHomeDirectory == null)
            {
                return null;
            }
        }
        catch (InvalidOperationException)
        {
            return null;
        }

        var operation = new DeleteDirectoryOperation(userCurrentHomeDirectory.ToString(), this.homeDirectoryDeleteCondition);
        ExecuteIOOperation(operation);

        // The attributes are cleared once ExecuteIOOperation returns, even when the folder did not
        // exist or was kept because it was not empty.
        var modifications = new[]
        {
            new PropertyModification("homeDirectory", ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR),
            new PropertyModification("homeDrive", ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
        };
        DirectoryConnectorProvider.Instance.OnPremiseConnector.ModifyObject(UserPath, modifications, Context);

        return null;
    }

    private class DeleteDirectoryOperation : IOOperation
    {
        private readonly string homeDirectoryPath;
        private readonly ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition;

        public DeleteDirectoryOperation(string homeDirectoryPath, ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition)
        {
            this.homeDirectoryPath = homeDirectoryPath;
            this.homeDirectoryDeleteCondition = homeDirectoryDeleteCondition;
        }

        public override bool CanExecuteUnderCurrentAccount()
        {
            return CanAccessShare(homeDirectoryPath);
        }

        public override void Execute(ExecuteIOOperationContext context)
        {
            // Ignore non-existent directories

            var directory = new DirectoryInfo(homeDirectoryPath);
            // A missing folder is ignored. This check comes before the condition switch, so an
            // unsupported condition throws only when the folder exists.
            if (!directory.Exists)
            {
                return;
            }
            
            // Translate path, if it points to a share
            string path;
            UncPath uncPath;
            // When the folder is the root of an existing share, deletion targets the path built
            // from that share's server and share name instead of the share path itself.
            if (UncPath.TryParse(directory.FullName, out uncPath) && NetworkShareUtils.DoesUncPathPointToExistentShare(uncPath))
            {
                path = NetworkShareUtils.BuildShareUncPathRelativeToAnotherShare(uncPath.ServerName, uncPath.ShareName
                    ).ToString();
            }
            else
            {
                path = directory.FullName;
            }

            var force = false;
            // force is set only for the if-empty condition, where it restricts deletion to an
            // empty folder; with NONE, a non-empty folder is deleted recursively.
            switch (homeDirectoryDeleteCondition)
            {
                case ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM.ADM_USERHOMEDIRECTORYDELETECONDITION_NONE:
                    break;

                case ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM.ADM_USERHOMEDIRECTORYDELETECONDITION_IFEMPTY:
                    force = true;
                    break;

                default:
                    throw new NotSupportedException();
            }

            var newDirectory = new DirectoryInfo(path);

            // Ensure Administrators have enough permissions to access
            // security settings for files and directories inside. Do it first, because this might change state of the
            // entire structures.
            EnsureAdministratorsHavePermissions(newDirectory, context);

            // Reset ReadOnly flags to permit deletion
            ResetReadOnlyAttributes(newDirectory);

            // Emptiness is measured after the permission and read-only changes, so those changes
            // stay applied when an if-empty folder is kept.
            var isEmpty = newDirectory.GetFileSystemInfos().Length == 0;
            if (force)
            {
                if (isEmpty)
                {
                    newDirectory.Delete();
                }
            }
            else
            {
                if (isEmpty)
                {
                    newDirectory.Delete();
                }
                else
                {
                    newDirectory.Delete(true);
                }
            }
        }

        /// <summary>
        /// Walks the tree depth first, clearing ReadOnly on folders and files so that Delete(true)
        /// is not blocked by them. A folder that is a reparse point is neither changed nor entered,
        /// so the walk does not follow links out of the tree.
        /// </summary>
        private static void ResetReadOnlyAttributes(DirectoryInfo directory)
        {
            // Do not analize reparse points
            if (directory.Attributes.HasFlag(FileAttributes.ReparsePoint))
            {
                return;
            }

            if (directory.Attributes.HasFlag(FileAttributes.ReadOnly))
            {
                directory.Attributes = directory.Attributes & ~FileAttributes.ReadOnly;
            }

            // Files are not checked for the reparse flag; only their ReadOnly bit is cleared.
            foreach (var childFile in directory.GetFiles())
            {
                if (childFile.Attributes.HasFlag(FileAttributes.ReadOnly))
                {
                    childFile.Attributes = childFile.Attributes & ~FileAttributes.ReadOnly;
                }
            }

            foreach (var childDirectory in directory.GetDirectories())
            {
                ResetReadOnlyAttributes(childDirectory);
            }
        }
    }
}
