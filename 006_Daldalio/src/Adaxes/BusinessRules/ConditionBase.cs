namespace Daldalio.Adaxes.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.CommandPipeline.Actions;
    using Daldalio.Adaxes.Directory.Serialization;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Remoting;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

    /// <summary>
    /// <para>A base class for business rule condition classes.</para>
    /// <para>Conditional-based classes define whether or not a business rule is applicable to an element.</para>
    /// </summary>
    /// <include file='Adaxes.xml' path='AdaxesDocumentation/Pages/Remarks/Pipelined/*'/>
    [ComVisible(true)]
    public abstract class ConditionBase : AdmMarshalByRefObject, IAdmCondition2, IConditionTest, IDirectorySerializable, ICloneable, IHolderInfo
    {
        #region Implementation

        private bool pipelined;
        private ClientContext clientContext;
        private bool usePropertyCacheOnly;
        private string holderId;

        /// <summary>
        /// Gets a description of what the condition checks.
        /// </summary>
        public abstract string WhatIsChecked
        {
            get;
        }

        /// <summary>
        /// Gets a description of the condition's purpose in the scope of the object.
        /// </summary>
        /// <param name="objectName">The object name.</param>
        /// <returns>The description of the condition's purpose.</returns>
        public abstract string GetDescription(string objectName);

        /// <summary>
        /// Gets a description of what the business rule condition checks.
        /// </summary>
        /// <param name="objectName">The object name.</param>
        /// <returns>An XML document describing the condition.</returns>
        public abstract string GetDescriptionXml(string objectName);

        /// <summary>
        /// Tests if the condition is met for the managed account.
        /// </summary>
        /// <param name="command">The command for which to test the condition.</param>
        /// <returns><b>true</b> if the condition is met; otherwise, <b>false</b>.</returns>
        public abstract bool Test(ICommand command);

        /// <summary>
        /// Gets the list of attributes whose value this rule compares within the command processing.
        /// </summary>
        /// <returns>The array of attribute names.</returns>
        protected abstract string[] GetInvolvedProperties();

        /// <summary>
        /// Initializes an instance of <see cref="ConditionBase"/>.
        /// </summary>
        protected ConditionBase()
        {
            // The parameterless constructor, used by deserialization, defaults to pipelined mode
            // with no client context.
            this.pipelined = true;
        }

        /// <summary>
        /// Initializes an instance of <see cref="ConditionBase"/>.
        /// </summary>
        /// <param name="clientContext">The <see cref="ClientContext"/> object.</param>
        /// <param name="pipelined">Specifies whether to use pipelined properties.</param>
        protected ConditionBase(ClientContext clientContext, bool pipelined)
        {
            this.clientContext = clientContext;
            this.pipelined = pipelined;
        }

        /// <summary>
        /// <para>[Supported in the read-only mode.]</para>
        /// <para>Gets the list of attributes whose value the rule compares within the command processing.</para>
        /// </summary>
        public string[] InvolvedProperties
        {
            get { return GetInvolvedProperties(); }
        }

        /// <summary>
        /// <para>[Supported in the read-only mode.]</para>
        /// <para>Gets or sets a value indicating whether to obtain managed account attribute values from the local cache only and without consulting the directory.</para>
        /// </summary>
        /// <value><b>true</b> to obtain managed account attribute values from the local cache only; otherwise, <b>false</b>. The default value is <b>false</b>.</value>
        public bool UsePropertyCacheOnly
        {
            get { return this.usePropertyCacheOnly; }
            set { this.usePropertyCacheOnly = value; }
        }

        /// <summary>
        /// Serializes the condition's parameters to the given object.
        /// </summary>
        /// <param name="targetObjectArg">The properties holder object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="targetObjectArg"/> is <b>null</b>.</exception>
        /// <exception cref="COMException">0x80005008:<br/><paramref name="targetObjectArg"/> is not suitable for the condition.</exception>
        public void Serialize(IAdmTop targetObjectArg)
        {
            if (targetObjectArg == null)
            {
                throw new ArgumentNullException("targetObjectArg");
            }

            // The holder's object class must map to this condition's type or a subtype; otherwise
            // the COM error is raised.
            if (!ConditionFactory.GetConditionType(targetObjectArg.Class).IsInstanceOfType(this))
            {
                throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
            }

            DirectorySerializer serializer = new DirectorySerializer();
            serializer.Serialize(this, targetObjectArg);
        }

        #region ICloneable Members

        /// <summary>
        ///  Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // Shallow copy: COM references such as a cached business unit are shared by the clone.
            return MemberwiseClone(false);
        }

        #endregion ICloneable Members

        public string HolderId
        {
            get => this.holderId;
            // Goes through the virtual SetHolderId so subclasses can react to a change.
            set => this.SetHolderId(value);
        }

        #region IEquatable<T> Members
        /// <summary>
        /// Determines whether this ConditionBase instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">The object to compare with the current ConditionBase instance.</param>
        /// <returns><b>true</b> if obj and this ConditionBase instance are the same type and represent the same value, otherwise <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            ConditionBase cb = obj as ConditionBase;

            if (cb == null)
            {
                // required for a potential derived classes
                return false;
            }

            // Null and empty holder IDs count as equal and case is ignored.
            return StringComparer.OrdinalIgnoreCase.Equals(this.holderId ?? string.Empty, cb.holderId ?? string.Empty);
        }

        /// <summary>
        /// Returns the hash code for this ConditionBase instance.
        /// </summary>
        /// <returns>A System.Int32 hash code based on key fields.</returns>
        public override int GetHashCode()
        {
            // Hashes the raw ID with case, while Equals ignores case; IDs that differ only by case
            // can compare equal yet hash differently.
            return 1740624348 ^ (this.holderId != null ? this.holderId.GetHashCode() : 0);
        }
        #endregion IEquatable<T> Members

        /// <summary>
        /// Provides string representation of the condition.
        /// </summary>
        /// <returns>string representation of the condition</returns>
        public override string ToString()
        {
            return this.GetDescription(null);
        }

        /// <summary>
        /// Gets a value indicating whether the object is used with pipelined properties.
        /// </summary>
        /// <value><b>true</b> if the object is used with pipelined properties; otherwise, <b>false</b>.</value>
        protected bool Pipelined
        {
            get { return this.pipelined; }
        }

        /// <summary>
        /// Gets the <see cref="ClientContext"/> object.
        /// </summary>
        protected ClientContext ClientContext
        {
            get { return this.clientContext; }
        }

        /// <summary>
        /// Gets the values of a property which can be set for the target object of the command.
        /// </summary>
        /// <param name="command">The command being processed.</param>
        /// <param name="propertyName">The name of the target object property.</param>
        /// <returns>The array of the property values.</returns>
        public object[] GetPropertyValues(ICommand command, string propertyName)
        {
            ExceptionHelper.ThrowIfNull(command, "command");
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // After a successful create, userAccountControl is resolved differently: the stored
            // object value wins over the action's.
            if (command.ExecutionStage == CommandExecutionStage.Executed && command.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED)
            {
                if (((IAdmAction)command.Action).IsOperationOfType(command.TargetObject, "create"))
                {
                    if (propertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase))
                    {
                        return GetUserAccountControlValuesForCreateAction(command);
                    }
                }
            }

            object[] result;

            // Values set by the action come first, so a condition sees the value the operation is
            // about to write.
            if (TryGetPropertyValuesFromAction(command, propertyName, out result))
            {
                return result;
            }

            if (!TryGetPropertyValuesFromTargetObject(command.TargetObject, propertyName, out result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Converts a <see cref="ADM_COMPARISONOPERATOR_ENUM"/> into a string value.
        /// </summary>
        /// <param name="operator">The source operator identifier.</param>
        /// <param name="isTimeAttribute"><b>true</b> for a meta-attribute used to hold account creation or modification time;
        /// <b>false</b> for other attributes.</param>
        protected static string ComparisonOperatorToString(ADM_COMPARISONOPERATOR_ENUM @operator, bool isTimeAttribute)
        {
            switch (@operator)
            {
                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameEqual;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameNotEqual;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameStartWith;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameNotStartWith;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameEndWith;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameNotEndWith;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameEmpty;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameNotEmpty;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameContain;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameNotContain;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_MATCHREGEXP:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameMatchRegExp;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameNotMatchRegExp;

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
                    {
                        if (isTimeAttribute)
                        {
                            return Resources.ConditionNameTemplates.ComparisonOperatorNameIsBefore;
                        }
                        else
                        {
                            return Resources.ConditionNameTemplates.ComparisonOperatorNameLessOrEqual;
                        }
                    }

                case Interop.Adsi.ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
                    {
                        if (isTimeAttribute)
                        {
                            return Resources.ConditionNameTemplates.ComparisonOperatorNameIsAfter;
                        }
                        else
                        {
                            return Resources.ConditionNameTemplates.ComparisonOperatorNameGreaterOrEqual;
                        }
                    }

                default:
                    return Resources.ConditionNameTemplates.ComparisonOperatorNameUnknown;
            }
        }

        /// <summary>
        /// Gets the property value of the action associated with the specified command.
        /// </summary>
        /// <param name="command">The command holding the action.</param>
        /// <param name="propertyName">The name of the property in question.</param>
        /// <param name="result">The property value or null.</param>
        /// <returns><b>true</b> if a value of the specified property is acquired and set by the action; otherwise, <b>false</b>.</returns>
        protected static bool TryGetPropertyValuesFromAction(ICommand command, string propertyName, out object[] result)
        {
            return ConditionBase.TryGetPropertyValuesFromAction(command, propertyName, CreatePropertyValueRetrieverOptions.None, out result);
        }

        internal static bool TryGetPropertyValuesFromAction(ICommand command, string propertyName, CreatePropertyValueRetrieverOptions options, out object[] result)
        {
            var action = command.Action as IPropertyValueRetrievableAction;

            if (action != null)
            {
                IPropertyValueRetriever retriever = action.CreateRetriever(command.TargetObject, options);
                // The retriever returns a COM variant array; a null result means the action does
                // not set this property.
                result = (object[])retriever.GetPropertyValues(propertyName);

                if (result != null)
                {
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Gets the property values of the specified target object.
        /// </summary>
        /// <param name="targetObject">The target object being processed.</param>
        /// <param name="propertyName">The name of the target object property.</param>
        /// <param name="result">The property value list.</param>
        /// <returns><b>true</b> if no exceptions occur while getting values; otherwise, <b>false</b>.</returns>
        protected bool TryGetPropertyValuesFromTargetObject(IAdmObject targetObject, string propertyName, out object[] result)
        {
            try
            {
                // With cache-only on, only "adm-" properties are still loaded from the directory,
                // since they are filled only by an explicit load.
                if (!this.usePropertyCacheOnly || propertyName.StartsWith("adm-", StringComparison.OrdinalIgnoreCase))
                {
                    // We must load extended property without pipelining to make it effective.
                    ((IADs)targetObject).GetEx(propertyName);
                }

                IADsPropertyEntry entry = (IADsPropertyEntry)((IADsPropertyList)(IAdmPropertyList)targetObject).Item(propertyName);
                result = AdsPropertyEntry.ExtractRawValues<object>(entry, false);

                // An empty value list is reported as no value, the same as a missing property.
                if (result.Length != 0)
                {
                    return true;
                }

                result = null;
                return false;
            }
            catch (COMException exc)
            {
                // A missing property or a deleted target means "no value"; any other COM error
                // goes to the caller.
                if (exc.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_FOUND
                    && exc.ErrorCode != ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    throw;
                }

                result = null;
                return false;
            }
        }

        protected virtual void SetHolderId(string id)
        {
            this.holderId = id;
        }

        private object[] GetUserAccountControlValuesForCreateAction(ICommand command)
        {
            object[] res;
            // A value already on the created object reflects the final state, so the action's
            // value is only a fallback.
            if (this.TryGetPropertyValuesFromTargetObject(command.TargetObject, "userAccountControl", out res))
            {
                // Property was set before the action was executed -- ignore action
                return res;
            }

            return TryGetPropertyValuesFromAction(command, "userAccountControl", out res) ? res : null;
        }
        #endregion Implementation
    }
}
