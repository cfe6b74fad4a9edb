/*
 * Confirms a user-supplied password against a bound directory object. The password is fixed at
 * construction, and ExecuteAction passes it to the target's IChangePassword.ConfirmPassword,
 * returning that call's result as the action result. XML reading and writing, and the schema type
 * name, throw NotSupportedException, so this action is built only in memory. The operation type
 * "confirm password" is reported both by IsOperationOfType and by BuildOperationTypes.
 */
using System.Collections.Generic;
using System.Xml;
using Daldalio.Adaxes.Interop.Adsi;
using System;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;
using System.Globalization;
using Daldalio.Adaxes.Adsi.ChangePassword;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    public class ConfirmPasswordAction : ActionBase
    {
        /// <summary>
        /// Set only by the three-argument constructor, which rejects null; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private readonly string password;

        // constants
        private const string currentVersion = "1.0";

        public ConfirmPasswordAction()
        { }

        public ConfirmPasswordAction(ClientContext clientContext, bool pipelined, string password)
            : base(clientContext, pipelined)
        {
            ExceptionHelper.ThrowIfNull(password, nameof(password));
            this.password = password;
        }

        /// <summary>
        /// Throws, like ReadXml and WriteXml, because this action has no XML schema type.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { throw new NotSupportedException(); }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        public override void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        public override void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // The match ignores case, so "Confirm Password" matches; a null typeArg gives false.
            return StringComparer.OrdinalIgnoreCase.Equals(typeArg, "confirm password");
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            ExceptionHelper.ThrowIfNull(operationTypes, nameof(operationTypes));

            operationTypes.Add("confirm password");
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            string operationName = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ConfirmPwdActionTemplate,
                    context.GetTargetObjectDisplayName());
            context.ResultBuilder.SetPrimaryItem(operationName);

        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            ExceptionHelper.ThrowIfNull(targetObject, nameof(targetObject));

            this.CheckTargetObject(targetObject, mustBeBound: true);

            // The as-cast gives null for targets that do not implement IChangePassword; the null
            // is turned into an InvalidCastException naming that interface.
            var target = targetObject as IChangePassword;
            if (target == null)
            {
                throw new InvalidCastException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                        typeof(IChangePassword)));
            }

            // The confirmation result is returned unchanged to the pipeline.
            return target.ConfirmPassword(this.password);
        }
    }
}
