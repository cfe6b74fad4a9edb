using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Globalization;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// An object that checks an returned operation result. For this 
    /// type of condition pipelining should be set to TRUE .
    /// </summary>
    [DirectorySerializable]
    [ComVisible(true)]
    [GuidAttribute("A2C28CE3-CAF8-42d7-9114-01A8D48F67D2")]
    public class OperationResultCondition : ConditionBase, IAdmOperationResultCondition
    {
        #region Public Properties

        //------------------------------------------------------------------
        /// <summary>
        /// An ADM_OPERATIONRESULT_ENUM value that defines the result
        /// that defines whether this condition passes or blocks.
        /// </summary>
        //------------------------------------------------------------------
        [DirectorySerializableMember("adm-OperationResult")]
        public ADM_OPERATIONRESULT_ENUM OperationResult
        {
            get
            {
                return operationResult;
            }
            set
            {
                operationResult = value;
            }
        }

        #endregion

        #region Constructors

        //------------------------------------------------------------------
        /// <summary>
        /// Constructs a new OperationResultCondition object. 
        /// </summary>
        //------------------------------------------------------------------
        public OperationResultCondition()
        {
            // Success is the default expected result when none is given.
            this.operationResult = ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_SUCCEEDED;
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Constructs a new OperationResultCondition object.
        /// </summary>
        /// <param name="clientContext">An instance of ClientContext class that 
        /// defines the credentials of the current user.</param>
        /// <param name="pipelined">True if the condition is pipelined, otherwise - false.</param>
        //------------------------------------------------------------------
        public OperationResultCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            this.operationResult = ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_SUCCEEDED;
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Constructs a new OperationResultCondition object.
        /// </summary>
        /// <param name="operationResult">An ADM_OPERATIONRESULT_ENUM value 
        /// that defines the result that defines whether this
        /// condition passes/blocks.</param>
        /// <param name="clientContext">An instance of ClientContext class that 
        /// defines the credentials of the current user.</param>
        /// <param name="pipelined">True if the condition is pipelined, otherwise - false.</param>
        //------------------------------------------------------------------
        public OperationResultCondition(
            ADM_OPERATIONRESULT_ENUM operationResult,
            ClientContext clientContext,
            bool pipelined)
            : base(clientContext, pipelined)
        {
            this.OperationResult = operationResult;
        }

        #endregion

        #region IAdmCondition Members

        //------------------------------------------------------------------
        /// <summary>
        /// Gets a non-localized user readable descripion of what this condition checks.
        /// Can also contain a pair of percent-characters to signify where the 
        /// IAdmObject.Name should be inserted when displaying the condition info to the user.
        /// </summary>
        //------------------------------------------------------------------
        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.OperationResultConditionWhatIsChecked;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Checks whether this condition allows a command to pass through or blocks it.
        /// </summary>
        /// <param name="command">An ICommand object that defines the command
        /// that is being checked.</param>
        /// <returns>True if the command passes, False otherwise.</returns>
        //----------------------------------------------------------------------
        public override bool Test(CommandPipeline.ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // If the condition is tested during command execution, it has no meaning.
            if (command.ExecutionStage != CommandExecutionStage.Executed && 
                command.ExecutionStage != CommandExecutionStage.NotExecuted)
            {
                throw new InvalidOperationException(
                    string.Format(
                    CultureInfo.CurrentCulture,
                    Daldalio.Adaxes.Resources.Strings.ErrorCantCheckConditionCommandWasNotExecutedTemplate,
                    GetType().FullName,
                    command.ExecutionStage.ToString()));
            }

            if (OperationResult == ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_FAILED)
            {
                // A canceled operation counts as a failure for this condition.
                return (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE ||
                        command.State == OPERATION_STATE_ENUM.OPERATION_STATE_CANCELED);
            }
            else if (OperationResult == ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_SUCCEEDED)
            {
                // "Succeeded" is anything neither failed nor canceled. So a suspended command also
                // passes here, and it passes the SUSPENDED setting as well.
                return (command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE &&
                       !(command.State == OPERATION_STATE_ENUM.OPERATION_STATE_CANCELED));
            }
            else if (OperationResult == ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_SUSPENDED)
            {
                return command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED;
            }
            else
            {
                // An unrecognized OperationResult value fails loudly instead of passing or
                // blocking silently.
                throw new InvalidOperationException();
            }
        }

        #endregion

        #region ICommandPipelineCondition Members

        //----------------------------------------------------------------------
        /// <summary>
        /// Returns a non-localized user readable descripion of how this condition behaves.
        /// </summary>
        /// <param name="objectName">The name of the object involved in the condition test.
        /// If this parameter is null or empty string the message returned from
        /// WhatIsChecked property will be used as the name of the object.</param>
        //----------------------------------------------------------------------
        public override string GetDescription(string objectName)
        {
            // objectName is ignored; the text depends only on OperationResult.
            return ResultDescription;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Same as GetDescription(string).  Except the result is represented as an XML.
        /// The format of the XML Document is defined by a commong XML Schema
        /// for this kind of information.
        /// </summary>
        //----------------------------------------------------------------------
        public override string GetDescriptionXml(string objectName)
        {
            // Encode the result description for XML.
            XmlEncoder encoder = new XmlEncoder();
            // The description is encoded once here; BuildDocument receives it already encoded, so
            // it must not be encoded again.
            string resultDescriptionEncoded = encoder.XmlElementTextEncode(ResultDescription);
            // Closed right after use because only this one string is produced from the encoder.
            encoder.Close();

            // The result description is already encoded, so pass it "as is".
            return FormattedMessageXml.BuildDocument(resultDescriptionEncoded);
        }

        /// <summary>
        /// Returns all the properties that are involved in the evaluation
        /// of the condition which needn't to request the server for info on these properties.
        /// Return NULL if all the properties are involved and thus the object should be requested.
        /// Returns empty array if no properties are involved
        /// </summary>
        protected override string[] GetInvolvedProperties()
        {
            // Null requests the whole object, as no specific target properties are named for this
            // check.
            return null;
        }

        #endregion

        #region Overriden methods
        //-------------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the specified Object is equal to the current condition. 
        /// </summary>
        /// <param name="obj">The Object to compare with the current condition.</param>
        /// <returns>true if the specified Object is equal to the current condition; 
        /// otherwise, false.</returns>
        //-------------------------------------------------------------------------------------
        [
            SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
              Justification="Implicit validation via calling base class method and explicit validation for object cast to.")
        ]
        public override bool Equals(object obj)
        {
            OperationResultCondition condition = obj as OperationResultCondition;
            if (condition == null)
            {
                return false;
            }

            // The type check comes first, so base.Equals only sees another
            // OperationResultCondition.
            return base.Equals(obj) && OperationResult == condition.OperationResult;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// GetHashCode override.
        /// </summary>
        /// <returns>Object hash code.</returns>
        //-------------------------------------------------------------------------------------
        public override int GetHashCode()
        {
            // Hashes the same fields Equals compares, keeping equal conditions on equal hashes.
            return base.GetHashCode() ^ OperationResult.GetHashCode();
        }

        #endregion

        #region Private

        //-----------------------------------------------------------------------
        /// <summary>
        /// The text desrcibing <i>OperationResult</i> selection.
        /// </summary>
        //-----------------------------------------------------------------------
        private string ResultDescription
        {
            get
            {
                if (OperationResult == ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_FAILED)
                {
                    return ConditionNameTemplates.OperationResultConditionExpectedResultFailed;
                }

                if (OperationResult == ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_SUCCEEDED)
                {
                    return ConditionNameTemplates.OperationResultConditionExpectedResultSucceeded;
                }

                if (OperationResult == ADM_OPERATIONRESULT_ENUM.ADM_OPERATIONRESULT_SUSPENDED)
                {
                    return ConditionNameTemplates.OperationResultConditionExpectedResultSuspended;
                }

                // An unknown enum value gets a generic text here, while Test throws for the same
                // value.
                return ConditionNameTemplates.OperationResultConditionExpectedResultUnknown;
            }
        }

        #endregion

        #region Private Fields

        //------------------------------------------------------------------
        /// <summary>
        /// Defines the operation result that is considered when linking this
        /// condition.
        /// </summary>
        //------------------------------------------------------------------
        private ADM_OPERATIONRESULT_ENUM operationResult;

        #endregion
    }
}
