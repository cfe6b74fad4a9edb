/*
 * Saves mail parameter changes for a Microsoft 365 group through PowerShell commands, reading the
 * group with a unified-group Get command and writing it with a unified-group Set command. The Set
 * command's property set is filled from the operation's mail parameters. Settings that Microsoft
 * 365 groups cannot take raise NotSupportedException naming the parameter, and the exception
 * leaves AddPSCommands before the Set command is inserted. The Set command goes at the head of the
 * command list, ahead of the commands the base class added, and only when it carries changes.
 */
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class AdmExchangeUnifiedGroupParametersPersister : AdmExchangeMailParametersPersister
	{
		#region Constructor

		public AdmExchangeUnifiedGroupParametersPersister(
			SetMailParametersOperation operation,
			IAdmObjectReferenceResolver objectReferenceResolver,
			IMailParametersExchangeApiAdapter apiAdapter) :
			base(operation, objectReferenceResolver, apiAdapter)
		{
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Reads of the current state go through the unified-group Get command.
		/// </summary>
		protected override IGetMailParametersCommandBase CreateGetRecipientCommand()
		{
			return new GetUnifiedGroupCommand();
		}

		/// <summary>
		/// The base class adds its commands first. The Set command is then filled and inserted at
		/// index 0, so it comes before them in the list. A property set with no modifications adds
		/// nothing, so no empty Set command is sent.
		/// </summary>
		protected override void AddPSCommands(List<IIdentityPowerShellCommand> psCommands)
		{
			base.AddPSCommands(psCommands);

			var setCommand = new SetUnifiedGroupCommand();
			SaveUnifiedGroupParameterModifications(setCommand.PropertySet);
			if (setCommand.PropertySet.ContainsModifications())
			{
				psCommands.Insert(0, setCommand);
			}
		}

		#endregion

		/// <summary>
		/// Moderation options are checked before the generic recipient changes are copied in; group
		/// options are checked after. A throw from either check discards the partly filled property
		/// set, because AddPSCommands never reaches its Insert.
		/// </summary>
		private void SaveUnifiedGroupParameterModifications(UnifiedGroupPropertySet propertySet)
		{
			// Moderation is checked only when both the mail flow container and its nested
			// moderation container have modification enabled.
			if (((IExchangeParametersContainer)Operation.MailParameters.MailFlowSettings).IsModificationEnabled)
			{
				IAdmExchangeMessageModeration messageModeration = Operation.MailParameters.MailFlowSettings.MessageModeration;
				if (((IExchangeParametersContainer)messageModeration).IsModificationEnabled)
				{
					if (messageModeration.BypassModerationFromModificationEnabled)
					{
						throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
							AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
							ExchangeParameterNames.SendersWhoDontRequireMessageApproval));
					}
					if (messageModeration.SendModerationNotificationTypeModificationEnabled)
					{
						throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
							AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
							ExchangeParameterNames.ModerationNotificationsOptions));
					}
				}
			}

			SaveMailRecipientParameterModifications(propertySet);

			// Parameters that are not group parameters (the cast yields null) skip the group-only
			// checks and keep just the recipient changes.
			AdmExchangeMailGroupParameters groupParams = Operation.MailParameters as AdmExchangeMailGroupParameters;
			if (groupParams == null)
			{
				return;
			}

			// The first enabled unsupported setting, in the order below, decides which parameter
			// name the exception message carries.
			if (groupParams.ExpansionServerModificationEnabled)
			{
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
					ExchangeParameterNames.ExpansionServer));
			}
			if (groupParams.SendOofMessageToOriginatorModificationEnabled)
			{
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
					ActionNameTemplates.SendOofMessageOriginator));
			}
			if (groupParams.ReportToOriginatorModificationEnabled)
			{
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
					ActionNameTemplates.SendDeliveryReportsMessageOriginator));
			}
			if (groupParams.ReportToManagerModificationEnabled)
			{
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
					ActionNameTemplates.SendDeliveryReportsGroupManager));
			}
			if (groupParams.MemberJoinRestrictionModificationEnabled)
			{
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
					ActionNameTemplates.JoinGroupRestriction));
			}
			if (groupParams.MemberDepartRestrictionModificationEnabled)
			{
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorParamNotSupportedForM365GroupsTemplate,
					ExchangeParameterNames.MemberDepartRestriction));
			}
		}
	}
}
