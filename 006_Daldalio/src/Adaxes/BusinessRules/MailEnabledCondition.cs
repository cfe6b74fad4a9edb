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
    /// Condition to check if mail is enabled
    /// </summary>
    [Guid("5A57325E-AD98-49EC-B8F3-4BE9CAB58397")]
    [DirectorySerializable]      
    [ComVisible(true)]
    public class MailEnabledCondition : ConditionBase, 
                                        IAdmMailEnabledCondition
    {
        /// <summary>
        /// Stored IS/IS NOT operator; constructors without an explicit operator default it to
        /// ADM_IS.
        /// </summary>
        private ADM_ISOPERATOR_ENUM isOperator;

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        public MailEnabledCondition()
        {
            this.isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
        }

        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MailEnabledCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
            this.isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
        }

        
        /// <summary>
        /// Create new instance of the condition
        /// </summary>
        /// <param name="isOperator"></param>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MailEnabledCondition(ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined) 
        : base(clientContext, pipelined)
        {
            this.isOperator = isOperator;
        }

        /// <summary>
        /// Getter and setter of IS operator field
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
                return Daldalio.Adaxes.Resources.ConditionNameTemplates.MailEnabledConditionWhatIsChecked;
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

            // A null target object throws instead of being treated as not mail-enabled.
            if (command.TargetObject == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorTestConditionTargetObjectIsNullTemplate, this.GetType().FullName));
            }

            // Targets without Exchange mail operations throw an inappropriate-type exception
            // instead of returning false.
            IAdmExchangeMailOps adsiExchangeMailbox = command.TargetObject as IAdmExchangeMailOps;
            if (adsiExchangeMailbox == null)
            {
                throw new InappropriateObjectTypeException(string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorTestConditionFailToCastTargetObjectTemplate, typeof(IAdmExchangeMailOps)));
            }

            // Only the mail user recipient type counts as mail-enabled. A user mailbox is not
            // counted, so this condition and the mailbox condition are true for different objects.
            bool isMailEnabled = ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED == adsiExchangeMailbox.RecipientType;
            // With ADM_IS a mail user gives true; with ADM_IS_NOT any other recipient type gives
            // true. An unknown operator gives false either way.
            return isMailEnabled ? IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS : IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
        }

        /// <summary>
        /// Retrieve properties the condition depends on
        /// </summary>
        /// <returns></returns>
        protected override string[] GetInvolvedProperties()
        {
            // The MailEnabled condition does not depend on any property
            return null;
        }

        /// <summary>
        /// Compare two instances of the condition
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            MailEnabledCondition mec = obj as MailEnabledCondition;
            if (mec == null)
            {
                return false;
            }
            // Equality requires a matching base state and operator.
            return base.Equals(obj) && IsOperator == mec.IsOperator;
        }

        /// <summary>
        /// Get a hash code of the condition instance
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash includes the operator so it matches Equals.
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
            Daldalio.Adaxes.Utils.XmlEncoder xmlEncoder = forXml ? new Daldalio.Adaxes.Utils.XmlEncoder() : null;

            string description;
            // A null or empty object name uses the templates without a name; otherwise the name
            // fills {0}.
            if (string.IsNullOrEmpty(objectName))
            {
                description = SelectOperatorString(Daldalio.Adaxes.Resources.ConditionNameTemplates.MailEnabledIsConditionDescription,
                                                   Daldalio.Adaxes.Resources.ConditionNameTemplates.MailEnabledIsNotConditionDescription);
            }
            else
            {

                string template = SelectOperatorString(Daldalio.Adaxes.Resources.ConditionNameTemplates.MailEnabledIsConditionDescriptionTemplate,
                                                       Daldalio.Adaxes.Resources.ConditionNameTemplates.MailEnabledIsNotConditionDescriptionTemplate);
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
            // An operator outside IS/IS NOT throws here, so describing such a condition fails.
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
