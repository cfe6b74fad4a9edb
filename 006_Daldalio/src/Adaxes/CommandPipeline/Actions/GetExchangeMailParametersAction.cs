using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Models.DisplayData;


namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// GetExchangeMailParametersAction.
	/// </summary>
	[DirectorySerializable]
	[ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
	public class GetExchangeMailParametersAction : GetPropertiesAction
	{
		/// <summary>
		/// Only the second constructor sets the mode. The parameterless constructor leaves the enum
		/// default.
		/// </summary>
		private GetExchangeParameterMode mode;

        #region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="GetExchangeMailParametersAction"/> class.
		/// </summary>
		public GetExchangeMailParametersAction()
		{
			// Empty.
		}

		/// <summary>
		/// Initializes a new instance of the GetExchangeMailParametersAction class.
		/// </summary>
		/// <param name="mode">The parameters fetch mode.</param>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">Whether the action is pipelined.</param>
		public GetExchangeMailParametersAction(GetExchangeParameterMode mode, ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			this.mode = mode;
		}

        #endregion

        #region Command

		/// <summary>
		/// Method that gets operation types
		/// </summary>
		/// <param name="targetObjectArg">Target object</param>
		/// <param name="typeArg">operation type</param>
		/// <returns>true if action is operation with specify type</returns>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// Adds this action's own type on top of the types it inherits from
			// GetPropertiesAction.
			if (StringComparer.OrdinalIgnoreCase.Equals("get exchange mail params", typeArg))
			{
				return true;
			}
			return base.IsOperationOfType(targetObjectArg, typeArg);
		}

		/// <summary>
		/// The implementation must write contained operations.
		/// </summary>
		/// <param name="context">The context.</param>
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string t = Resources.ActionNameTemplates.GetMailSettingsPresentCapitalized;
            IAdmExchangeMailOps targetObjectMailOps = context.TargetObject as IAdmExchangeMailOps;
            // Mailbox-enabled recipients get the mailbox wording. Other mail-enabled or unknown
            // targets keep the mail-settings wording.
            if (targetObjectMailOps != null
                && targetObjectMailOps.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED)
            {
                t = Resources.ActionNameTemplates.GetMailboxSettingsPresentCapitalized;
            }

            string actionDisplayMessage =
                string.Format(CultureInfo.CurrentCulture, t, context.GetTargetObjectDisplayName());

            context.ResultBuilder.SetPrimaryItem(actionDisplayMessage);
        }

		/// <summary>
		/// Builds the list of operation types.
		/// </summary>
		/// <param name="targetObject">the target object.</param>
		/// <param name="operationTypes">The list where operation types should be added.</param>
		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

			// The inherited operation types come first, then this action's own type.
			base.BuildOperationTypes(targetObject, operationTypes);
			operationTypes.Add("get exchange mail params");
		}	

		/// <summary>
		/// This method actually does the command execution and returns the result.
		/// </summary>
		/// <returns>The command result.</returns>
		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}
            this.CheckTargetObject(targetObject, true);
			IExchangeParametersLoader loader = targetObject as IExchangeParametersLoader;
			if (!(targetObject is IExchangeParametersLoader))
			{
				throw new InvalidCastException
					(String.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IExchangeParametersLoader)));
			}
			// The fetched parameters are flattened into a property list, and that list is the
			// command result that ExctractMailParameters reads back.
			AdmExchangeMailParameters mp = loader.FetchParameters(mode);
			ExchangeParametersPropertyList plist = new ExchangeParametersPropertyList();
			plist.MailParametersType = mp.ParametersType;
			PropertyListSerializationContext serializationContext = new PropertyListSerializationContext(plist);
			((ExchangeParametersContainer)mp).SaveToPropertyList(serializationContext, false);
			return plist;
		}


		/// <summary>
		/// This is the reverse of ExecuteAction. A missing command or result gives null, and a
		/// result of another type throws InvalidCastException.
		/// </summary>
		internal static AdmExchangeMailParameters ExctractMailParameters(ICommand command)
		{
			if (command == null)
			{
				return null;
			}

			if (command.Result == null)
			{
				return null;
			}
			ExchangeParametersPropertyList result = (ExchangeParametersPropertyList)command.Result;

			// The container is created from the stored parameters type and then filled from the
			// property list.
			AdmExchangeMailParameters mp = AdmExchangeMailParameters.Create(result.MailParametersType, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003);
			PropertyListSerializationContext psc = new PropertyListSerializationContext(result);
			((IExchangeParametersContainer)mp).LoadFromPropertyList(psc);
			// Object references collected during loading are resolved only after the whole list
			// has been read.
			AdmObjectReferenceResolver.Instance.ResolveObjectReferences(psc.DeserializedObjectReferences);

			return mp;
		}

		#endregion
	}

}
