/*
 * Wraps a GetExchangeMailParametersAction as a pipelined operation. The base Execute builds the
 * command through CreateCommand and runs it, then calls ProcessResult, which stores the extracted
 * parameters. Callers read them through ResultMailParameters, which throws until that has
 * happened.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary> The GetExchangeMailParametersOperation class defines an operation, which creates and
    /// executes the command to get e-mail parameters of an Exchange server. </summary>
    /// 
    internal class GetExchangeMailParametersOperation : PipelinedObjectOperation
    {
        /// <summary>
        /// Stays null until ProcessResult runs, and the getter treats null as "not fetched yet".
        /// </summary>
        private AdmExchangeMailParameters resultMailParameters = null;
        private readonly GetExchangeParameterMode mode;

        public GetExchangeMailParametersOperation(GetExchangeParameterMode mode, AdmObjectPipelined parentObject)
            : base(parentObject)
        {
            this.mode = mode;
        }

        public AdmExchangeMailParameters ResultMailParameters
        {
            get
            {
                // A failed or no-op Execute never reaches ProcessResult, so reading here after one
                // still throws.
                if (resultMailParameters == null)
                {
                    throw new InvalidOperationException(AdsiStrings.ErrorMailParametersAreNotFetched);
                }

                return resultMailParameters;
            }
        }

        protected override string BuildOperationNameWithoutCommand()
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                ActionNameTemplates.GetMailSettingsPresentCapitalized,
                ObjectNameForOperationName);
        }

        protected override ICommand CreateCommand(bool resolveValueRefs)
        {
            // This check runs before the action is built, so its exception escapes from
            // CreateCommand and the base Execute records the operation as failed.
            ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
            return (new GetExchangeMailParametersAction(mode, ParentObject.ObjectInfo.ClientContext, false)).ToCommand(
                ParentObject.NonPipelinedObject,
                CommandSender.Client,
                ParentObject.ObjectInfo.ClientContext);
        }

        protected override void ProcessResult(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // The base call comes first. Execute calls ProcessResult only after ProcessCommand
            // returns without throwing.
            base.ProcessResult(command);

            resultMailParameters = GetExchangeMailParametersAction.ExctractMailParameters(command);
        }
    }
}
