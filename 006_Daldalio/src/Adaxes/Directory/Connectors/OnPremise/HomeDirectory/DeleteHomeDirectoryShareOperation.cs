/*
 * Removes the network share that a user's home folder points to and rewrites homeDirectory to a
 * replacement UNC path. Execute reads the stored home folder as a UNC path and returns quietly
 * when there is none or it cannot be read as one. Otherwise it runs DeleteShareOperation through
 * ExecuteIOOperation. The nested operation reports the replacement through NewHomeDirectoryValue,
 * which stays null when no share exists, and in that case the attribute is left alone. homeDrive
 * is not changed here.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using AdsStrings = Daldalio.Adaxes.Resources.AdsiStrings;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory;

internal class DeleteHomeDirectoryShareOperation : HomeDirectoryOperationBase
{
    public DeleteHomeDirectoryShareOperation(AdsPath userPath, DirectoryConnectorOperationContext context,
        IOnPremiseObjectOperationCredentialProvider credentialProvider)
        : base(userPath, context, credentialProvider)
    {
    }

    public override object Execute()
    {
        Utils.UncPath userCurrentHomeDirectory;

        try
        {
            // A missing value and an InvalidOperationException both end the operation silently,
            // with no share or attribute changes.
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

        var operation = new DeleteShareOperation(userCurrentHomeDirectory);
        ExecuteIOOperation(operation);
        // Null means the share did not exist, so there is nothing to rewrite.
        if (operation.NewHomeDirectoryValue == null)
        {
            return null;
        }

        var modifications = new[]
        {
            new PropertyModification("homeDirectory", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                operation.NewHomeDirectoryValue.ToString())
        };
        DirectoryConnectorProvider.Instance.OnPremiseConnector.ModifyObject(UserPath, modifications, Context);

        return null;
    }

    private class DeleteShareOperation : IOOperation
    {
        private readonly Utils.UncPath userCurrentHomeDirectoryAsUncPath;
        /// <summary>
        /// Written only by Execute and read by the outer operation after ExecuteIOOperation
        /// returns.
        /// </summary>
        private Utils.UncPath newHomeDirectoryValue;

        public DeleteShareOperation(Utils.UncPath userCurrentHomeDirectoryAsUncPath)
        {
            this.userCurrentHomeDirectoryAsUncPath = userCurrentHomeDirectoryAsUncPath;
        }

        public override bool CanExecuteUnderCurrentAccount()
        {
            return CanAccessShare(this.userCurrentHomeDirectoryAsUncPath);
        }

        public override void Execute(ExecuteIOOperationContext context)
        {
            // Reset first, so a value from an earlier run cannot survive a run that finds no
            // share.
            newHomeDirectoryValue = null;

            try
            {
                if (!NetworkShareUtils.DoesUncPathPointToExistentShare(this.userCurrentHomeDirectoryAsUncPath))
                {
                    return;
                }

                // The replacement path is built from the share's server and share name before the
                // share is deleted, while it still exists.
                newHomeDirectoryValue = NetworkShareUtils.BuildShareUncPathRelativeToAnotherShare(
                    this.userCurrentHomeDirectoryAsUncPath.ServerName, this.userCurrentHomeDirectoryAsUncPath.ShareName);

                NetworkShareUtils.DeleteShare(this.userCurrentHomeDirectoryAsUncPath.ServerName,
                    this.userCurrentHomeDirectoryAsUncPath.ShareName);
            }
            catch (UnauthorizedAccessException exc)
            {
                // Access denied is rethrown as a DirectoryComException whose message names the
                // server and which keeps the original exception as the inner exception;
                // BuildAccessDeniedMessage chooses between the two message templates.
                throw new DirectoryComException(
                    context.BuildAccessDeniedMessage(AdsStrings.ErrorAccessDenidToDeleteShareTemplate,
                        AdsStrings.ErrorAccessDenidToDeleteShareTwoUsersTemplate,
                        this.userCurrentHomeDirectoryAsUncPath.ServerName),
                    unchecked((int)0x80070005), exc);
            }
        }

        public Utils.UncPath NewHomeDirectoryValue
        {
            get { return this.newHomeDirectoryValue; }
        }
    }
}
