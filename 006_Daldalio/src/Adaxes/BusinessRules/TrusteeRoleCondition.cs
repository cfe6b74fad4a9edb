using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi.Utils;
using IAdmObject = Daldalio.Adaxes.Adsi.IAdmObject;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Represents a condition that will be checked if the user performing the command has/doesn't have specified role over the target object.
    /// </summary>
    [Guid("1BBA29D4-F476-48f5-8877-25EF3A2CDE4A")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class TrusteeRoleCondition : ConditionBase, IAdmTrusteeRoleCondition
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="TrusteeRoleCondition"/> class.
        /// </summary>
        public TrusteeRoleCondition()
            : base()
        {
            // Default operator is Is, so a condition built without an operator tests for an
            // assigned role.
            isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrusteeRoleCondition"/> class with the ability to bind to a directory using specified authentication information.
        /// </summary>
        /// <param name="clientContext">Authentication information to use.</param>
        /// <param name="pipelined">If true, the returned reference will be to a pipelined object.</param>
        public TrusteeRoleCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrusteeRoleCondition"/> class with role, operator and the ability to bind to a directory using specified authentication information.
        /// </summary>
        /// <param name="role"> <see cref="Role"/> property value.</param>
        /// <param name="isOperator"> <see cref="IsOperator"/>  property value.</param>
        /// <param name="clientContext">Authentication information to use.</param>
        /// <param name="pipelined">If true, the returned reference will be to a pipelined object.</param>
        public TrusteeRoleCondition(IAdmRole role, ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            IsOperator = isOperator;
            Role = role;
        }

        #endregion

        #region Public properties and methods

        /// <summary>
        /// Gets or sets the operator setting.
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

        private IAdmRole role;

        private string roleDN;


        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        public IAdmRole Role
        {
            get
            {
                // The role is resolved lazily from the stored DN on first read and then cached; a
                // deleted object or one that is not a role raises
                // DirectoryObjectNotFoundException.
                if (role == null && !string.IsNullOrEmpty(roleDN))
                {
                    IAdmObject adm = AdmObjectBinder.BindToObject(
                        new AdsPath("Adaxes", BackendInfo.Instance.Server, roleDN), ClientContext, Pipelined);
                    if (adm.ObjectInfo.IsDeleted)
                    {
                        throw new DirectoryObjectNotFoundException();
                    }
                    role = adm as IAdmRole;
                    if (role == null)
                    {
                        throw new DirectoryObjectNotFoundException();
                    }
                }
		        return AdsiHelper.GetPipelined<IAdmRole>(role, Pipelined);
            }
            set
            {
                // Setting a role clears the stored DN, so the DN is later derived from the role
                // object instead.
                role = AdsiHelper.GetPipelined<IAdmRole>(value, Pipelined);
                roleDN = String.Empty;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the name of the property or properties to be checked.
        /// </summary>
        /// <value>The name of the property being checked.</value>
        public override string WhatIsChecked
        {
            get { return ConditionNameTemplates.TrusteeRoleConditionWhatIsChecked; }
        }

        /// <summary>
        /// Gets the description of the condition.
        /// </summary>
        /// <param name="objectName">Name of object as composite string.</param>
        /// <returns>Description of the condition.</returns>
        public override string GetDescription(string objectName)
        {
            // A role that cannot be bound because it was deleted is described with the no-role
            // template instead of failing; other COM errors propagate.
            IAdmRole testRole;
            try
            {
                testRole = AdsiHelper.GetPipelined<IAdmRole>(Role, false);
            }
            catch (COMException e)
            {
                if (e.ErrorCode == ComHresult.FromWin32(0x2030))
                {
                    // Role has been deleted                    
                    testRole = null;
                }
                else
                {
                    throw;
                }
            }

            if (testRole == null)
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    ConditionNameTemplates.TrusteeRoleConditionDescriptionNoRoleTemplate, OperatorName);
            }

            string roleName = ObjectNameHelper.GetConfigObjectName(
                testRole, ObjectNameFormattingOptions.IncludeParentPath, "AccessControlRoles");

            return string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                ConditionNameTemplates.TrusteeRoleConditionDescriptionTemplate, OperatorName, roleName);
        }

        /// <summary>
        /// Gets the description of the condition as xml.
        /// </summary>
        /// <param name="objectName">Name of object as a text inside of xml.</param>
        /// <returns>Description of the condition formatted as xml.</returns>
        public override string GetDescriptionXml(string objectName)
        {
            IAdmRole testRole;
            try
            {
                testRole = AdsiHelper.GetPipelined<IAdmRole>(Role, false);
            }
            catch (COMException e)
            {
                if (e.ErrorCode == ComHresult.FromWin32(0x2030))
                {
                    // Role has been deleted                    
                    testRole = null;
                }
                else
                {
                    throw;
                }
            }

            string name;

            // Only the operator text is encoded; the role name is passed in as returned by
            // GetConfigObjectName with the object-type option.
            XmlEncoder encoder = new XmlEncoder();

            if (testRole == null)
            {
                name = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    ConditionNameTemplates.TrusteeRoleConditionDescriptionNoRoleTemplate,
                    encoder.XmlElementTextEncode(OperatorName));
            }
            else
            {
                string roleName = ObjectNameHelper.GetConfigObjectName(
                    testRole, ObjectNameFormattingOptions.IncludeParentPath | ObjectNameFormattingOptions.UseObjectTypeName,
                    "AccessControlRoles");

                name = string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    ConditionNameTemplates.TrusteeRoleConditionDescriptionTemplate, 
                    encoder.XmlElementTextEncode(OperatorName), roleName);
            }

            encoder.Close();

            return FormattedMessageXml.BuildDocument(name);
        }

        /// <summary>
        /// Checks whether the specified command meets this condition.
        /// </summary>
        /// <param name="command">Command to check.</param>
        /// <returns>Test result.</returns>
        /// <remarks>
        /// Test will be successful if the user performing the command has the specified role assigned over the command target object.
        /// </remarks>
        public override bool Test(ICommand command)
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

            IAdmObject user = command.ClientContext.AccessToken.GetUser();
            if (user == null)
            {
                return (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
            }

            IAdmRole testRole;
            try
            {
                // A deleted role cannot be held by anyone, so only the "is not" operator succeeds.
                testRole = AdsiHelper.GetPipelined<IAdmRole>(Role, false);
            }
            catch (COMException ce)
            {
                if (ce.ErrorCode == ComHresult.FromWin32(0x2030))
                {
                    // Role has been deleted - and thus there is no way the requested 
                    // trustee to have it 
                    return (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
                }
                else
                {
                    throw;
                }
            }

            // The role check uses the target object, so the same role over another object does not
            // count.
            if (AccessControlQueries.IsRoleAssigned(testRole, user, command.TargetObject))
            {
                return (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS);
            }

            return (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
        }

        protected override string[] GetInvolvedProperties()
        {
            // No target properties are involved because the test depends only on role assignment.
            return null;
        }

        #endregion

        #region Private properties and methods

        /// <summary>
        /// This is the serialized form of the role: a stored DN wins, otherwise the DN is read from
        /// the bound role, and no role gives an empty string.
        /// </summary>
        [DirectorySerializableMember("adm-TrusteeRole")]
        public string RoleDN
        {
            get
            {
                if (!String.IsNullOrEmpty(roleDN))
                {
                    return roleDN;
                }
                if (this.Role == null)
                {
                    return String.Empty;
                }
                return ((IAdmObject)AdsiHelper.GetPipelined<IAdmRole>(this.Role, false)).ObjectInfo.Path.DN;
            }
            set
            {
                // Clearing Role first empties the DN, so the new value must be assigned after it.
                Role = null;
                roleDN = value;
            }
        }

        private ADM_ISOPERATOR_ENUM isOperator;

        private string OperatorName
        {
            get
            {
                // Operators other than Is and IsNot get the unknown-assignment text.
                if (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
                {
                    return ConditionNameTemplates.TrusteeRoleConditionDescriptionIsAssigned;
                }
                else if (this.IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
                {
                    return ConditionNameTemplates.TrusteeRoleConditionDescriptionIsNotAssigned;
                }
                return ConditionNameTemplates.TrusteeRoleConditionDescriptionUnknownAssignment;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:Daldalio.Adaxes.BusinessRules.TrusteeRoleCondition"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:Daldalio.Adaxes.BusinessRules.TrusteeRoleCondition"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:Daldalio.Adaxes.BusinessRules.TrusteeRoleCondition"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            TrusteeRoleCondition condition = obj as TrusteeRoleCondition;
            if (condition == null)
            {
                return false;
            }
            string myRoleDn;
            try
            {
                // A role deleted since loading compares as an empty DN, so two conditions whose
                // roles are both gone are equal if the rest matches.
                myRoleDn = RoleDN;
            }
            catch (COMException ce)
            {
                if (ce.ErrorCode == ComHresult.FromWin32(0x2030)) // Role has been deleted
                {
                    myRoleDn = string.Empty;
                }
                else
                {
                    throw;
                }
            }
            string roleDn;
            try
            {
                roleDn = condition.RoleDN;
            }
            catch (COMException ce)
            {
                if (ce.ErrorCode == ComHresult.FromWin32(0x2030)) // Role has been deleted
                {
                    roleDn = string.Empty;
                }
                else
                {
                    throw;
                }
            }
            // Roles are compared as DN objects rather than raw strings.
            DN myRdn = new DN(myRoleDn);
            DN roleRdn = new DN(roleDn);
            return base.Equals(obj) && this.IsOperator == condition.IsOperator && myRdn.Equals(roleRdn);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode() ^ this.isOperator.GetHashCode();
            string myRoleDn;
            try
            {
                myRoleDn = RoleDN;
            }
            catch (COMException ce)
            {
                if (ce.ErrorCode == ComHresult.FromWin32(0x2030)) // Role has been deleted
                {
                    myRoleDn = string.Empty;
                }
                else
                {
                    throw;
                }
            }
            // An empty DN adds nothing to the hash, matching an equal condition whose role is
            // deleted or unset.
            if (!string.IsNullOrEmpty(myRoleDn))
            {
                DN myRdn = new DN(myRoleDn);
                hash ^= myRdn.GetHashCode();
            }
            return hash;
        }

        #endregion
    }
}
