/*
 * Exposes configuration-set settings through the pipelined object model. Read requests go to
 * AdmConfigurationSetSettingsHelper along with this object. Changes to the license, service
 * administrators and unmanaged accounts are wrapped in nested PipelinedObjectOperation subclasses
 * and run with Execute(false). Each nested operation keeps the values it was given. It supplies an
 * operation name and a command, built from an action on the parent's non-pipelined object using
 * the parent's client context. SetUnmanagedAccounts reads the current list first so it sends only
 * the differences, and SetLicense reads the stored license to choose between appending and
 * updating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
    [ComVisible(true)]
    public class AdmConfigurationSetSettingsPipelined : AdmContainerPipelined,
        IAdmConfigurationSetSettings3,
        IAdmUnmanagedAccountsInfo,
        IAdmAttributeAliasesOps,
        IAdmAttributeFriendlyNamesOps,
        IConfigurationSetAdminManager,
        IAdmConfigObjectJson
    {
        public AdmConfigurationSetSettingsPipelined(AdmConfigurationSetSettings nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        #region IConfigurationSetAdminManager

        private AdmConfigurationSetAdmistratorManager adminManager;

        /// <summary>
        /// Created on first access and reused by later calls on the same object; it is given this
        /// pipelined object as its owner.
        /// </summary>
        public IAdmConfigurationSetAdministratorManager AdministratorManager => adminManager ??
            (adminManager = new AdmConfigurationSetAdmistratorManager(this));

        #endregion

        #region IAdmConfigurationSetSettings

        public string[] GetServicesDnsHostNames()
        {
            return AdmConfigurationSetSettingsHelper.GetServicesDnsHostNames();
        }

        #endregion

        #region IAdmConfigurationSetSettings2

        public void PingIAdmConfigurationSetSettings2()
        {}

        public bool IsLicenseActivated => AdmConfigurationSetSettingsHelper.IsLicenseActivated(this);

        public void SetLicense(object licenseArg)
        {
            // The operation depends on the argument and the stored value. A null argument clears
            // the license. Otherwise the stored adm-LicenseInfo bytes of the backend
            // ConfigurationSetSettings container are read: if LicenseVerifier reports them empty,
            // the new license is appended; otherwise the existing value is updated.
            ADS_PROPERTY_OPERATION_ENUM operation;
            if (licenseArg == null)
            {
                operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
            }
            else
            {
                // This backend read happens before the argument's type is checked, so an argument
                // that is not a byte[] still causes the read before the InvalidCastException
                // below.
                operation = Licensing.LicenseVerifier.IsEmptyLicense(AdsiHelper.GetAttributeValue<byte[]>(
                        AdmObjectBinder.BindToBackendContainer("ConfigurationSetSettings",
                            PipelineProcessor.ServiceClientContext, false, null),
                        "adm-LicenseInfo", null, false))
                    ? ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND
                    : ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
            }

            byte[] license = null;
            if (licenseArg != null)
            {
                // Only a byte array is accepted; any other type raises InvalidCastException, whose
                // message names the actual and expected types.
                license = licenseArg as byte[];
                if (license == null)
                {
                    throw new InvalidCastException(string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.ErrorInvalidCastTemplate,
                        licenseArg.GetType(),
                        typeof(byte[])));
                }
            }

            // For a null argument, license stays null and is sent together with
            // ADS_PROPERTY_CLEAR.
            var operationObj = new SetAdaxesLicenseOperation(
                this,
                license,
                operation);
            operationObj.Execute(false);
        }

        #endregion

        #region IAdmConfigurationSetSettings3

        public void PingIAdmConfigurationSetSettings3()
        {}

        public void AddAdministrator(byte[] trusteeSid)
        {
            if (trusteeSid == null)
            {
                throw new ArgumentNullException(nameof(trusteeSid));
            }

            // The SID bytes are passed unchanged with APPEND; RemoveAdministrator below follows
            // the same steps with DELETE.
            var operationObj = new AddRemoveServiceAdminOperation(
                this, trusteeSid, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND);
            operationObj.Execute(false);
        }

        public void RemoveAdministrator(byte[] trusteeSid)
        {
            if (trusteeSid == null)
            {
                throw new ArgumentNullException(nameof(trusteeSid));
            }

            var operationObj = new AddRemoveServiceAdminOperation(
                this, trusteeSid, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE);
            operationObj.Execute(false);
        }

        #endregion

        #region IAdmUnmanagedAccountsInfo

        public bool IsUnmanagedAccount(string accountSidArg)
        {
            return AdmConfigurationSetSettingsHelper.IsUnmanagedAccount(this, accountSidArg);
        }

        public IAdmKeyValuePair[] GetUnmanagedAccounts(string[] propertiesToFetchArg)
        {
            return AdmConfigurationSetSettingsHelper.GetUnmanagedAccounts(this, propertiesToFetchArg);
        }

        public void SetUnmanagedAccounts(string[] unmanagedAccountSidsArg)
        {
            // The current list is read first, with null for the properties to fetch; the Key of
            // each entry is used as its SID in the comparisons below.
            var existingAccounts = AdmConfigurationSetSettingsHelper.GetUnmanagedAccounts(this, null);

            // A null or empty argument means clear everything: every existing SID is removed in
            // one operation, and nothing is executed when the list is already empty.
            if (unmanagedAccountSidsArg == null || unmanagedAccountSidsArg.Length == 0)
            {
                if (existingAccounts.Length == 0)
                {
                    return;
                }

                var allExistingSids = new string[existingAccounts.Length];
                for (int i = 0; i < existingAccounts.Length; i++)
                {
                    allExistingSids[i] = existingAccounts[i].Key;
                }

                var operationObj = new SetUnmanagedAccountsOperation(this, null, allExistingSids);
                operationObj.Execute(false);
                return;
            }

            // Both sets compare case-insensitively, so duplicates and SIDs differing only in
            // letter case collapse. For example, new {A, B} against existing {b, C} gives add {A}
            // and remove {C}, and B is left untouched.
            var newSids = new HashSet<string>(unmanagedAccountSidsArg, StringComparer.OrdinalIgnoreCase);

            var existingSids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var account in existingAccounts)
            {
                existingSids.Add(account.Key);
            }

            var toAdd = new HashSet<string>();
            var toRemove = new HashSet<string>();

            foreach (var sid in newSids)
            {
                if (!existingSids.Contains(sid))
                {
                    toAdd.Add(sid);
                }
            }

            foreach (var sid in existingSids)
            {
                if (!newSids.Contains(sid))
                {
                    toRemove.Add(sid);
                }
            }

            // Additions run before removals, as two separate operations, and no operation runs
            // when both sets are empty. If the add operation throws, the removal is never
            // attempted.
            if (toAdd.Count > 0)
            {
                var addOperation = new SetUnmanagedAccountsOperation(this, toAdd.ToArray(), null);
                addOperation.Execute(false);
            }

            if (toRemove.Count > 0)
            {
                var removeOperation = new SetUnmanagedAccountsOperation(this, null, toRemove.ToArray());
                removeOperation.Execute(false);
            }
        }

        #endregion

        public void PingIAdmUnmanagedAccountsInfo()
        {}

        #region IAdmAttributeAliasesOps

        public IAdmAttributeAlias[] GetAliases(ADM_GETATTRALIASMODE_ENUM modeArg)
        {
            return AdmConfigurationSetSettingsHelper.GetAliases(this, modeArg);
        }

        public void SetAliases(IAdmAttributeAlias[] userDefinedAliasesArg)
        {
            AdmConfigurationSetSettingsHelper.SetAliases(this, userDefinedAliasesArg);
        }

        public void PingIAdmAttributeAliasesOps()
        {}

        #endregion

        #region IAdmAttributeFriendlyNamesOps

        public string[] GetLanguages()
        {
            return AdmConfigurationSetSettingsHelper.GetLanguages(this);
        }

        public IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(
            string languageArg,
            ADM_GETATTRFRIENDLYNAMESMODE_ENUM modeArg)
        {
            AdmConfigurationSetSettingsHelper.ValidateFriendlyNamesLanguage(languageArg);
            return AdmConfigurationSetSettingsHelper.GetAttributeFriendlyNames(this, languageArg, modeArg);
        }

        public void SetAttributeFriendlyNames(
            string languageArg,
            IAdmAttributeFriendlyNames[] userDefAttributeFriendlyNamesArg)
        {
            AdmConfigurationSetSettingsHelper.ValidateFriendlyNamesLanguage(languageArg);
            AdmConfigurationSetSettingsHelper.SetAttributeFriendlyNames(this, languageArg, userDefAttributeFriendlyNamesArg);
        }

        public void PingIAdmAttributeFriendlyNamesOps()
        { }

        #endregion
        #region AdmAbstractConfigObject

        public string ToJson(string paramsJsonArg)
        {
            return AdmConfigurationSetSettingsHelper.ToJson(this, paramsJsonArg);
        }

        public void FromJson(string paramsJsonArg, string dataJsonArg)
        {
            AdmConfigurationSetSettingsHelper.FromJson(this, paramsJsonArg, dataJsonArg);
        }
        #endregion

       #region Embedded classes

        /// <summary>
        /// Names and builds the command for adding or removing one service administrator; the
        /// stored operation value decides which.
        /// </summary>
        private class AddRemoveServiceAdminOperation : PipelinedObjectOperation
        {
            private readonly byte[] trusteeSid;
            private readonly ADS_PROPERTY_OPERATION_ENUM operation;

            public AddRemoveServiceAdminOperation(AdmObjectPipelined parentObject, byte[] trusteeSid,
                ADS_PROPERTY_OPERATION_ENUM operation)
                : base(parentObject)
            {
                this.trusteeSid = trusteeSid;
                this.operation = operation;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // The SID bytes are parsed from offset 0 to look up a display name; any operation
                // value other than APPEND gets the remove wording.
                var userName = AddRemoveServiceAdminAction.GetTrusteeName(new Sid(trusteeSid, 0));
                var nameTemplate = operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND
                    ? ActionNameTemplates.AddServiceAdminPresentCapitalized
                    : ActionNameTemplates.RemoveServiceAdminPresentCapitalized;
                
                return string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    nameTemplate,
                    FormattedMessageUtils.EncloseObjectName(userName, false));
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new AddRemoveServiceAdminAction(
                    this.ParentObject.ObjectInfo.ClientContext, false)
                {
                    TrusteeSid = this.trusteeSid,
                    Operation = this.operation
                };
                // The command targets the parent's non-pipelined object and is marked as sent by
                // the client.
                return action.ToCommand(
                    this.ParentObject.NonPipelinedObject, CommandSender.Client,
                    this.ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Carries the license bytes and the property operation that SetLicense chose.
        /// </summary>
        private class SetAdaxesLicenseOperation : PipelinedObjectOperation
        {
            private readonly byte[] license;
            private readonly ADS_PROPERTY_OPERATION_ENUM operation;

            public SetAdaxesLicenseOperation(AdmObjectPipelined parentObject, byte[] license,
                ADS_PROPERTY_OPERATION_ENUM operation)
                : base(parentObject)
            {
                this.license = license;
                this.operation = operation;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // An action with the same values as in CreateCommand is built here only to produce
                // the operation name, with no name formatting applied.
                var action = new SetAdaxesLicenseAction(
                    this.ParentObject.ObjectInfo.ClientContext, false)
                {
                    License = this.license,
                    Operation = this.operation
                };
                return action.GetOperationName(
                    this.ParentObject.NonPipelinedObject,
                    ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new SetAdaxesLicenseAction(
                    this.ParentObject.ObjectInfo.ClientContext, false)
                {
                    License = this.license,
                    Operation = this.operation
                };
                return action.ToCommand(
                    this.ParentObject.NonPipelinedObject, CommandSender.Client,
                    this.ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Holds SIDs to add and SIDs to remove; either array may be null, since
        /// SetUnmanagedAccounts fills only one of them per operation.
        /// </summary>
        private class SetUnmanagedAccountsOperation : PipelinedObjectOperation
        {
            private readonly string[] addUnmanagedAccountSids;
            private readonly string[] removeUnmanagedAccountSids;
            /// <summary>
            /// Set by CreateCommand and read by BuildOperationNameWithoutCommand, so the command
            /// must be created before the name is built.
            /// </summary>
            private SetUnmanagedAccountsAction action;

            public SetUnmanagedAccountsOperation(AdmObjectPipelined parentObject, string[] addUnmanagedAccountSids,
                string[] removeUnmanagedAccountSids)
                : base(parentObject)
            {
                this.addUnmanagedAccountSids = addUnmanagedAccountSids;
                this.removeUnmanagedAccountSids = removeUnmanagedAccountSids;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // Converts the stored action to a command again and derives the name from it
                // through the base BuildOperationName.
                var command = action.ToCommand(
                    this.ParentObject.NonPipelinedObject,
                    CommandSender.Client,
                    this.ParentObject.ObjectInfo.ClientContext);
                return BuildOperationName(command);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // resolveValueRefs is not used; the action is rebuilt on every call from the two
                // SID arrays.
                action = new SetUnmanagedAccountsAction(
                    this.addUnmanagedAccountSids,
                    this.removeUnmanagedAccountSids);
                return action.ToCommand(
                    this.ParentObject.NonPipelinedObject, CommandSender.Client,
                    this.ParentObject.ObjectInfo.ClientContext);
            }
        }

        #endregion
    }
}
