/*
 * A business rule condition that holds when the command's target object belongs to a managed
 * domain whose directory type equals the configured one. Test takes the domain name from the
 * target's DN, finds that domain among all managed domains and compares its DirectoryType.
 * Descriptions for the Administration Console are built from the same setting, and Equals and
 * GetHashCode fold it into the base comparison.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.BusinessRules
{
    [Guid("D1D614B6-16A1-4AEE-A6DA-5F4D7B94AAD5")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class DirectoryTypeCondition : ConditionBase, IAdmDirectoryTypeCondition
    {
        /// <summary>
        /// Starts as OnPremise, matching the DefaultValue declared on the serialized property
        /// below.
        /// </summary>
        private DirectoryType directoryType = DirectoryType.OnPremise;

        public DirectoryTypeCondition()
        {
        }

        public DirectoryTypeCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        ///  Gets or sets the directory type.
        /// </summary>
        /// <value>The directory type.</value>
        [DirectorySerializableMember("adm-DirectoryType", DefaultValue = DirectoryType.OnPremise)]
        public DirectoryType DirectoryType
        {
            get { return directoryType; }
            set { directoryType = value; }
        }

        /// <summary>
        /// Tests the condition.
        /// </summary>
        /// <param name="command">
        /// Command to test condition with.
        /// </param>
        /// <returns>
        /// <c>true</c> if condition is satisfied; otherwise, <c>false</c>.
        /// </returns>
        public override bool Test(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // A missing target object is treated as a caller error and throws rather than making
            // the condition false.
            if (command.TargetObject == null)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorTestConditionTargetObjectIsNullTemplate,
                    GetType().FullName));
            }

            string domainName = AdsiHelper.GetObjectDomain(command.TargetObject.ObjectInfo.DN);
            // Domain names are matched ignoring case; if none of the managed domains matches,
            // FirstOrDefault yields null and the condition is false whatever DirectoryType is set,
            // OnPremise included.
            ManagedDomain managedDomain = ManagedDomainServices.AllManagedDomains.FirstOrDefault(
                d => d.Name.Equals(domainName, StringComparison.OrdinalIgnoreCase));
            return managedDomain != null && managedDomain.DirectoryType == DirectoryType;
        }

        protected override string[] GetInvolvedProperties()
        {
            return null;
        }

        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.DirectoryTypeConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// objectName is ignored; the description depends only on DirectoryType.
        /// </summary>
        public override string GetDescription(string objectName)
        {
            return GetDescriptionImpl(false);
        }

        public override string GetDescriptionXml(string objectName)
        {
            return FormattedMessageXml.BuildDocument(GetDescriptionImpl(true));
        }

        /// <summary>
        /// Instances of other classes, or null, are unequal before the base comparison runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            DirectoryTypeCondition cond = obj as DirectoryTypeCondition;
            if (cond == null)
                return false;

            return base.Equals(obj) &&
                   DirectoryType == cond.DirectoryType;
        }

        /// <summary>
        /// XOR with the base hash keeps equal conditions hashing equally, since Equals compares the
        /// same two parts.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ DirectoryType.GetHashCode();
        }

        private string GetDescriptionImpl(bool xml)
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                ConditionNameTemplates.DirectoryTypeConditionDescriptionTemplate,
                FormattedMessageUtils.EncloseObjectType(GetDirectoryTypeText(), xml));
        }

        private string GetDirectoryTypeText()
        {
            // AzureAD is shown with a fixed "Entra ID" label rather than a resource string; any
            // value other than the two listed gives Strings.NotAvailable.
            switch (DirectoryType)
            {
                case DirectoryType.OnPremise:
                    return ConditionNameTemplates.DirectoryTypeConditionOnPremises;
                case DirectoryType.AzureAD:
                    return "Entra ID";
                default:
                    return Strings.NotAvailable;
            }
        }
    }
}
