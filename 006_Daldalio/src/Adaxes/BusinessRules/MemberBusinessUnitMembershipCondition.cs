using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Condition to check the member object is inside a business unit
    /// </summary>
    [Guid("7A08315C-016A-4AD8-B33E-609D886A6256")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class MemberBusinessUnitMembershipCondition : BusinessUnitMembershipConditionBase, 
                                                         IAdmMemberBusinessUnitMembershipCondition
    {
        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        public MemberBusinessUnitMembershipCondition()
        {
        }

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberBusinessUnitMembershipCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="businessUnit"></param>
        /// <param name="isOperator"></param>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberBusinessUnitMembershipCondition(IAdmBusinessUnit businessUnit, ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined) : base(businessUnit, isOperator, clientContext, pipelined)
        {
        }

        /// <summary>
        /// Get what the condition checks
        /// </summary>
        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.MemberBusinessUnitMembershipConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// Build the description
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="forXml"></param>
        /// <returns></returns>
        protected override string GetDescriptionImpl(string objectName, bool forXml)
        {
            // A missing or empty unit name is replaced with the enclosed "not available" text, so
            // the template always gets a name.
            string buName = this.GetBusinessUnitName(forXml);
            if (string.IsNullOrEmpty(buName))
            {
                buName = FormattedMessageUtils.EncloseObjectName(Daldalio.Adaxes.Resources.Strings.NotAvailable, forXml);
            }
            string operatorName = this.GetOperatorName(forXml);

            // The object name is not used; the template only takes the operator and the unit name.
            string description = string.Format(CultureInfo.CurrentCulture, ConditionNameTemplates.MemberBusinessUnitMembershipConditionDescriptionTemplate, operatorName, buName);
            return description;
        }

        /// <summary>
        /// Retrieve the object the condition depends on
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        protected override IAdmTop GetObjectToCheckMembership(ICommand command)
        {
            if (command == null)
            {
                return null;
            }

            string groupActionKey = "member";

            // The member DN comes from the group action's "member" value. Anything but exactly one
            // DN gives null, which leaves the base class nothing to check.
            object[] memberPropertyValues;
            if (!TryGetPropertyValuesFromAction(command, groupActionKey, CreatePropertyValueRetrieverOptions.ActionOnlyPropertyValue, out memberPropertyValues)
                ||
                memberPropertyValues.Length != 1)
            {
                // The member's DN could not be obtained
                return null;
            }
            string memberDn = (string)memberPropertyValues[0];

            IAdmObject memberObject;
            try
            {
                // Any failure to bind to the member returns null instead of throwing.
                memberObject = AdmObjectBinder.BindToObject(new AdsPath(null, memberDn), null, false, null);
            }
            catch
            {
                // The object could not be retrieved
                return null;
            }

            return memberObject;
        }

        /// <summary>
        /// Compare two instances of the condition
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The exact type check keeps this condition unequal to other business unit conditions
            // that have the same settings.
            if (!(obj is MemberBusinessUnitMembershipCondition))
            {
                return false;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Get a hash code of the condition instance
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
