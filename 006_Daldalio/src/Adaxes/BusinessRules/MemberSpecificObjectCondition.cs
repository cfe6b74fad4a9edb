using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Condition to check if the member object is specific object
    /// </summary>
    [Guid("744A4FEA-15F5-4F2C-A2F1-F9A085E3CB63")]
    [DirectorySerializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MemberSpecificObjectCondition : SpecificObjectConditionBase, IAdmMemberSpecificObjectCondition
    {
        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        public MemberSpecificObjectCondition()
        {
        }

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberSpecificObjectCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="objectToCompare"></param>
        /// <param name="isOperator"></param>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberSpecificObjectCondition(IAdmObjectReference objectToCompare, ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined) : base(objectToCompare, isOperator, clientContext, pipelined)
        {
        }

        /// <summary>
        /// Get what the condition checks
        /// </summary>
        public override string WhatIsChecked
        {
            get
            {
                return Daldalio.Adaxes.Resources.ConditionNameTemplates.MemberSpecificObjectConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// Get a description for an object
        /// </summary>
        /// <param name="targetObjectName"></param>
        /// <param name="objectToCompareName"></param>
        /// <param name="operatorName"></param>
        /// <param name="forXml"></param>
        /// <returns></returns>
        protected override string GetDescriptionImpl(string targetObjectName, string objectToCompareName, string operatorName, bool forXml)
        {
            // The target name and forXml are not used; only the operator and the compared object's
            // name appear.
            return string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.ConditionNameTemplates.MemberSpecificObjectConditionDescriptionTemplate, operatorName, objectToCompareName);
        }

        /// <summary>
        /// Retrieve the object the condition depends on
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        protected override IAdmTop GetObjectToCheck(ICommand command)
        {
            if (command == null)
            {
                return null;
            }

            string groupActionKey = "member";

            object[] memberPropertyValues;
            // The member DN comes from the "member" value of the group action. Anything but a
            // single DN returns null, so there is no object to compare.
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
                // Any bind failure for the member returns null.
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
            // The type check keeps this condition unequal to other specific-object conditions that
            // have the same settings.
            if (!(obj is MemberSpecificObjectCondition))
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
