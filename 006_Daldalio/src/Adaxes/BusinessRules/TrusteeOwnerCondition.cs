using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Represents a condition that will be checked if the object target of the command meets specified criteria.
    /// </summary>
    /// <remarks>
    /// The supported criteria includes:
    /// <list type="bullet">
    /// <item>check if the object has manager or managers listed in "Managed by" list property;</item>
    /// <item>check if the object manager is that user or user's group;</item>
    /// </list>
    /// </remarks>
    [Guid("4BA96DB9-4FED-41E4-9F79-3F30219C4D66")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class TrusteeOwnerCondition : ConditionBase, Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmTrusteeOwnerCondition
    {
        #region Construction

        private Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_ISOPERATOR_ENUM isOperator;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrusteeOwnerCondition"/> class.
        /// </summary>
        public TrusteeOwnerCondition()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrusteeOwnerCondition"/> class with the ability to bind to a directory using specified authentication information.
        /// </summary>
        /// <param name="clientContext">Authentication information to use.</param>
        /// <param name="pipelined">If true, the returned reference will be to a pipelined object.</param>
        public TrusteeOwnerCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrusteeOwnerCondition"/> class with operator and the ability to bind to a directory using specified authentication information.
        /// </summary>
        /// <param name="isOperator"> <see cref="IsOperator"/> property value.</param>
        /// <param name="clientContext">Authentication information to use.</param>
        /// <param name="pipelined">If true, the returned reference will be to a pipelined object.</param>
        public TrusteeOwnerCondition(Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            IsOperator = isOperator;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the operator setting.
        /// </summary>
        /// <value>The operator setting.</value>
        [DirectorySerializableMember("adm-IsOperator")]
        public Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_ISOPERATOR_ENUM IsOperator
        {
            get { return isOperator; }
            set { isOperator = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks whether the specified command meets this condition.
        /// </summary>
        /// <param name="command">Command to check.</param>
        /// <returns>Test result.</returns>
        /// <remarks>
        /// Test will be successful if 
        /// <list type="bullet">
        /// <item>the specified command target object has manager or listed managers,</item>
        /// <item>the user is a user of found managers or belongs to some group managing the command target object,</item>
        /// <item>the <see cref="IsOperator"/> setting is <b>Is</b> (<see cref="ADM_ISOPERATOR_ENUM.ADM_OPERATOR_IS"/>);</item>
        /// </list>
        /// in other cases test will be unsuccessful.
        /// </remarks>
        public override Boolean Test(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (command.TargetObject == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.ErrorTestConditionTargetObjectIsNullTemplate, GetType().FullName));
            }

            // A command with no resolvable user counts as "not a manager": true only for the "is
            // not" operator.
            IAdmObject user = command.ClientContext.AccessToken.GetUser();
            if (user == null)
            {
                // Any operator other than Is and IsNot returns false on every path.
                return (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
            }

            // bind to target object and get managedBy attribute, if this fails then use the API

            bool useAPI = (command.TargetObject.ObjectInfo.ObjectGuid == Guid.Empty);

            List<string> managers = new List<string>();

            if (!useAPI)
            {
                try
                {
                    // Only managedBy and adm-ManagedByList are requested at bind time; both are
                    // read right after, so adding a third attribute here is needed before reading
                    // it.
                    IAdmPropertyList target = (IAdmPropertyList)AdmObjectBinder.BindToObject(
                        ((Daldalio.Adaxes.Interop.Adsi.IADs)command.TargetObject).ADsPath, command.ClientContext, false, new string[] { "managedBy", "adm-ManagedByList" });

                    string manager = AdsiHelper.GetAttributeValue<string>(target, "managedBy", null);
                    if (manager != null)
                    {
                        managers.Add(manager);
                    }

                    string[] listedManagers = AdsiHelper.GetAttributeValues<string>(target, "adm-ManagedByList");
                    if (!Daldalio.Adaxes.Utils.CollectionExtensions.IsNullOrEmpty(listedManagers))
                    {
                        managers.AddRange(listedManagers);
                    }
                }
                catch (COMException ce)
                {
                    // Only this one HRESULT switches to the fallback path; any other COMException
                    // is passed on to the caller.
                    if (ce.ErrorCode == ComHresult.FromWin32(0x2030))
                    {
                        // can't get managedBy attribute

                        useAPI = true;
                    }
                    else
                    {
                        throw;
                    }
                }
            }


            if (useAPI)
            {
                // In the fallback both attributes are read again from scratch, so a partial list
                // from a failed bind can hold duplicates; duplicates only cost an extra owner
                // check.
                object[] values = GetPropertyValues(command, "managedBy");

                if (!Daldalio.Adaxes.Utils.CollectionExtensions.IsNullOrEmpty(values))
                {
                    // Non-string values are dropped rather than converted, so a manager stored in
                    // another form never matches.
                    managers.AddRange(from value in values
                                      select value as string into svalue
                                      where svalue != null
                                      select svalue);

                }

                values = GetPropertyValues(command, "adm-ManagedByList");
                if (!Daldalio.Adaxes.Utils.CollectionExtensions.IsNullOrEmpty(values))
                {
                    managers.AddRange(from value in values
                                      select value as string into svalue
                                      where svalue != null
                                      select svalue);
                }
            }

            // at this point managers list is formed, though, it can be empty
            // now check whether the user is a manager or a user of manager-group

            bool matched = false;
            // The user is wrapped together with its parent groups once, so each manager entry can
            // match either the user itself or any group it belongs to.
            AdmObjectWithParentGroups userAndGroups = new AdmObjectWithParentGroups(user, true);
            // An empty managers list never matches, so a target with no manager yields true only
            // for the "is not" operator.
            foreach (string manager in managers)
            {
                // if user or user's group is a manager, unconditionally return test result

                if (AdsiHelper.IsObjectOwner(manager, userAndGroups))
                {
                    matched = true;
                    // The first matching manager is enough; remaining entries are not checked.
                    break;
                }
            }

            if (!matched)
            {
                return (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
            }

            // so say "Is"

            return (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS);
        }

        #endregion

        #region Protected and private methods

        /// <summary>
        /// Gets the name of the property or properties to be checked.
        /// </summary>
        /// <value>The name of the property being checked.</value>
        public override string WhatIsChecked
        {
            get { return ConditionNameTemplates.TrusteeOwnerConditionWhatIsChecked; }
        }

        /// <summary>
        /// Gets the description of the condition.
        /// </summary>
        /// <param name="objectName">Name of object as composite string.</param>
        /// <returns>Description of the condition.</returns>
        public override string GetDescription(string objectName)
        {
            return GetDescriptionImpl(objectName, false);
        }

        /// <summary>
        /// Gets the description of the condition as xml.
        /// </summary>
        /// <param name="objectName">Name of object as a text inside of xml.</param>
        /// <returns>Description of the condition formatted as xml.</returns>
        public override string GetDescriptionXml(string objectName)
        {
            return GetDescriptionImpl(objectName, true);
        }

        /// <summary>
        /// Gets the names of properties involved in the check.
        /// </summary>
        /// <returns>Names of involved properties.</returns>
        protected override string[] GetInvolvedProperties()
        {
            // Only managedBy is reported as involved, although adm-ManagedByList is also read by
            // Test.
            return new string[] { "managedBy" };
        }

        private string OperatorName
        {
            get
            {
                if (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
                {
                    return ConditionNameTemplates.ConditionDescriptionIs;
                }
                else
                {
                    return ConditionNameTemplates.ConditionDescriptionIsNot;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:Daldalio.Adaxes.BusinessRules.TrusteeOwnerCondition"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:Daldalio.Adaxes.BusinessRules.TrusteeOwnerCondition"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:Daldalio.Adaxes.BusinessRules.TrusteeOwnerCondition"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            TrusteeOwnerCondition condition = obj as TrusteeOwnerCondition;
            if (condition == null)
            {
                return false;
            }

            // Two conditions are equal only when the base state and the operator match; the
            // GetHashCode below combines the same two parts.
            return base.Equals(obj) && (this.IsOperator == condition.IsOperator);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.isOperator.GetHashCode();
        }

        private string GetDescriptionImpl(string objectName, bool forXml)
        {
            // The encoder exists only for XML output and is closed before the document is built.
            XmlEncoder encoder = forXml ? new XmlEncoder() : null;

            // A null or empty name is replaced by the no-object template text, encoded the same
            // way as a real name when XML is requested.
            if (String.IsNullOrEmpty(objectName))
            {
                if (forXml)
                {
                    objectName = encoder.XmlElementTextEncode(ConditionNameTemplates.SpecificObjectConditionNoObject);
                }
                else
                {
                    objectName = ConditionNameTemplates.SpecificObjectConditionNoObject;
                }
            }
            else if (forXml)
            {
                objectName = encoder.XmlElementTextEncode(objectName);
            }

            string operatorName = forXml ? (encoder.XmlElementTextEncode(OperatorName)) : OperatorName;

            string description = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                ConditionNameTemplates.TrusteeOwnerConditionDescriptionTemplate, operatorName, objectName);

            if (encoder != null)
            {
                encoder.Close();
            }

            // For XML the already-encoded description is wrapped into a document; plain output is
            // returned as formatted.
            return forXml ? FormattedMessageXml.BuildDocument(description) : description;
        }


        #endregion
    }
}
