using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Condition to check if mailbox is enabled
    /// </summary>
    [Guid("7D8C49E2-53F9-4BBD-B62E-C89C5F3251B8")]
    [DirectorySerializable]      
    [ComVisible(true)]
    public class MailboxEnabledCondition : ConditionBase,
                                           IAdmMailboxEnabledCondition
    {
        /// <summary>
        /// Stored IS/IS NOT operator that decides whether Test returns true for a mailbox or for
        /// its absence; every constructor without an explicit operator defaults it to ADM_IS.
        /// </summary>
        private ADM_ISOPERATOR_ENUM isOperator;

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        public MailboxEnabledCondition()
        {
            this.isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
        }

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MailboxEnabledCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
            this.isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
        }

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="isOperator"></param>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MailboxEnabledCondition(ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            this.isOperator = isOperator;
        }

        /// <summary>
        /// Getter and setter for IS operator field
        /// </summary>
        [DirectorySerializableMember("adm-IsOperator")]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get
            {
                return isOperator;
            }
            set
            {
                isOperator = value;
            }
        }

        /// <summary>
        /// Get what the condition checks
        /// </summary>
        public override string WhatIsChecked
        {
            get
            {
                return Daldalio.Adaxes.Resources.ConditionNameTemplates.MailboxEnabledConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// Get the description of the condition
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public override string GetDescription(string objectName)
        {
            return this.GetDescriptionImpl(objectName, false);
        }

        /// <summary>
        /// Get the description of the condition
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public override string GetDescriptionXml(string objectName)
        {
            return this.GetDescriptionImpl(objectName, true);
        }

        /// <summary>
        /// Check if a target object conforms to the condition
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override bool Test(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // A null target object is a caller error and throws, rather than being read as "no
            // mailbox".
            if (command.TargetObject == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorTestConditionTargetObjectIsNullTemplate, this.GetType().FullName));
            }

            // The target must expose the Exchange mail operations, otherwise the check cannot be
            // made and an inappropriate-type exception is thrown instead of returning false.
            IAdmExchangeMailOps adsiExchangeMailbox = command.TargetObject as IAdmExchangeMailOps;
            if (adsiExchangeMailbox == null)
            {
                throw new InappropriateObjectTypeException(string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorTestConditionFailToCastTargetObjectTemplate, typeof(IAdmExchangeMailOps)));
            }

            // Only a recipient type of user mailbox counts as mailbox-enabled; a mail user or any
            // other recipient type is treated as not enabled.
            bool isMailboxEnabled = ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED == adsiExchangeMailbox.RecipientType;
            // With ADM_IS a mailbox gives true; with ADM_IS_NOT the absence of a mailbox gives
            // true. Any other operator value makes the condition false in both cases.
            return isMailboxEnabled ? IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS : IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
        }

        /// <summary>
        /// Retrieve properties the condition depends on
        /// </summary>
        /// <returns></returns>
        protected override string[] GetInvolvedProperties()
        {
            // The MailboxEnabled condition does not depend on any property
            return null;
        }

        /// <summary>
        /// Compare two instances of the condition
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            MailboxEnabledCondition mec = obj as MailboxEnabledCondition;
            if (mec == null)
            {
                return false;
            }
            // Two conditions are equal only when the base state and the operator both match, so
            // ADM_IS and ADM_IS_NOT versions differ.
            return base.Equals(obj) && IsOperator == mec.IsOperator;
        }

        /// <summary>
        /// Get a hash code of the condition instance
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Combines the base hash with the operator, so it stays consistent with Equals.
            return base.GetHashCode() ^ this.isOperator.GetHashCode();
        }

        /// <summary>
        /// Get the description
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="forXml"></param>
        /// <returns></returns>
        private string GetDescriptionImpl(string objectName, bool forXml)
        {
            // The encoder is created only for XML output and is closed before returning; the
            // description text is wrapped into an XML document at the end.
            Daldalio.Adaxes.Utils.XmlEncoder xmlEncoder = forXml ? new Daldalio.Adaxes.Utils.XmlEncoder() : null;

            string description;
            // A null or empty object name selects the templates without a placeholder; otherwise
            // the name is substituted into the template's {0}.
            if (string.IsNullOrEmpty(objectName))
            {
                description = SelectOperatorString(Daldalio.Adaxes.Resources.ConditionNameTemplates.MailboxIsEnabledConditionDescription,
                                                   Daldalio.Adaxes.Resources.ConditionNameTemplates.MailboxIsNotEnabledConditionDescription);
            }
            else
            {
                string template = SelectOperatorString(Daldalio.Adaxes.Resources.ConditionNameTemplates.MailboxIsEnabledConditionDescriptionTemplate,
                                                       Daldalio.Adaxes.Resources.ConditionNameTemplates.MailboxIsNotEnabledConditionDescriptionTemplate);
                description = string.Format(CultureInfo.CurrentCulture, template, objectName);
            }

            if (xmlEncoder != null)
            {
                xmlEncoder.Close();
            }

            return forXml 
                ? Daldalio.Adaxes.Utils.FormattedMessageXml.BuildDocument(description) 
                : description;
        }

        /// <summary>
        /// Select the string matching the IS/IS NOT operator.
        /// </summary>
        /// <param name="isOperatorString"></param>
        /// <param name="isNotOperatorString"></param>
        /// <returns></returns>
        private string SelectOperatorString(string isOperatorString, string isNotOperatorString)
        {
            // Any operator other than ADM_IS or ADM_IS_NOT has no description text and throws, so
            // a description can fail where Test only returns false.
            if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
            {
                return isOperatorString;
            }
            else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
            {
                return isNotOperatorString;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
